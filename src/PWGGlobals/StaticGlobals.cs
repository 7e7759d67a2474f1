using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommonResources;
using PWGCOMMAND;
using PWGSERVICE;
using PWGTEMPLATE;
using PWGVEHICLELIST;
using TRANSLATE;

namespace PWGGlobals
{
    /// <summary>
    /// Gruppi di veicoli: il valore di default e' il nome del gruppo usato dalle liste e dai template
    /// </summary>
    public enum VEHICLE_TYPE
    {
        [DefaultValue("CAR")] CAR,
        [DefaultValue("BIKE")] BIKE,
        [DefaultValue("TRUCK")] TRUCK,
        [DefaultValue("TRACTOR")] TRACTOR,
        [DefaultValue("BOAT")] BOAT,
        [DefaultValue("PLANE")] PLANE
    }

    /// <summary>
    /// Oggetti e funzioni condivisi da tutte le form dell'applicazione
    /// </summary>
    public class StaticGlobals
    {
        #region oggetti
        public static Translate LOC = new Translate();
        public static CommonFunctions Common = new CommonFunctions();
        public static PWGIII PWGIII = new PWGIII();
        public static PWGService PWGService = new PWGService();
        public static Template PWGTemplate = new Template();
        public static VehicleList VehicleList = new VehicleList();
        public static ProgressForm progressForm = new ProgressForm();
        public static s_DEVICE masterDevice = new s_DEVICE();
        public static List<string> GroupList = new List<string>();
        public static string UpdateDir = string.Empty;
        public static string WorkingDir = string.Empty;
        public static string ProtocolsDir = string.Empty;
        public static string TestDir = string.Empty;
        public static string DBDiffDir = string.Empty;
        public static string lastStatusMessage = "IDS_READY";
        public static string ProductName = "PWG3Pro";
        private static RalriTec.MainForm mainForm;
        #endregion

        #region strutture
        /// <summary>
        /// Contenitore (Form o Panel) e titolo a cui applicare il tema
        /// </summary>
        public struct s_PANEL
        {
            public Control Container;
            public Label Title;

            public s_PANEL(Control container, Label title)
            {
                Container = container;
                Title = title;
            }
        }

        public struct s_VEHICLE_INFO
        {
            public string NodeName;
            public string NodeIDS;
            public string VehiclesFileName;
            public DEV_CONTRACTS VehicleType;
            public VEHICLE_TYPE VehicleGroup;

            public s_VEHICLE_INFO(string nodeName, string nodeIDS, DEV_CONTRACTS vehicleType, VEHICLE_TYPE vehicleGroup)
            {
                NodeName = nodeName;
                NodeIDS = nodeIDS;
                VehicleType = vehicleType;
                VehicleGroup = vehicleGroup;
                VehiclesFileName = DefaultVehiclesFileName(Common.GetEnumDefaultValue(vehicleGroup));
            }
        }

        /// <summary>
        /// Un nodo veicoli per ogni contratto del dispositivo
        /// </summary>
        public static IEnumerable<s_VEHICLE_INFO> VehicleInfo = new List<s_VEHICLE_INFO>
        {
            new s_VEHICLE_INFO("Cars", "IDS_VEHICLES_CARS", DEV_CONTRACTS.CARS, VEHICLE_TYPE.CAR),
            new s_VEHICLE_INFO("Bikes", "IDS_VEHICLES_BIKES", DEV_CONTRACTS.BIKES, VEHICLE_TYPE.BIKE),
            new s_VEHICLE_INFO("Trucks", "IDS_VEHICLES_TRUCKS", DEV_CONTRACTS.TRUCKS, VEHICLE_TYPE.TRUCK),
            new s_VEHICLE_INFO("Tractors", "IDS_VEHICLES_TRACTORS", DEV_CONTRACTS.TRACTORS, VEHICLE_TYPE.TRACTOR),
            new s_VEHICLE_INFO("Boats", "IDS_VEHICLES_BOATS", DEV_CONTRACTS.BOATS, VEHICLE_TYPE.BOAT),
            new s_VEHICLE_INFO("Planes", "IDS_VEHICLES_PLANES", DEV_CONTRACTS.PLANES, VEHICLE_TYPE.PLANE)
        };
        #endregion

        #region main_form
        public static void SetGlobalMain(RalriTec.MainForm main)
        {
            mainForm = main;
        }

        /// <summary>
        /// Regola di traduzione: cerca l'id nelle risorse del programma, del menu e degli errori
        /// </summary>
        public static string translateRuleFunction(string id)
        {
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            return RalriTec.Properties.Resources.ResourceManager.GetString(id, ci)
                ?? RalriTec.Properties.treeMenu.ResourceManager.GetString(id, ci)
                ?? PWGCommand.Properties.Errors.ResourceManager.GetString(id, ci);
        }

        public static void WriteSoftwareLog(Exception ex)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "software.log"),
                                   DateTime.Now.ToString("s") + " " + ex + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        public static void DisplayStatus(string Text)
        {
            lastStatusMessage = Text;
            if (mainForm != null)
                mainForm.DisplayStatus(LOC.GetString(Text));
        }

        public static void DisplayDeviceInfo(string Text)
        {
            if (mainForm != null)
                mainForm.DisplayDeviceInfo(Text);
        }

        public static void ShowHelp(string file, string section)
        {
            try
            {
                Help.ShowHelp(mainForm, file, HelpNavigator.KeywordIndex, section);
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Imposta la lingua dell'interfaccia e ritraduce la form principale
        /// </summary>
        public static void SetLanguage(string culture)
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = string.IsNullOrEmpty(culture) ? CultureInfo.InvariantCulture : new CultureInfo(culture);
                if (mainForm != null && !mainForm.InvokeRequired)
                    mainForm.translateCallBack();
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
            }
        }

        public static void DisableTreeMenu()
        {
            if (mainForm != null)
                mainForm.DisableTreeMenu();
        }

        public static void ResetTreeMenu()
        {
            if (mainForm != null)
                mainForm.ResetTreeMenu();
        }

        public static void EnableTreeMenu(byte enableFlag)
        {
            if (mainForm != null)
                mainForm.EnableTreeMenu(enableFlag);
        }

        /// <summary>
        /// Applica i colori dell'applicazione ai contenitori e ai loro titoli
        /// </summary>
        public static void SetTheme(List<s_PANEL> panels)
        {
            foreach (s_PANEL p in panels)
            {
                if (!(p.Container is Form))
                    p.Container.BackColor = Color.AliceBlue;
                if (p.Title != null)
                {
                    p.Title.BackColor = Color.LightSteelBlue;
                    p.Title.ForeColor = Color.Navy;
                    p.Title.Text = LOC.GetString(p.Title.Text);
                }
            }
        }

        /// <summary>
        /// Le librerie inviano i messaggi di avanzamento alla finestra indicata
        /// </summary>
        public static void SetMessageHandle(IntPtr handle)
        {
            PWGIII.SetMessageHandle(handle);
            PWGService.SetMessageHandle(handle);
        }

        public static void ResetMessageHandle()
        {
            if (mainForm != null)
                SetMessageHandle(mainForm.Handle);
        }
        #endregion

        #region licenza
        /// <summary>
        /// Richiede al servizio la firma della licenza per il dispositivo
        /// </summary>
        public static int MakeSignature(int dev, ref string response)
        {
            return PWGService.GetLicence(masterDevice.Info.SN, ref response);
        }

        /// <summary>
        /// Sblocca kernel e protocolli del dispositivo con la licenza del servizio
        /// </summary>
        public static int UnlockDevice(int dev, ref string response)
        {
            return PWGService.GetLicence(masterDevice.Info.SN, ref response);
        }
        #endregion

        #region aggiornamenti
        public static int CreateCustomVehicleList()
        {
            throw new NotImplementedException();
        }

        public static int DownloadUpdater(string name, string dir, ref string message)
        {
            throw new NotImplementedException();
        }

        public static int DownloadInstallation(string name, string dir, ref string message)
        {
            throw new NotImplementedException();
        }

        public static void StartInstallation(string fileName)
        {
            throw new NotImplementedException();
        }

        public static int DownloadDLLs(string dir)
        {
            throw new NotImplementedException();
        }

        public static int DownloadTestProtocols(string dir, List<s_REPORT> report)
        {
            throw new NotImplementedException();
        }

        public static bool IsProtocolOfDisabledVehicle(string fileName)
        {
            throw new NotImplementedException();
        }

        public static bool IsWrongVehicleList(string fileName)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region database
        /// <summary>
        /// Converte i file .dev sciolti in DBDiffDir: ognuno diventa l'entry NOME.DEV del pacchetto
        /// .pck che porta i suoi primi sei caratteri, es. ABC12301.dev in ABC123.pck, e viene cancellato
        /// </summary>
        public static void ForceDatabaseConversion()
        {
            try
            {
                foreach (string f in Directory.GetFiles(DBDiffDir, "*.dev"))
                {
                    string name = Path.GetFileNameWithoutExtension(f);
                    using (Ionic.Zip.ZipFile pck = new Ionic.Zip.ZipFile(Path.Combine(DBDiffDir, name.Substring(0, 6) + ".pck")))
                    {
                        pck.UpdateEntry(name + ".DEV", File.ReadAllBytes(f));
                        pck.Save();
                    }
                    File.Delete(f);
                }
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
            }
        }

        public static string DefaultVehiclesFileName(string group)
        {
            return "Vehicles" + group;
        }
        #endregion

        #region template
        public static int UpgradeTemplateGraphics(string tmpDir, s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateLanguageIndex(s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateCustomLanguages(string tmpDir, s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateCustomDatalogging(string tmpDir, s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateBrightness(s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateManagementEcu(s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateReseller(s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateStartupLanguage(s_TEMPLATE template, int dev)
        {
            throw new NotImplementedException();
        }

        public static int UpgradeTemplateVehicleList(string tmpDir, s_TEMPLATE template, int dev, bool custom)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
