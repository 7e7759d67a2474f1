// Stand-in for the PWG3 device library: the data-logging files the device records, kept in the
// device folder's files/DATALOG/.
using System;
using System.Collections.Generic;
using System.IO;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        private static string DatalogFolder
        {
            get { return Path.Combine(DeviceFolder, "files", "DATALOG"); }
        }

        /// <summary>The data-logging files in the device: name and length of each</summary>
        public int Get_Datalog_List(int dev, ref List<s_REPORT> files)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            files = new List<s_REPORT>();
            if (!Directory.Exists(DatalogFolder))
                return 0;
            string[] names = Directory.GetFiles(DatalogFolder);
            Array.Sort(names);
            foreach (string f in names)
                files.Add(new s_REPORT { FileName = Path.GetFileName(f), Length = (int)new FileInfo(f).Length });
            return 0;
        }

        public int Download_Datalog(int dev, string fileName, ref byte[] data)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string file = Path.Combine(DatalogFolder, fileName);
            if (!File.Exists(file))
                return ERR_FILE_NOT_EXIST;
            data = File.ReadAllBytes(file);
            return 0;
        }
    }
}
