// Stand-in for the PWG3 device library: the device's file tree and its mass-storage mode.
using System;
using System.Collections.Generic;

namespace PWGCOMMAND
{
    public class USBDeviceInfo
    {
        public string pnpDeviceID;
        public string nome;

        public static List<USBDeviceInfo> GetUSBDevices()
        {
            throw new NotImplementedException();
        }
    }

    public partial class PWGIII
    {
        public int File_Exist(int dev, string folder, string name)
        {
            throw new NotImplementedException();
        }

        public int New_Dir(int dev, string dir)
        {
            throw new NotImplementedException();
        }

        public int Delete_File(int dev, string path)
        {
            throw new NotImplementedException();
        }

        public int Upload_Dir(int dev, string dir, string file, byte[] data, Action<int> progress)
        {
            throw new NotImplementedException();
        }

        public int Get_Serial_Number(int dev, ref string serial)
        {
            throw new NotImplementedException();
        }

        public int Install_Protocol(int dev, byte[] protocol)
        {
            throw new NotImplementedException();
        }

        public int Start_Mass_Storage(int dev)
        {
            throw new NotImplementedException();
        }

        public void USB_CONNECT(ref int result)
        {
            throw new NotImplementedException();
        }

        public byte[] CreateEndFile(string text, char mode, string folder, string file)
        {
            throw new NotImplementedException();
        }

        public byte[] CreateEndFile(string text)
        {
            throw new NotImplementedException();
        }

        public void LaunchChkDsk(string drive)
        {
            throw new NotImplementedException();
        }
    }
}
