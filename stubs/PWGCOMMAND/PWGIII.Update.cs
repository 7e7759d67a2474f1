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

        public int Download_Report(int dev, ref List<s_REPORT> report)
        {
            throw new NotImplementedException();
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
