// Stand-in for the PWG3 device library: the calls that apply a template (a file of the device's
// file tree under files/, and a KEY=value line of the device settings in settings.txt).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PWGCOMMAND
{
    public partial class PWGIII
    {
        /// <summary>Writes the file in the device folder dir (created if missing) of the file tree</summary>
        public int Write_File(int dev, string dir, string file, byte[] data)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            string folder = Path.Combine(DeviceFile("files"), dir);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, file), data);
            return 0;
        }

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
