// Stand-in for the PWG3 device library: status byte and memory backup image.
using System;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        public int Get_Status(int dev, ref byte status)
        {
            throw new NotImplementedException();
        }

        public int Download_Backup(int dev, ref byte[] data)
        {
            throw new NotImplementedException();
        }

        public int Upload_Backup(int dev, string fileName)
        {
            throw new NotImplementedException();
        }
    }
}
