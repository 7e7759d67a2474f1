// Stand-in for the maker's server: statistics and the original-file data bank (zips in the
// server folder's ori/), logs and templates.
using System;
using System.IO;
using PWGBACKUPDEFS;

namespace PWGSERVICE
{
    public partial class PWGService
    {
        public const int ERR_ORI_NOT_FOUND = -4;

        /// <summary>One line "STAT;owner;ecu id" in the server's statistics.txt</summary>
        public int UploadStatistics(string owner, string ecuId)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            AppendToStatistics("STAT", owner, ecuId);
            return 0;
        }

        /// <summary>
        /// The original of the unit whose DATA section is given, from the data bank ori/ named by
        /// the unit's ECU id: 1 and the zip with its name when found, 0 when the bank has none.
        /// </summary>
        public int DownloadOriFileVR(string owner, byte[] data, ref byte[] zip, ref string name)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            PWGSTRUCTURE s = new PWGSTRUCTURE();
            s_DATA unit = new s_DATA();
            s.BufferToDATA(data, 0, ref unit);
            string file = OriFile(s.DATAToEcuID(unit));
            if (file == null)
                return 0;
            zip = File.ReadAllBytes(file);
            name = Path.GetFileName(file);
            return 1;
        }

        /// <summary>The zip ori/&lt;name&gt;.zip of the data bank: 0 found, ERR_ORI_NOT_FOUND when not.</summary>
        public int DownloadOriFile(string name, string owner, ref byte[] zip)
        {
            if (!IsConnected())
                return ERR_NOT_CONNECTED;
            string file = OriFile(name);
            if (file == null)
                return ERR_ORI_NOT_FOUND;
            zip = File.ReadAllBytes(file);
            return 0;
        }

        private string OriFile(string name)
        {
            string file = Path.Combine(ServerFolder, "ori", name + ".zip");
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file) ? file : null;
        }

        public void UploadTemplateName(string owner, string sn, string file)
        {
            AppendToStatistics("TEMPLATE", owner, sn, file);
        }

        public void SendLOG(string sn, string source, string text)
        {
            AppendToStatistics("LOG", sn, source, text);
        }

        public void UploadDbDiffStatistics(string owner, string protocol)
        {
            AppendToStatistics("DBDIFF", owner, protocol);
        }
    }
}
