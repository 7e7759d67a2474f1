/*
 * Holds the section numbers of a unique and the structures that PWGSTRUCTURE fills from each
 * section's bytes and writes back. Each section struct has a Present flag that its BufferTo*
 * reader sets. DATA supplies the MD5 areas and the diff area used by MD5Comp and CreateDiff.
 */
using System.Collections.Generic;
using System.IO;

namespace PWGBACKUPDEFS
{
    /// <summary>
    /// Section numbers of a unique. The SEC_ID_* names are the download form's names for the
    /// same sections: a MODn_ECU1 section holds a diff, a DIFFn section only a description.
    /// </summary>
    public enum SECTION_ID : byte
    {
        ECM_DATA = 0,
        ECM_ORI = 1,
        ECM_RESERVED3 = 3,
        ECM_RESERVED4 = 4,
        ECM_RESERVED5 = 5,
        ECM_MOD1 = 6,
        ECM_MOD2 = 7,
        ECM_SWPC = 8,
        TCM_DATA = 16,
        TCM_ORI = 17,
        TCM_RESERVED18 = 18,
        TCM_SWPC = 19,
        /// <summary>
        /// From 0x30 each group keeps the same slot order, with ECM items 1-5 and then TCM items
        /// 1-2 from slot 8: MODDESC starts at 0x30, DIFF at 0x40 and DIFFDESC at 0x50. So ECM item
        /// 3 is 0x32, 0x42 and 0x52, and TCM item 1 is 0x38, 0x48 and 0x58. ECM mods 1 and 2 sit at
        /// 6 and 7, outside this scheme.
        /// </summary>
        ECM_MOD3 = 0x20,
        ECM_MOD4 = 0x21,
        ECM_MOD5 = 0x22,
        TCM_MOD1 = 0x28,
        TCM_MOD2 = 0x29,
        ECM_MODDESC1 = 0x30,
        ECM_MODDESC2 = 0x31,
        ECM_MODDESC3 = 0x32,
        ECM_MODDESC4 = 0x33,
        ECM_MODDESC5 = 0x34,
        TCM_MODDESC1 = 56,
        TCM_MODDESC2 = 57,
        ECM_DIFF1 = 0x40,
        ECM_DIFF2 = 0x41,
        ECM_DIFF3 = 0x42,
        ECM_DIFF4 = 0x43,
        ECM_DIFF5 = 0x44,
        TCM_DIFF1 = 0x48,
        TCM_DIFF2 = 0x49,
        ECM_DIFFDESC1 = 0x50,
        ECM_DIFFDESC2 = 0x51,
        ECM_DIFFDESC3 = 0x52,
        ECM_DIFFDESC4 = 0x53,
        ECM_DIFFDESC5 = 0x54,
        TCM_DIFFDESC1 = 88,
        TCM_DIFFDESC2 = 89,
        ASSOCIATE = 0xA1,

        /// <summary>
        /// These aliases share the values above, so Enum.ToString or GetName on such a value may
        /// return either name.
        /// </summary>
        SEC_ID_DATA = ECM_DATA,
        SEC_ID_ORI = ECM_ORI,
        SEC_ID_SWPC = ECM_SWPC,
        SEC_ID_MOD1 = ECM_MOD1,
        SEC_ID_MOD2 = ECM_MOD2,
        SEC_ID_MOD3 = ECM_MOD3,
        SEC_ID_MOD4 = ECM_MOD4,
        SEC_ID_MOD5 = ECM_MOD5,
        SEC_ID_MOD1_ECU1 = ECM_DIFF1,
        SEC_ID_MOD2_ECU1 = ECM_DIFF2,
        SEC_ID_MOD3_ECU1 = ECM_DIFF3,
        SEC_ID_MOD4_ECU1 = ECM_DIFF4,
        SEC_ID_MOD5_ECU1 = ECM_DIFF5,
        SEC_ID_DIFF1 = ECM_MODDESC1,
        SEC_ID_DIFF2 = ECM_MODDESC2,
        SEC_ID_DIFF3 = ECM_MODDESC3,
        SEC_ID_DIFF4 = ECM_MODDESC4,
        SEC_ID_DIFF5 = ECM_MODDESC5,
        SEC_ID_DIFF1_ECU1 = ECM_DIFFDESC1,
        SEC_ID_DIFF2_ECU1 = ECM_DIFFDESC2,
        SEC_ID_DIFF3_ECU1 = ECM_DIFFDESC3,
        SEC_ID_DIFF4_ECU1 = ECM_DIFFDESC4,
        SEC_ID_DIFF5_ECU1 = ECM_DIFFDESC5,
        SEC_ID_DATA_2 = TCM_DATA,
        SEC_ID_ORI_2 = TCM_ORI,
        SEC_ID_SWPC_2 = TCM_SWPC,
        SEC_ID_MOD1_2 = TCM_MOD1,
        SEC_ID_MOD2_2 = TCM_MOD2,
        SEC_ID_MOD1_ECU1_2 = TCM_DIFF1,
        SEC_ID_MOD2_ECU1_2 = TCM_DIFF2,
        SEC_ID_DIFF1_2 = TCM_MODDESC1,
        SEC_ID_DIFF2_2 = TCM_MODDESC2,
        SEC_ID_DIFF1_ECU1_2 = TCM_DIFFDESC1,
        SEC_ID_DIFF2_ECU1_2 = TCM_DIFFDESC2,
    }

    /// <summary>
    /// One 5-byte header entry; Length is the section as stored, which is compressed when the
    /// format version is 0x0200 or above.
    /// </summary>
    public struct s_INDEX_ENTRY
    {
        public byte Type;
        public uint Length;
    }

    public struct s_INDEX
    {
        public List<s_INDEX_ENTRY> SectionList;
    }

    /// <summary>A description, stored as DESC_SIZE bytes of UTF-8 padded with zeros.</summary>
    public struct s_DESC
    {
        public string Description;
    }

    /// <summary>An area of the original: Length bytes from Start.</summary>
    public struct MD5Area
    {
        /// <summary>
        /// Calculate hashes the areas in array order and clamps each one to the data, so Start 100
        /// with Length 50 on 120 bytes hashes bytes 100 to 119.
        /// </summary>
        public uint Start;
        public uint Length;
    }

    /// <summary>The area in which a mod may differ from the original and still be kept as a diff.</summary>
    public struct s_DIFFAREA
    {
        /// <summary>
        /// CreateDiff rejects the diff when any changed run starts before Start or ends past Start
        /// + Length. With Start 0x100 and Length 0x10, a run over 0x105-0x107 fits, but one ending
        /// at 0x112 does not. A Length of 0 stores every mod in full.
        /// </summary>
        public uint Start;
        public uint Length;
    }

    public struct s_ECUDESC
    {
        public s_DESC Type, HW, SW, CAL, VIN, ECU1, ECU2;
    }

    public struct s_CARDATA
    {
        public byte[] SerialNumber;
        public string CustomCode;
        public ushort PWG_Type, PWG_HW, PWG_SW, PWG_PRT_SW, PWG_Protocol;
        public byte EcuFam, EcuModel;
        public s_ECUDESC ECUDesc;
        public byte[] DBDIFFID;
        public byte[] OriMd5;
        public uint CksCode;
        public uint PrtFlags;
        public uint OriSize;
    }

    public struct s_DATA
    {
        public bool Present;
        public s_CARDATA CarData;
        public s_DIFFAREA DiffArea;
        /// <summary>
        /// Sized from a single count byte, so it holds 0 to 255 areas.
        /// </summary>
        public MD5Area[] MD5Area;
    }

    public struct s_SWPCDATA
    {
        public byte FileLoaded;
        public byte[] Reserved;
    }

    public struct s_SWPC
    {
        public bool Present;
        public s_SWPCDATA Data;
    }

    public struct s_ORI
    {
        public bool Present;
        public MemoryStream M;
    }

    public struct s_MOD
    {
        public bool Present;
        public s_DESC Desc;
        public MemoryStream M;
    }

    public struct s_DIFFDATA
    {
        public s_DESC Desc;
        /// <summary>
        /// Back-to-back records of offset and length (uint32, little-endian), each followed by that
        /// many mod bytes; ApplyDiff writes each record onto a copy of the original.
        /// </summary>
        public byte[] Runs;
    }

    public struct s_DIFF
    {
        public bool Present;
        public s_DIFFDATA Data;
    }

    public struct s_ECMTCM
    {
        public byte SectionECM;
        public byte SectionTCM;
        public byte[] Md5_ECM;
        public byte[] Md5_TCM;
    }

    public struct s_ASSOCIATE
    {
        public bool Present;
        public byte TipoGestione;
        public byte Occorrenze;
        /// <summary>
        /// The constructor and BufferToAssociate allocate five entries. Each entry is written as 34
        /// bytes, with its MD5s padded or cut to 16, so five entries make a 172-byte section.
        /// </summary>
        public s_ECMTCM[] EcmTcm;
    }
}
