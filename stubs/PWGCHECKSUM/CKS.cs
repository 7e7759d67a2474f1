// Stand-in for the checksum engine (PWGCHECKSUM): the real per-ECU algorithms are not rebuilt.
// One plain rule serves every checksum code: the last two bytes of the file hold, big-endian, the
// 16-bit sum of all the bytes before them.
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

        /// <summary>
        /// 0 when the stored checksum is right. A mod that kept the reference's checksum field is
        /// corrected in data (&gt;0); any other wrong checksum, or an original, gives &lt;0.
        /// </summary>
        public int CalcolaChecksum(int cksCode, byte[] data, byte[] reference, int length, bool isMod)
        {
            if (data == null || length < 2 || length > data.Length)
                return -1;
            int pos = length - 2;
            ushort sum = 0;
            for (int i = 0; i < pos; i++)
                sum += data[i];
            if (data[pos] == (byte)(sum >> 8) && data[pos + 1] == (byte)sum)
                return 0;
            if (isMod && reference != null && reference.Length >= length && data[pos] == reference[pos] && data[pos + 1] == reference[pos + 1])
            {
                data[pos] = (byte)(sum >> 8);
                data[pos + 1] = (byte)sum;
                return 1;
            }
            return -1;
        }
    }
}
