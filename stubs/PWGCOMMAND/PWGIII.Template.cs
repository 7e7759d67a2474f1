// Stand-in for the PWG3 device library: a device setting set by a template (a KEY=value line of
// settings.txt); the template's files go into the file tree through Upload_Dir.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        /// <summary>Sets one device setting, keeping the others</summary>
        public int Write_Setting(int dev, string key, string value)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string file = DeviceFile("settings.txt");
            List<string> lines = File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
            lines.RemoveAll(l => l.StartsWith(key + "="));
            lines.Add(key + "=" + value);
            File.WriteAllLines(file, lines);
            return 0;
        }
    }
}
