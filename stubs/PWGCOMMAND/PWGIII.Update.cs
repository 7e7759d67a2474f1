// Stand-in for the PWG3 device library: configuration, boot, firmware upgrade and report calls.
using System;
using System.Collections.Generic;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        public int Get_Identification(int dev, ref s_IDENTIFICATION info)
        {
            return IdentifyDevice(dev, ref info);
        }

        public int Upload_CFG(int dev, byte[] data, int length)
        {
            throw new NotImplementedException();
        }

        public int Start_Boot(int dev)
        {
            throw new NotImplementedException();
        }

        public int UpgradeDevice(int dev, string dir, bool force, string sn, bool silent)
        {
            throw new NotImplementedException();
        }

        /// <summary>Every file of the device's tree: path under files/ ('\' separated), CRC32, length</summary>
        public int Download_Report(int dev, ref List<s_REPORT> report)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string root = DeviceFile("files");
            report = new List<s_REPORT>();
            if (!System.IO.Directory.Exists(root))
                return 0;
            foreach (string f in System.IO.Directory.GetFiles(root, "*", System.IO.SearchOption.AllDirectories))
            {
                byte[] data = System.IO.File.ReadAllBytes(f);
                report.Add(new s_REPORT
                {
                    FileName = f.Substring(root.Length + 1).Replace(System.IO.Path.DirectorySeparatorChar, '\\'),
                    CRC32 = unchecked((uint)new Ionic.Crc.CRC32().GetCrc32(new System.IO.MemoryStream(data))),
                    Length = data.Length
                });
            }
            return 0;
        }

        public int Update_Test(int dev, string dir)
        {
            throw new NotImplementedException();
        }

        public int Get_FileSytem_Version(int dev, ref string version)
        {
            throw new NotImplementedException();
        }

        public int Get_NAND_Version(int dev, ref string version)
        {
            throw new NotImplementedException();
        }
    }
}
