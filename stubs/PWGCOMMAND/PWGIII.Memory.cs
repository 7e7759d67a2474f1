// Stand-in for the PWG3 device library: status byte, memory backup image, erase and log download.
// The memory is unique/, files/ and settings.txt of the device folder; the backup image is a zip of them.
// Status byte: status.txt (hex, e.g. "F0") when present, else 0x55 while unique/ stores a section and 0x33 (new)
// when it stores none. Erase and restore remove status.txt, so the status follows what is stored.
using System;
using System.IO;
using System.Linq;
using CommonResources;
using Ionic.Zip;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        private const byte STATUS_NEW = 0x33;
        private const byte STATUS_STORED = 0x55;

        private static readonly CommonFunctions common = new CommonFunctions();

        /// <summary>Progress to the window set by SetMessageHandle (message 0x8001)</summary>
        private void SendProgress(PROGRESS_MESSAGE code, int value)
        {
            common.SendMessage(messageHandle, 0x8001u, (IntPtr)(int)code, (IntPtr)value);
        }

        private static string[] StoredSections()
        {
            return Directory.Exists(UniqueFolder) ? Directory.GetFiles(UniqueFolder) : new string[0];
        }

        public int Get_Status(int dev, ref byte status)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string file = DeviceFile("status.txt");
            if (File.Exists(file))
                status = Convert.ToByte(File.ReadAllText(file).Trim(), 16);
            else
                status = StoredSections().Length > 0 ? STATUS_STORED : STATUS_NEW;
            return 0;
        }

        public int Download_Backup(int dev, ref byte[] data)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            using (ZipFile zip = new ZipFile())
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (string part in new[] { "unique", "files" }.Where(p => Directory.Exists(DeviceFile(p))))
                    zip.AddDirectory(DeviceFile(part), part);
                if (File.Exists(DeviceFile("settings.txt")))
                    zip.AddFile(DeviceFile("settings.txt"), "");
                SendProgress(PROGRESS_MESSAGE.INIT, zip.Count);
                zip.SaveProgress += (s, e) =>
                {
                    if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                        SendProgress(PROGRESS_MESSAGE.INCREMENT, 1);
                };
                zip.Save(ms);
                data = ms.ToArray();
            }
            SendProgress(PROGRESS_MESSAGE.COMPLETED, 0);
            return 0;
        }

        public int Upload_Backup(int dev, string fileName)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            if (!File.Exists(fileName))
                return ERR_FILE_NOT_EXIST;
            if (!ZipFile.IsZipFile(fileName, true))
                return ERR_COMMAND;
            using (ZipFile zip = ZipFile.Read(fileName))
            {
                ClearMemory();
                SendProgress(PROGRESS_MESSAGE.INIT, zip.Count);
                foreach (ZipEntry entry in zip)
                {
                    entry.Extract(DeviceFolder, ExtractExistingFileAction.OverwriteSilently);
                    SendProgress(PROGRESS_MESSAGE.INCREMENT, 1);
                }
            }
            SendProgress(PROGRESS_MESSAGE.COMPLETED, 0);
            return 0;
        }

        /// <summary>Erases every section the unique stores; the status goes back to new</summary>
        public int Erase_Unique(int dev)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string[] sections = StoredSections();
            SendProgress(PROGRESS_MESSAGE.INIT, sections.Length);
            foreach (string f in sections)
            {
                File.Delete(f);
                SendProgress(PROGRESS_MESSAGE.INCREMENT, 1);
            }
            File.Delete(DeviceFile("status.txt"));
            SendProgress(PROGRESS_MESSAGE.COMPLETED, 0);
            return 0;
        }

        /// <summary>The device log (what WriteLogMessage wrote)</summary>
        public int Download_Log(int dev, ref byte[] data)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            if (!File.Exists(DeviceFile("log.txt")))
                return ERR_FILE_NOT_EXIST;
            data = File.ReadAllBytes(DeviceFile("log.txt"));
            return 0;
        }

        private static void ClearMemory()
        {
            foreach (string part in new[] { "unique", "files" }.Where(p => Directory.Exists(DeviceFile(p))))
                Directory.Delete(DeviceFile(part), true);
            File.Delete(DeviceFile("settings.txt"));
            File.Delete(DeviceFile("status.txt"));
        }
    }
}
