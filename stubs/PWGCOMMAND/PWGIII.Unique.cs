// Stand-in for the PWG3 device library: the unique (the stored ECU sections). Each section is a
// file unique/<id>.bin in the device folder, kept as the program sends it. Read_Header builds the
// header and index from those files in the format of PWGBACKUPDEFS.PWGSTRUCTURE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        /// <summary>Format version written in the header: from 0x0200 the sections are compressed.</summary>
        public const ushort UNIQUE_VERSION = 0x0200;
        private const int UNIQUE_DESC_SIZE = 64;

        private static string UniqueFolder
        {
            get { return Path.Combine(DeviceFolder, "unique"); }
        }

        private static string UniqueSectionFile(int id)
        {
            return Path.Combine(UniqueFolder, id + ".bin");
        }

        public int Open_Unique(int dev)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Directory.CreateDirectory(UniqueFolder);
            return 0;
        }

        public int Close_Unique(int dev)
        {
            return Connect() == 0 ? ERR_DISCONNECTED : 0;
        }

        /// <summary>Header: entry count at 12-13, version at 14-15, then type and length (big-endian) per section.</summary>
        public int Read_Header(int dev, ref byte[] header)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            List<int> ids = Directory.Exists(UniqueFolder)
                ? Directory.GetFiles(UniqueFolder, "*.bin").Select(f => Path.GetFileNameWithoutExtension(f))
                           .Where(n => n.All(char.IsDigit)).Select(int.Parse).OrderBy(x => x).ToList()
                : new List<int>();
            if (ids.Count == 0)
                return PWGIIIResult.PWGIII_ERROR_DEVICE_EMPTY;
            header = new byte[16 + 5 * ids.Count];
            header[12] = (byte)(ids.Count >> 8);
            header[13] = (byte)ids.Count;
            header[14] = UNIQUE_VERSION >> 8;
            header[15] = UNIQUE_VERSION & 0xFF;
            for (int i = 0; i < ids.Count; i++)
            {
                uint length = (uint)new FileInfo(UniqueSectionFile(ids[i])).Length;
                header[16 + 5 * i] = (byte)ids[i];
                for (int b = 0; b < 4; b++)
                    header[17 + 5 * i + b] = (byte)(length >> (24 - 8 * b));
            }
            return 0;
        }

        public int DownloadSection(int dev, int id, int length, ref byte[] data)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            if (!File.Exists(UniqueSectionFile(id)))
                return ERR_FILE_NOT_EXIST;
            byte[] stored = File.ReadAllBytes(UniqueSectionFile(id));
            if (length > stored.Length)
                return ERR_COMMAND;
            data = stored.Take(length).ToArray();
            return 0;
        }

        /// <summary>The description a section starts with: its first UNIQUE_DESC_SIZE bytes, UTF-8 up to the first zero.</summary>
        public int Read_Description(int dev, int id, ref string description)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            if (!File.Exists(UniqueSectionFile(id)))
                return ERR_FILE_NOT_EXIST;
            byte[] b = File.ReadAllBytes(UniqueSectionFile(id)).Take(UNIQUE_DESC_SIZE).ToArray();
            int end = Array.IndexOf(b, (byte)0);
            description = Encoding.UTF8.GetString(b, 0, end < 0 ? b.Length : end);
            return 0;
        }

        /// <summary>Removes a section; one that is not stored is already clear.</summary>
        public int Clear_Unique(int dev, byte id)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            if (File.Exists(UniqueSectionFile(id)))
                File.Delete(UniqueSectionFile(id));
            return 0;
        }

        public int UploadSection(int dev, byte id, byte[] data, int length)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Directory.CreateDirectory(UniqueFolder);
            File.WriteAllBytes(UniqueSectionFile(id), data.Take(length).ToArray());
            return 0;
        }
    }
}
