// Stand-in for the PWG3 device library: the device's file tree (files/ in the device folder) and its
// mass-storage mode (the mass/ folder, shown as a drive after Start_Mass_Storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PWGCOMMAND
{
    public class USBDeviceInfo
    {
        public string pnpDeviceID;
        public string nome;

        /// <summary>The USB drives present: the device's mass-storage drive while it is in that mode</summary>
        public static List<USBDeviceInfo> GetUSBDevices()
        {
            List<USBDeviceInfo> list = new List<USBDeviceInfo>();
            string mass = Path.Combine(PWGIII.DeviceFolder, "mass");
            if (Directory.Exists(mass))
                list.Add(new USBDeviceInfo { pnpDeviceID = @"USBSTOR\DISK&VEN_ALIEN&PROD_MSC_DEVICE&REV_1.0\PWG3", nome = mass });
            return list;
        }
    }

    public partial class PWGIII
    {
        /// <summary>
        /// A path of the device's file tree ('\' or '/' separated) in files/; names match without
        /// case, as on the device
        /// </summary>
        private static string FilesPath(string path)
        {
            string full = DeviceFile("files");
            foreach (string part in path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string found = Directory.Exists(full) ? Directory.GetFileSystemEntries(full).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) : null;
                full = found ?? Path.Combine(full, part);
            }
            return full;
        }

        /// <summary>0 if folder\name exists ("&lt;root&gt;" is the top of the tree)</summary>
        public int File_Exist(int dev, string folder, string name)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string path = FilesPath((folder == "<root>" ? string.Empty : folder) + "\\" + name);
            return File.Exists(path) || Directory.Exists(path) ? 0 : ERR_FILE_NOT_EXIST;
        }

        public int New_Dir(int dev, string dir)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Directory.CreateDirectory(FilesPath(dir));
            return 0;
        }

        public int Delete_File(int dev, string path)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string file = FilesPath(path);
            if (!File.Exists(file))
                return ERR_FILE_NOT_EXIST;
            File.Delete(file);
            return 0;
        }

        public int Upload_Dir(int dev, string dir, string file, byte[] data, Action<int> progress)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Directory.CreateDirectory(FilesPath(dir));
            File.WriteAllBytes(FilesPath(dir + "\\" + file), data);
            return 0;
        }

        public int Get_Serial_Number(int dev, ref string serial)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            serial = ReadIdentity()["SN"];
            return 0;
        }

        /// <summary>Installs the given protocol (its id) on the device</summary>
        public int Install_Protocol(int dev, byte[] protocol)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            File.WriteAllBytes(DeviceFile("protocol.bin"), protocol);
            return 0;
        }

        /// <summary>The device leaves USB and shows its mass-storage drive (mass/)</summary>
        public int Start_Mass_Storage(int dev)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Directory.CreateDirectory(DeviceFile("mass"));
            return 0;
        }

        /// <summary>
        /// result 0 while the device is in mass storage (or gone), 1 on USB. An end file of the
        /// session end, the only file left on the drive, ends mass storage: the device is back on USB.
        /// </summary>
        public void USB_CONNECT(ref int result)
        {
            string mass = DeviceFile("mass");
            string end = Path.Combine(mass, "end.txt");
            if (Directory.Exists(mass) && File.Exists(end) && File.ReadAllLines(end).Length == 1 &&
                Directory.GetFiles(mass, "*", SearchOption.AllDirectories).Length == 1)
                Directory.Delete(mass, true);
            result = Directory.Exists(mass) ? 0 : Connect();
        }

        /// <summary>end.txt naming a file copied to the drive: text, mode, then folder\file</summary>
        public byte[] CreateEndFile(string text, char mode, string folder, string file)
        {
            return Encoding.UTF8.GetBytes(text + "\r\n" + mode + "\r\n" + folder + "\\" + file);
        }

        /// <summary>end.txt of the session end: the text alone</summary>
        public byte[] CreateEndFile(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// The device takes in the file that end.txt on the drive names, into the same folder of its
        /// file tree, and removes end.txt
        /// </summary>
        public void LaunchChkDsk(string drive)
        {
            string end = Path.Combine(drive, "end.txt");
            if (!File.Exists(end))
                return;
            string[] lines = File.ReadAllLines(end);
            if (lines.Length != 3)
                return;
            string source = Path.Combine(drive, lines[2].Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
            string dest = FilesPath(lines[2]);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(source, dest, true);
            File.Delete(end);
        }
    }
}
