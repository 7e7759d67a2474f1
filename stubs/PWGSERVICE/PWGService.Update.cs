// Stand-in for the maker's server: configurations, registration, groups, update files, statistics.
// Folders of the server: config/<SN>.cfg (a device's configuration, handed out once),
// groups/<OWNER>.txt (the vehicle groups enabled for the owner, one a line), and the update packages
// <kind>/<name>/: updater/, installation/, dll/, test/ and packages/ (the files of SetPackageID; a
// firmware file *.fw there with "SW=<hex>" gives the package's SW version).
// Registration is a plain sign-in stand-in: every device counts as registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Ionic.Crc;

namespace PWGSERVICE
{
    public partial class PWGService
    {
        public const int ERR_NOT_FOUND = -2;
        public const int ERR_NO_FILE_TO_DOWNLOAD = -7;

        /// <summary>Credits of the account: 0 (unpaid); only a test's own call may set it</summary>
        public int Credits = 0;
        private string listFolder = string.Empty;

        public int DownloadCfgDevice(string sn, ref byte[] data)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            string cfg = Path.Combine(ServerFolder, "config", sn + ".cfg");
            if (!File.Exists(cfg))
                return ERR_NO_FILE_TO_DOWNLOAD;
            data = File.ReadAllBytes(cfg);
            File.Delete(cfg);
            AppendToStatistics("CFG", sn);
            return 0;
        }

        /// <summary>The address of this machine, loopback when it has no other</summary>
        public string GetIpAdress()
        {
            try
            {
                IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return (ip ?? IPAddress.Loopback).ToString();
            }
            catch (Exception)
            {
                return IPAddress.Loopback.ToString();
            }
        }

        public void UploadSwFmwStatistics(string swVersion, string fwVersion)
        {
            AppendToStatistics("SWFW", productID, swVersion, fwVersion);
        }

        public bool IsUserRegistered(string sn, ref string token, string app)
        {
            token = string.Empty;
            return true;
        }

        public bool CheckSSORegistrationActivated(string sn)
        {
            return IsConnected();
        }

        public int GetGroups(string owner, ref List<string> groups)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            string file = Path.Combine(ServerFolder, "groups", owner + ".txt");
            groups = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList() : new List<string>();
            return 0;
        }

        /// <summary>
        /// Lists the files of the package &lt;kind&gt;/&lt;name&gt; (names relative to it, '/' between folders);
        /// DownloadFile reads from the package listed last.
        /// </summary>
        public int MakePackageList(string kind, string name, ref List<s_UPDFILEINFO> files)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            listFolder = Path.Combine(ServerFolder, kind, name);
            files = new List<s_UPDFILEINFO>();
            if (!Directory.Exists(listFolder))
                return ERR_NO_FILE_TO_DOWNLOAD;
            foreach (string f in Directory.GetFiles(listFolder, "*", SearchOption.AllDirectories).OrderBy(f => f))
            {
                byte[] data = File.ReadAllBytes(f);
                using (MD5 md5 = MD5.Create())
                    files.Add(new s_UPDFILEINFO
                    {
                        Name = f.Substring(listFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'),
                        CRC32 = (uint)new CRC32().GetCrc32(new MemoryStream(data)),
                        MD5 = md5.ComputeHash(data)
                    });
            }
            return files.Count > 0 ? 0 : ERR_NO_FILE_TO_DOWNLOAD;
        }

        /// <summary>The files of the package set with SetPackageID, and its SW version (hex)</summary>
        public int MakeDownloadList(ref List<s_UPDFILEINFO> files, ref string verSW)
        {
            int err = MakePackageList("packages", packageID, ref files);
            verSW = "0";
            foreach (s_UPDFILEINFO f in files.Where(x => x.Name.EndsWith(".fw", StringComparison.OrdinalIgnoreCase)))
            {
                string sw = File.ReadAllLines(Path.Combine(listFolder, f.Name)).FirstOrDefault(l => l.StartsWith("SW="));
                if (sw != null && Convert.ToUInt16(sw.Substring(3), 16) > Convert.ToUInt16(verSW, 16))
                    verSW = sw.Substring(3).Trim();
            }
            return err;
        }

        public int DownloadFile(s_UPDFILEINFO file, ref byte[] data)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            string path = Path.Combine(listFolder, file.Name);
            if (!File.Exists(path))
                return ERR_NOT_FOUND;
            data = File.ReadAllBytes(path);
            return 0;
        }

        public int UploadFileSystemNandVersions(string sn, string fileSystem, string nand)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            AppendToStatistics("FSNAND", sn, fileSystem, nand);
            return 0;
        }

        public int GetCreditsPro(ref int credits)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            credits = Credits;
            return 0;
        }

        /// <summary>A report of the program (e.g. "ADB": a debugger was attached)</summary>
        public void Sfbk(string sn, string code)
        {
            AppendToStatistics("SFBK", sn, code);
        }
    }
}
