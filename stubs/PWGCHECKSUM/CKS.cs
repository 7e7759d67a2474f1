// Stand-in for the checksum engine (PWGCHECKSUM): the real per-ECU algorithms are not rebuilt.
using System;

namespace PWGCHECKSUM
{
    public class CKS
    {
        private string dllFolder;

        public CKS(string dllFolder)
        {
            this.dllFolder = dllFolder;
        }

        /// <summary>&gt;0 corrected, &lt;0 wrong, 0 right</summary>
        public int CalcolaChecksum(int cksCode, byte[] data, byte[] reference, int length, bool isMod)
        {
            throw new NotImplementedException();
        }
    }
}
