// Stand-in for the PWG3 device library (PWGCOMMAND): a simulated device kept in a folder named by
// the "PWG3Device" setting. The device is not rebuilt; this stores and returns what it is given.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using TRANSLATE;

namespace PWGCOMMAND
{
    /// <summary>
    /// The simulated device counts as attached while its folder exists, and most calls first check
    /// Connect and return ERR_DISCONNECTED when it fails. Identity and version come from
    /// identity.txt, one KEY=value per line, with SW and HW read as hex; DeviceInfo shows SW 0x123
    /// as "1.23". Log messages are appended to log.txt, each with a timestamp. ErrorText turns a
    /// result code into its message through the Translate given by SetTranslate, and treats an
    /// unknown code as ERR_COMMAND.
    /// </summary>
    public enum DEV_TYPE
    {
        [Description("Unknown")] DEV_TYPE_UNKNOWN = 0,
        [Description("PWG3")] DEV_TYPE_STANDARD = 1,
        [Description("PWG3 Pro")] DEV_TYPE_PROCESS = 2
    }

    /// <summary>Vehicle contract of the device</summary>
    public enum DEV_CONTRACTS
    {
        [Description("Cars")] CARS,
        [Description("Bikes")] BIKES,
        [Description("Trucks")] TRUCKS,
        [Description("Tractors")] TRACTORS,
        [Description("Boats")] BOATS,
        [Description("Planes")] PLANES
    }

    public static class PWGIIIResult
    {
        public const int PWGIII_ERROR_DEVICE_EMPTY = 96;
        public const int PWGIII_ERROR_DECOMPRESSING = 97;
    }

    public struct s_IDENTIFICATION
    {
        public string SN;
        public DEV_TYPE Type;
        public DEV_CONTRACTS Contracts;
        public string OwnerID;
    }

    public struct s_VERSION
    {
        public ushort SW;
        public ushort HW;
    }

    public struct s_DEVICE
    {
        public s_IDENTIFICATION Info;
        public s_VERSION Version;
    }

    public struct s_REPORT
    {
        public string FileName;
        public uint CRC32;
        public int Length;
    }

    public partial class PWGIII
    {
        public const int ERR_COMMAND = 1;
        public const int ERR_DISCONNECTED = 2;
        public const int ERR_NOT_INITIALIZED = 3;
        public const int ERR_FILE_NOT_EXIST = 4;

        private static readonly Dictionary<int, string> errorIds = new Dictionary<int, string>
        {
            { ERR_COMMAND, "ERR_COMMAND" },
            { ERR_DISCONNECTED, "ERR_DISCONNECTED" },
            { ERR_NOT_INITIALIZED, "USB_SYSTEM_ERROR" },
            { ERR_FILE_NOT_EXIST, "USB_FILE_NOT_EXIST" },
            { PWGIIIResult.PWGIII_ERROR_DEVICE_EMPTY, "SECTION_INDEX_NOT_PRESENT" },
            { PWGIIIResult.PWGIII_ERROR_DECOMPRESSING, "U_FILE_ERROR_DECOMPRESS" }
        };

        /// <summary>Folder of the simulated device; a test may point it elsewhere.</summary>
        public static string DeviceFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationManager.AppSettings["PWG3Device"] ?? "PWG3Device");

        private Translate LOC = new Translate();
        protected IntPtr messageHandle;

        private static string DeviceFile(string name)
        {
            return Path.Combine(DeviceFolder, name);
        }

        /// <summary>A file of one "KEY=value" line each</summary>
        private static Dictionary<string, string> ReadKeyValues(string file)
        {
            return File.ReadAllLines(file).Where(l => l.Contains('='))
                       .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim());
        }

        private static Dictionary<string, string> ReadIdentity()
        {
            return ReadKeyValues(DeviceFile("identity.txt"));
        }

        public void SetTranslate(Translate loc)
        {
            LOC = loc;
        }

        public void SetMessageHandle(IntPtr handle)
        {
            messageHandle = handle;
        }

        /// <summary>1 while the device is attached, 0 once it is gone</summary>
        public int Connect()
        {
            return Directory.Exists(DeviceFolder) ? 1 : 0;
        }

        public int IdentifyDevice(int dev, ref s_IDENTIFICATION info)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Dictionary<string, string> id = ReadIdentity();
            info.SN = id["SN"];
            info.Type = (DEV_TYPE)Enum.Parse(typeof(DEV_TYPE), id["TYPE"]);
            info.Contracts = (DEV_CONTRACTS)Enum.Parse(typeof(DEV_CONTRACTS), id["CONTRACTS"]);
            info.OwnerID = id["OWNER"];
            return 0;
        }

        public int Get_Device_Version(int dev, ref s_VERSION version)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            Dictionary<string, string> id = ReadIdentity();
            version.SW = Convert.ToUInt16(id["SW"], 16);
            version.HW = Convert.ToUInt16(id["HW"], 16);
            return 0;
        }

        public int Set_TimeDate(int dev)
        {
            if (Connect() == 0)
                return ERR_DISCONNECTED;
            File.WriteAllText(DeviceFile("clock.txt"), DateTime.Now.ToString("s"));
            return 0;
        }

        /// <summary>Opens the device log for the messages that follow</summary>
        public int WriteToLog(int dev)
        {
            return Connect() == 0 ? ERR_DISCONNECTED : 0;
        }

        public void WriteLogMessage(int dev, string message)
        {
            WriteLogMessageUnencrypted(dev, message);
        }

        public void WriteLogMessageUnencrypted(int dev, string message)
        {
            if (Connect() == 1)
                File.AppendAllText(DeviceFile("log.txt"), DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
        }

        public string DeviceInfo(s_DEVICE device)
        {
            if (string.IsNullOrEmpty(device.Info.SN))
                return string.Empty;
            return LOC.GetString("IDS_TYPE") + ": " + GetDescription(device.Info.Type) + "   S/N: " + device.Info.SN + Environment.NewLine +
                   "SW " + device.Version.SW.ToString("X3").Insert(1, ".") + "   " + device.Info.OwnerID + "   " + GetDescription(device.Info.Contracts);
        }

        private static string GetDescription(Enum value)
        {
            DescriptionAttribute a = (DescriptionAttribute)value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
            return a == null ? value.ToString() : a.Description;
        }

        public string ErrorText(int code)
        {
            string id;
            if (!errorIds.TryGetValue(code, out id))
                id = "ERR_COMMAND";
            return LOC.GetString(id) + " (" + code + ")";
        }
    }
}
