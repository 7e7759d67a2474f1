using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zlib;

namespace PWGBACKUPDEFS
{
    /// <summary>
    /// The sections of a unique and their byte formats. Header (Read_Header): bytes 12-13 entry
    /// count, 14-15 format version (big-endian; from 0x0200 every section is stored compressed),
    /// then one 5-byte entry a section from byte 16: type, stored length (uint32 big-endian).
    /// Sections are little-endian; a text is DESC_SIZE bytes of UTF-8 padded with zeros.
    /// DATA: SerialNumber[8], CustomCode, PWG_Type, PWG_HW, PWG_SW, PWG_PRT_SW, PWG_Protocol
    /// (ushort), EcuFam, EcuModel (byte), ECUDesc Type, HW, SW, CAL, VIN, ECU1, ECU2 (texts),
    /// DBDIFFID[8], OriMd5[16], CksCode, PrtFlags, OriSize, DiffArea Start, Length (uint32),
    /// MD5 area count (byte) and per area Start, Length (uint32).
    /// SWPC: SWPC_SIZE bytes, FileLoaded then reserved bytes. ORI: the original file.
    /// MOD: description text, then the file. DIFF: description text, then runs of offset,
    /// length (uint32) and the mod's bytes there. MODDESC/DIFFDESC: a description text only.
    /// ASSOCIATE: TipoGestione, Occorrenze, then 5 entries of SectionECM, SectionTCM,
    /// Md5_ECM[16], Md5_TCM[16]. Compressed: the whole section is zlib, except in MOD and DIFF
    /// whose description stays plain, so Read_Description reads the first DESC_SIZE bytes.
    /// </summary>
    public class PWGSTRUCTURE : IDisposable
    {
        public const int DESC_SIZE = 64;
        public const int SWPC_SIZE = 128;
        // PWGIII_ERROR_DECOMPRESSING, which the forms report as a decompression error
        private const int ERROR_DECOMPRESSING = 97;

        public s_INDEX INDEX;
        public s_DATA DATA, DATA_TCM;
        public s_SWPC SWPC, SWPC_TCM;
        public s_ORI ORI, ORI_TCM;
        public s_MOD MOD1, MOD2, MOD3, MOD4, MOD5, MOD1_TCM, MOD2_TCM;
        public s_DIFF DIFF1, DIFF2, DIFF3, DIFF4, DIFF5, DIFF1_TCM, DIFF2_TCM;
        public s_ASSOCIATE ASSOCIATE;

        public PWGSTRUCTURE()
        {
            INDEX.SectionList = new List<s_INDEX_ENTRY>();
            ASSOCIATE.EcmTcm = new s_ECMTCM[5];
        }

        #region Header
        public void BufferToINDEX(byte[] buf, int offset, ref s_INDEX index)
        {
            index.SectionList = new List<s_INDEX_ENTRY>();
            int count = buf[offset + 12] << 8 | buf[offset + 13];
            for (int i = 0, p = offset + 16; i < count; i++, p += 5)
            {
                index.SectionList.Add(new s_INDEX_ENTRY { Type = buf[p], Length = (uint)(buf[p + 1] << 24 | buf[p + 2] << 16 | buf[p + 3] << 8 | buf[p + 4]) });
            }
        }

        /// <summary>Stored length of a section, 0 when the index does not list it.</summary>
        public int SectionSize(SECTION_ID id)
        {
            foreach (s_INDEX_ENTRY entry in INDEX.SectionList)
            {
                if (entry.Type == (byte)id) return (int)entry.Length;
            }
            return 0;
        }
        #endregion

        #region Sections
        public void BufferToDATA(byte[] buf, int offset, ref s_DATA data)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buf, offset, buf.Length - offset));
            data.CarData.SerialNumber = br.ReadBytes(8);
            data.CarData.CustomCode = ReadText(br);
            data.CarData.PWG_Type = br.ReadUInt16();
            data.CarData.PWG_HW = br.ReadUInt16();
            data.CarData.PWG_SW = br.ReadUInt16();
            data.CarData.PWG_PRT_SW = br.ReadUInt16();
            data.CarData.PWG_Protocol = br.ReadUInt16();
            data.CarData.EcuFam = br.ReadByte();
            data.CarData.EcuModel = br.ReadByte();
            data.CarData.ECUDesc.Type.Description = ReadText(br);
            data.CarData.ECUDesc.HW.Description = ReadText(br);
            data.CarData.ECUDesc.SW.Description = ReadText(br);
            data.CarData.ECUDesc.CAL.Description = ReadText(br);
            data.CarData.ECUDesc.VIN.Description = ReadText(br);
            data.CarData.ECUDesc.ECU1.Description = ReadText(br);
            data.CarData.ECUDesc.ECU2.Description = ReadText(br);
            data.CarData.DBDIFFID = br.ReadBytes(8);
            data.CarData.OriMd5 = br.ReadBytes(16);
            data.CarData.CksCode = br.ReadUInt32();
            data.CarData.PrtFlags = br.ReadUInt32();
            data.CarData.OriSize = br.ReadUInt32();
            data.DiffArea.Start = br.ReadUInt32();
            data.DiffArea.Length = br.ReadUInt32();
            data.MD5Area = new MD5Area[br.ReadByte()];
            for (int i = 0; i < data.MD5Area.Length; i++)
            {
                data.MD5Area[i].Start = br.ReadUInt32();
                data.MD5Area[i].Length = br.ReadUInt32();
            }
            data.Present = true;
        }

        public void BufferToSWPC(byte[] buf, int offset, uint len, ref s_SWPC swpc)
        {
            swpc.Data.FileLoaded = buf[offset];
            swpc.Data.Reserved = Fixed(buf.Skip(offset + 1).Take((int)len - 1).ToArray(), SWPC_SIZE - 1);
            swpc.Present = true;
        }

        public byte[] SWPCToBuffer(s_SWPC swpc)
        {
            return new[] { swpc.Data.FileLoaded }.Concat(Fixed(swpc.Data.Reserved, SWPC_SIZE - 1)).ToArray();
        }

        public void BufferToORI(byte[] buf, int offset, uint len, ref s_ORI ori)
        {
            ori.M = NewStream(buf, offset, (int)len);
            ori.Present = len > 0;
        }

        public byte[] ORIToBuffer(s_ORI ori)
        {
            return ori.M.ToArray();
        }

        public void BufferToMOD(byte[] buf, int offset, uint len, ref s_MOD mod)
        {
            mod.Desc.Description = ReadText(new BinaryReader(new MemoryStream(buf, offset, DESC_SIZE)));
            mod.M = NewStream(buf, offset + DESC_SIZE, (int)len - DESC_SIZE);
            mod.Present = true;
        }

        public byte[] MODToBuffer(s_MOD mod)
        {
            return TextToBytes(mod.Desc.Description).Concat(mod.M.ToArray()).ToArray();
        }

        public void BufferToDIFF(byte[] buf, int offset, uint len, ref s_DIFF diff)
        {
            diff.Data.Desc.Description = ReadText(new BinaryReader(new MemoryStream(buf, offset, DESC_SIZE)));
            diff.Data.Runs = NewStream(buf, offset + DESC_SIZE, (int)len - DESC_SIZE).ToArray();
            diff.Present = true;
        }

        public byte[] DIFFToBuffer(s_DIFF diff)
        {
            return TextToBytes(diff.Data.Desc.Description).Concat(diff.Data.Runs).ToArray();
        }

        public void BufferToAssociate(byte[] buf, int offset, uint len, ref s_ASSOCIATE associate)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buf, offset, (int)len));
            associate.TipoGestione = br.ReadByte();
            associate.Occorrenze = br.ReadByte();
            associate.EcmTcm = new s_ECMTCM[5];
            for (int i = 0; i < associate.EcmTcm.Length; i++)
            {
                associate.EcmTcm[i].SectionECM = br.ReadByte();
                associate.EcmTcm[i].SectionTCM = br.ReadByte();
                associate.EcmTcm[i].Md5_ECM = br.ReadBytes(16);
                associate.EcmTcm[i].Md5_TCM = br.ReadBytes(16);
            }
            associate.Present = true;
        }

        public byte[] ASSOCIATEToBuffer(s_ASSOCIATE associate)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(associate.TipoGestione);
            bw.Write(associate.Occorrenze);
            foreach (s_ECMTCM entry in associate.EcmTcm)
            {
                bw.Write(entry.SectionECM);
                bw.Write(entry.SectionTCM);
                bw.Write(Fixed(entry.Md5_ECM, 16));
                bw.Write(Fixed(entry.Md5_TCM, 16));
            }
            return ms.ToArray();
        }

        /// <summary>A mod chosen by the user: its file name becomes the description.</summary>
        public void AssignSection(SECTION_ID id, byte[] buf, string fileName)
        {
            s_MOD mod = new s_MOD { Present = true, M = NewStream(buf, 0, buf.Length) };
            StringToDesc(fileName, ref mod.Desc);
            switch (id)
            {
                case SECTION_ID.ECM_MOD1: MOD1 = mod; break;
                case SECTION_ID.ECM_MOD2: MOD2 = mod; break;
                case SECTION_ID.ECM_MOD3: MOD3 = mod; break;
                case SECTION_ID.ECM_MOD4: MOD4 = mod; break;
                case SECTION_ID.ECM_MOD5: MOD5 = mod; break;
                case SECTION_ID.TCM_MOD1: MOD1_TCM = mod; break;
                case SECTION_ID.TCM_MOD2: MOD2_TCM = mod; break;
            }
        }

        /// <summary>Cuts the text to what a description holds.</summary>
        public void StringToDesc(string text, ref s_DESC desc)
        {
            text = text ?? "";
            while (Encoding.UTF8.GetByteCount(text) > DESC_SIZE) text = text.Substring(0, text.Length - 1);
            desc.Description = text;
        }

        /// <summary>The id sent with the statistics: protocol, family, model, HW, SW and CAL.</summary>
        public string DATAToEcuID(s_DATA data)
        {
            return string.Join("_", data.CarData.PWG_Protocol, data.CarData.EcuFam.ToString("X2"), data.CarData.EcuModel.ToString("X2"),
                data.CarData.ECUDesc.HW.Description, data.CarData.ECUDesc.SW.Description, data.CarData.ECUDesc.CAL.Description);
        }

        /// <summary>
        /// Whether a mod belongs to the original: the SW and CAL ids found in the original must
        /// stand at the same place in the mod (-1 when not). 1 when neither is found in the
        /// original, so the mod could not be checked.
        /// </summary>
        public int VerifyFileID(byte[] mod, byte[] ori, s_DATA data)
        {
            int r = 1;
            foreach (string id in new[] { data.CarData.ECUDesc.SW.Description, data.CarData.ECUDesc.CAL.Description })
            {
                if (string.IsNullOrEmpty(id)) continue;
                byte[] b = Encoding.UTF8.GetBytes(id);
                int pos = 0;
                while (pos + b.Length <= ori.Length && !Matches(ori, pos, b)) pos++;
                if (pos + b.Length > ori.Length) continue;
                if (!Matches(mod, pos, b)) return -1;
                r = 0;
            }
            return r;
        }
        #endregion

        #region Diff
        /// <summary>
        /// Keeps the mod as a diff (DIFF.Present) when it has the original's size and differs from
        /// it only inside the unit's diff area; otherwise the full mod is stored.
        /// </summary>
        public void CreateDiff(s_DIFFAREA area, s_ORI ori, ref s_MOD mod, ref s_DIFF diff)
        {
            diff.Present = false;
            if (area.Length == 0 || !ori.Present) return;
            byte[] o = ori.M.ToArray(), m = mod.M.ToArray();
            if (o.Length != m.Length) return;
            MemoryStream runs = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(runs);
            for (int i = 0; i < m.Length; i++)
            {
                if (m[i] == o[i]) continue;
                int start = i;
                while (i < m.Length && m[i] != o[i]) i++;
                if (start < area.Start || i > (long)area.Start + area.Length) return;
                bw.Write((uint)start);
                bw.Write((uint)(i - start));
                bw.Write(m, start, i - start);
            }
            diff.Data.Runs = runs.ToArray();
            diff.Present = true;
        }

        /// <summary>Rebuilds the mod from the original and the diff, with the diff's description.</summary>
        public void ApplyDiff(s_ORI ori, ref s_MOD mod, ref s_DIFF diff)
        {
            byte[] m = ori.M.ToArray();
            BinaryReader br = new BinaryReader(new MemoryStream(diff.Data.Runs));
            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                int start = (int)br.ReadUInt32();
                br.Read(m, start, (int)br.ReadUInt32());
            }
            mod.M = NewStream(m, 0, m.Length);
            mod.Desc = diff.Data.Desc;
            mod.Present = true;
        }
        #endregion

        #region Compression
        public int GenericCompress(ref byte[] buf)
        {
            try
            {
                buf = ZlibStream.CompressBuffer(buf);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int GenericDecompress(ref byte[] buf)
        {
            try
            {
                buf = ZlibStream.UncompressBuffer(buf);
                return 0;
            }
            catch (Exception)
            {
                return ERROR_DECOMPRESSING;
            }
        }

        public int CreateCompressedMod(ref byte[] buf)
        {
            return CompressAfterDesc(ref buf, true);
        }

        public int DecompressMod(ref byte[] buf)
        {
            return CompressAfterDesc(ref buf, false);
        }

        public int CreateCompressedDiff(ref byte[] buf)
        {
            return CompressAfterDesc(ref buf, true);
        }

        public int DecompressDiff(ref byte[] buf)
        {
            return CompressAfterDesc(ref buf, false);
        }

        // The description stays plain so the device can answer Read_Description.
        private int CompressAfterDesc(ref byte[] buf, bool compress)
        {
            try
            {
                byte[] body = buf.Skip(DESC_SIZE).ToArray();
                body = compress ? ZlibStream.CompressBuffer(body) : ZlibStream.UncompressBuffer(body);
                buf = buf.Take(DESC_SIZE).Concat(body).ToArray();
                return 0;
            }
            catch (Exception)
            {
                return compress ? -1 : ERROR_DECOMPRESSING;
            }
        }
        #endregion

        #region Helpers
        private static string ReadText(BinaryReader br)
        {
            byte[] b = br.ReadBytes(DESC_SIZE);
            int end = Array.IndexOf(b, (byte)0);
            return Encoding.UTF8.GetString(b, 0, end < 0 ? b.Length : end);
        }

        private static byte[] TextToBytes(string text)
        {
            return Fixed(Encoding.UTF8.GetBytes(text ?? ""), DESC_SIZE);
        }

        // b cut or padded with zeros to size bytes
        private static byte[] Fixed(byte[] b, int size)
        {
            byte[] r = new byte[size];
            if (b != null) Array.Copy(b, r, Math.Min(b.Length, size));
            return r;
        }

        // A copy whose GetBuffer is exactly the bytes, as the checksum calls expect.
        private static MemoryStream NewStream(byte[] buf, int offset, int len)
        {
            byte[] b = new byte[len];
            Array.Copy(buf, offset, b, 0, len);
            return new MemoryStream(b, 0, len, true, true);
        }

        private static bool Matches(byte[] buf, int pos, byte[] b)
        {
            if (pos + b.Length > buf.Length) return false;
            for (int j = 0; j < b.Length; j++)
            {
                if (buf[pos + j] != b[j]) return false;
            }
            return true;
        }
        #endregion

        public void Dispose()
        {
            foreach (MemoryStream m in new[] { ORI.M, ORI_TCM.M, MOD1.M, MOD2.M, MOD3.M, MOD4.M, MOD5.M, MOD1_TCM.M, MOD2_TCM.M })
            {
                if (m != null) m.Dispose();
            }
        }
    }
}
