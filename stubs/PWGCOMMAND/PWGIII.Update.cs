// Stand-in for the PWG3 device library: configuration, boot, firmware upgrade and report calls.
// A configuration is a text of KEY=value identity lines; it takes effect at the next boot. An update
// folder is installed into the device's file tree (files/); a firmware file (*.fw) holding a line
// "SW=<hex>" raises the device's SW version. Versions of file system and NAND are the FS= and NAND=
// lines of the identity file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Crc;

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
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            File.WriteAllBytes(DeviceFile("config.cfg"), data.Take(length).ToArray());
            return 0;
        }

        /// <summary>The device restarts: an uploaded configuration replaces its identity lines</summary>
        public int Start_Boot(int dev)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string cfg = DeviceFile("config.cfg");
            if (File.Exists(cfg))
            {
                SetIdentity(ReadKeyValues(cfg));
                File.Delete(cfg);
            }
            WriteLogMessageUnencrypted(dev, "Boot");
            return 0;
        }

        public int UpgradeDevice(int dev, string dir, bool force, string sn, bool silent)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Directory.CreateDirectory(DeviceFile("files"));
            foreach (string f in Directory.GetFiles(dir))
            {
                File.Copy(f, Path.Combine(DeviceFile("files"), Path.GetFileName(f)), true);
                string sw = Path.GetExtension(f).Equals(".fw", StringComparison.OrdinalIgnoreCase) ?
                            File.ReadAllLines(f).FirstOrDefault(l => l.StartsWith("SW=")) : null;
                if (sw != null && Convert.ToUInt16(sw.Substring(3), 16) > Convert.ToUInt16(ReadIdentity()["SW"], 16))
                    SetIdentity(new Dictionary<string, string> { { "SW", sw.Substring(3).Trim() } });
            }
            WriteLogMessageUnencrypted(dev, "Upgrade " + Directory.GetFiles(dir).Length + " files");
            return 0;
        }

        /// <summary>Every file of the device's tree: path under files/ ('\' separated), CRC32, length</summary>
        public int Download_Report(int dev, ref List<s_REPORT> report)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string root = DeviceFile("files");
            report = new List<s_REPORT>();
            if (!Directory.Exists(root))
                return 0;
            foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                byte[] data = File.ReadAllBytes(f);
                report.Add(new s_REPORT
                {
                    FileName = f.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '\\'),
                    CRC32 = unchecked((uint)new CRC32().GetCrc32(new MemoryStream(data))),
                    Length = data.Length
                });
            }
            return 0;
        }

        /// <summary>Test protocols go into the TEST folder of the file tree</summary>
        public int Update_Test(int dev, string dir)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string test = Path.Combine(DeviceFile("files"), "TEST");
            Directory.CreateDirectory(test);
            foreach (string f in Directory.GetFiles(dir))
                File.Copy(f, Path.Combine(test, Path.GetFileName(f)), true);
            return 0;
        }

        public int Get_FileSytem_Version(int dev, ref string version)
        {
            return IdentityValue("FS", ref version);
        }

        public int Get_NAND_Version(int dev, ref string version)
        {
            return IdentityValue("NAND", ref version);
        }

        private int IdentityValue(string key, ref string value)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string v;
            if (!ReadIdentity().TryGetValue(key, out v))
                return ERR_COMMAND;
            value = v;
            return 0;
        }

        /// <summary>Replaces (or adds) the given lines of the identity file</summary>
        private static void SetIdentity(Dictionary<string, string> values)
        {
            Dictionary<string, string> id = ReadIdentity();
            foreach (KeyValuePair<string, string> kv in values)
                id[kv.Key] = kv.Value;
            File.WriteAllLines(DeviceFile("identity.txt"), id.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}
