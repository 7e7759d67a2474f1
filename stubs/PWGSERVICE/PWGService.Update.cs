// Stand-in for the maker's server: configurations, registration, groups, update files, statistics.
using System;
using System.Collections.Generic;

namespace PWGSERVICE
{
    public partial class PWGService
    {
        public int DownloadCfgDevice(string sn, ref byte[] data)
        {
            throw new NotImplementedException();
        }

        public string GetIpAdress()
        {
            throw new NotImplementedException();
        }

        public void UploadSwFmwStatistics(string swVersion, string fwVersion)
        {
            throw new NotImplementedException();
        }

        public bool IsUserRegistered(string sn, ref string token, string app)
        {
            throw new NotImplementedException();
        }

        public bool CheckSSORegistrationActivated(string sn)
        {
            throw new NotImplementedException();
        }

        public int GetGroups(string owner, ref List<string> groups)
        {
            throw new NotImplementedException();
        }

        public int MakeDownloadList(ref List<s_UPDFILEINFO> files, ref string verSW)
        {
            throw new NotImplementedException();
        }

        public int DownloadFile(s_UPDFILEINFO file, ref byte[] data)
        {
            throw new NotImplementedException();
        }

        public int UploadFileSystemNandVersions(string sn, string fileSystem, string nand)
        {
            throw new NotImplementedException();
        }

        public int GetCreditsPro(ref int credits)
        {
            throw new NotImplementedException();
        }

        public void Sfbk(string sn, string code)
        {
            throw new NotImplementedException();
        }
    }
}
