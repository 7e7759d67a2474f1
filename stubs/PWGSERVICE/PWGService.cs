// Stand-in for the maker's server (PWGSERVICE): a folder named by the "PWGServer" setting. It is
// online while that folder exists. Its licence calls always refuse; credits answer 0 (unpaid).
// Everything sent to it is appended to statistics.txt there, one "KIND;field;field" line each.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using TRANSLATE;

namespace PWGSERVICE
{
    public struct s_UPDFILEINFO
    {
        public string Name;
        public uint CRC32;
        public byte[] MD5;
    }

    public partial class PWGService
    {
        public const int ERR_NOT_CONNECTED = -1;
        public const int ERR_LICENCE_REFUSED = -10;

        /// <summary>Folder of the simulated server; a test may point it elsewhere.</summary>
        public static string ServerFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationManager.AppSettings["PWGServer"] ?? "PWGServer");

        private Translate LOC = new Translate();
        private IntPtr messageHandle;
        private string productID = string.Empty;
        private string packageID = string.Empty;

        public void SetTranslate(Translate loc)
        {
            LOC = loc;
        }

        public void SetMessageHandle(IntPtr handle)
        {
            messageHandle = handle;
        }

        public bool IsConnected()
        {
            return Directory.Exists(ServerFolder);
        }

        public void SetProductID(string sn)
        {
            productID = sn;
        }

        public void SetPackageID(string id)
        {
            packageID = id;
        }

        /// <summary>The licence side: it always refuses.</summary>
        public int GetLicence(string sn, ref string response)
        {
            int err = IsConnected() ? ERR_LICENCE_REFUSED : ERR_NOT_CONNECTED;
            AppendToStatistics("LICENCE", sn, err.ToString());
            response = ErrorText(err);
            return err;
        }

        /// <summary>Appends one line to the server's statistics file (nothing while offline)</summary>
        private void AppendToStatistics(string kind, params string[] fields)
        {
            if (IsConnected())
                File.AppendAllText(Path.Combine(ServerFolder, "statistics.txt"),
                                   kind + ";" + string.Join(";", fields) + Environment.NewLine);
        }

        public string ErrorText(int code)
        {
            switch (code)
            {
                case ERR_NOT_CONNECTED:
                    return LOC.GetString("IDS_NEED_INTERNET");
                case ERR_NOT_FOUND:
                    return LOC.GetString("IDS_FILE_NOT_FOUND");
                case 160:
                case 162:
                    return LOC.GetString("IDS_SERVICE_NOT_ALLOWED") + " (" + code + ")";
                default:
                    return LOC.GetString("IDS_SERVICE_REFUSED") + " (" + code + ")";
            }
        }
    }
}
