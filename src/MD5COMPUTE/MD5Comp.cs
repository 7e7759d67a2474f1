using System;
using System.Linq;
using System.Security.Cryptography;
using PWGBACKUPDEFS;

namespace MD5COMPUTE
{
    /// <summary>MD5 of a buffer, or of the listed areas of it one after the other.</summary>
    public class MD5Comp
    {
        /// <summary>True when the MD5 of the areas of data differs from expected.</summary>
        public bool Compare(byte[] data, MD5Area[] areas, byte[] expected)
        {
            byte[] md5 = null;
            Calculate(data, areas, ref md5);
            return expected == null || !md5.SequenceEqual(expected);
        }

        /// <summary>True when the MD5 of the whole of data differs from expected.</summary>
        public bool Compare(byte[] data, byte[] expected)
        {
            return Compare(data, null, expected);
        }

        /// <summary>No areas means the whole buffer; an area is cut at the end of data.</summary>
        public void Calculate(byte[] data, MD5Area[] areas, ref byte[] md5)
        {
            if (areas == null || areas.Length == 0) areas = new[] { new MD5Area { Start = 0, Length = (uint)data.Length } };
            using (MD5 hash = MD5.Create())
            {
                foreach (MD5Area area in areas)
                {
                    int start = (int)Math.Min(area.Start, (uint)data.Length);
                    hash.TransformBlock(data, start, (int)Math.Min(area.Length, (uint)(data.Length - start)), null, 0);
                }
                hash.TransformFinalBlock(data, 0, 0);
                md5 = hash.Hash;
            }
        }
    }
}
