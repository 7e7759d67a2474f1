// Stand-in for the PWG3 device library: the unique (the stored ECU sections).
using System;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        public int Open_Unique(int dev)
        {
            throw new NotImplementedException();
        }

        public int Close_Unique(int dev)
        {
            throw new NotImplementedException();
        }

        public int Read_Header(int dev, ref byte[] header)
        {
            throw new NotImplementedException();
        }

        public int DownloadSection(int dev, int id, int length, ref byte[] data)
        {
            throw new NotImplementedException();
        }

        public int Read_Description(int dev, int id, ref string description)
        {
            throw new NotImplementedException();
        }

        public int Clear_Unique(int dev, byte id)
        {
            throw new NotImplementedException();
        }

        public int UploadSection(int dev, byte id, byte[] data, int length)
        {
            throw new NotImplementedException();
        }
    }
}
