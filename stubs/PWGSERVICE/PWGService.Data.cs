// Stand-in for the maker's server: statistics and the original-file data bank, logs and templates.
using System;

namespace PWGSERVICE
{
    public partial class PWGService
    {
        public int UploadStatistics(string owner, string ecuId)
        {
            throw new NotImplementedException();
        }

        public int DownloadOriFileVR(string owner, byte[] data, ref byte[] zip, ref string name)
        {
            throw new NotImplementedException();
        }

        public int DownloadOriFile(string name, string owner, ref byte[] zip)
        {
            throw new NotImplementedException();
        }

        public void UploadTemplateName(string owner, string sn, string file)
        {
            if (IsConnected())
                System.IO.File.AppendAllText(System.IO.Path.Combine(ServerFolder, "statistics.txt"), "TEMPLATE;" + owner + ";" + sn + ";" + file + Environment.NewLine);
        }

        public void SendLOG(string sn, string source, string text)
        {
            if (IsConnected())
                System.IO.File.AppendAllText(System.IO.Path.Combine(ServerFolder, "statistics.txt"), "LOG;" + sn + ";" + source + ";" + text + Environment.NewLine);
        }

        public void UploadDbDiffStatistics(string owner, string protocol)
        {
            if (IsConnected())
                System.IO.File.AppendAllText(System.IO.Path.Combine(ServerFolder, "statistics.txt"), "DBDIFF;" + owner + ";" + protocol + Environment.NewLine);
        }
    }
}
