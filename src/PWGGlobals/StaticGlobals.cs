/*
 * Keeps the application-wide objects (translator, device and service libraries, template reader,
 * vehicle lists, master device, working folders) in static fields shared by every form, together
 * with helpers that act on them. The main form registers itself through SetGlobalMain; until then
 * the status, tree-menu and language helpers only update state or do nothing visible. Update
 * helpers all go through DownloadPackage, which asks the service for a package list, drops the
 * files already current and writes the rest under a folder. Template helpers push a parsed
 * s_TEMPLATE to the device folder by folder or setting by setting. Most operations return 0 on
 * success, or an error code, and log exceptions to software.log instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonResources;
using MD5COMPUTE;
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
        /// <summary>
        /// Each member carries its group name as a DefaultValue, which is read back through
        /// Common.GetEnumDefaultValue to build list file names and to match protocol folder names.
        /// </summary>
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
        /// <summary>
        /// Static fields are initialised in textual order, and the VehicleInfo initialiser below
        /// calls Common.GetEnumDefaultValue, so Common must stay declared above VehicleInfo or it
        /// would still be null there.
        /// </summary>
        public static CommonFunctions Common = new CommonFunctions();
        public static PWGIII PWGIII = new PWGIII();
        public static PWGService PWGService = new PWGService();
        public static Template PWGTemplate = new Template();
        public static VehicleList VehicleList = new VehicleList();
        public static ProgressForm progressForm = new ProgressForm();
        /// <summary>
        /// Device whose serial number and contracts drive licensing and the choice of vehicle
        /// group; the list and licence helpers read masterDevice.Info, so it must be filled before
        /// they are called.
        /// </summary>
        public static s_DEVICE masterDevice = new s_DEVICE();
        /// <summary>
        /// Enabled vehicle group names, compared case-insensitively with a protocol's first folder
        /// in IsProtocolOfDisabledVehicle; an empty list makes every grouped protocol count as
        /// disabled.
        /// </summary>
        public static List<string> GroupList = new List<string>();
        public static string UpdateDir = string.Empty;
        public static string WorkingDir = string.Empty;
        public static string ProtocolsDir = string.Empty;
        public static string TestDir = string.Empty;
        public static string DBDiffDir = string.Empty;
        /// <summary>
        /// Holds the untranslated resource key of the last status, not the displayed text, so it
        /// can be translated again later.
        /// </summary>
        public static string lastStatusMessage = "IDS_READY";
        public static string ProductName = "PWG3Pro";
        /// <summary>
        /// Null until SetGlobalMain is called; every helper that forwards to the main form checks
        /// for null first and otherwise does nothing.
        /// </summary>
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

        /// <summary>
        /// One vehicle node: tree node name and its translation key, the device contract it belongs
        /// to, and the group that names its list file.
        /// </summary>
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
                // The file name is "Vehicles" followed by the group's default value, e.g.
                // VEHICLE_TYPE.CAR with default value CAR gives VehiclesCAR; the list extension is
                // added where the file is opened.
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
        /// <summary>
        /// Must be called once the main form exists, so that status, help, language, tree-menu and
        /// message-handle calls reach it.
        /// </summary>
        public static void SetGlobalMain(RalriTec.MainForm main)
        {
            mainForm = main;
        }

        /// <summary>
        /// Regola di traduzione: cerca l'id nelle risorse del programma, del menu e degli errori
        /// </summary>
        public static string translateRuleFunction(string id)
        {
            // Looks up the key first in the program resources, then in the tree menu resources,
            // then in the error resources, for the current UI culture; it returns null when none
            // of them holds the key.
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            return RalriTec.Properties.Resources.ResourceManager.GetString(id, ci)
                ?? RalriTec.Properties.treeMenu.ResourceManager.GetString(id, ci)
                ?? PWGCommand.Properties.Errors.ResourceManager.GetString(id, ci);
        }

        public static void WriteSoftwareLog(Exception ex)
        {
            try
            {
                // Appends one line with a sortable local timestamp and the full exception text
                // next to the executable; any failure while writing is swallowed so that logging
                // never throws.
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "software.log"),
                                   DateTime.Now.ToString("s") + " " + ex + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        public static void DisplayStatus(string Text)
        {
            // The key is stored before the null check, so a status set before the main form is
            // registered is still remembered.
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
        /// Imposta la lingua dell'interfaccia e ritraduce il menu e la form principale
        /// </summary>
        public static void SetLanguage(string culture)
        {
            try
            {
                // A null or empty culture selects the invariant culture; an unknown culture name
                // throws, is logged, and leaves the previous culture in place.
                Thread.CurrentThread.CurrentUICulture = string.IsNullOrEmpty(culture) ? CultureInfo.InvariantCulture : new CultureInfo(culture);
                // The menu and the form are translated again only when called on the main form's
                // thread; from another thread only that thread's UI culture changes.
                if (mainForm != null && !mainForm.InvokeRequired)
                {
                    foreach (Control tree in mainForm.Controls.Find("treeMenu", false))
                        ((CommonComponents.TreeMenu)tree).TranslateNodes();
                    mainForm.translateCallBack();
                }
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
                // Forms keep their own background; only panels and other containers get the theme
                // colour.
                if (!(p.Container is Form))
                    p.Container.BackColor = Color.AliceBlue;
                if (p.Title != null)
                {
                    p.Title.BackColor = Color.LightSteelBlue;
                    p.Title.ForeColor = Color.Navy;
                    // The title's current text is used as the translation key and replaced by its
                    // translation.
                    p.Title.Text = LOC.GetString(p.Title.Text);
                }
            }
        }

        /// <summary>
        /// Le librerie inviano i messaggi di avanzamento alla finestra indicata
        /// </summary>
        public static void SetMessageHandle(IntPtr handle)
        {
            // Both libraries send their progress messages to the same window, the one whose
            // WndProc shows them.
            PWGIII.SetMessageHandle(handle);
            PWGService.SetMessageHandle(handle);
        }

        public static void ResetMessageHandle()
        {
            // Hands progress messages back to the main form when a page that took them is hidden.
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
            // Asks the service for a licence for the master device's serial number; the response
            // text comes back through response and the return value is the service error code.
            return PWGService.GetLicence(masterDevice.Info.SN, ref response);
        }

        /// <summary>
        /// Sblocca kernel e protocolli del dispositivo con la licenza del servizio
        /// </summary>
        public static int UnlockDevice(int dev, ref string response)
        {
            // Makes the same service licence request as MakeSignature, for the master device's
            // serial number.
            return PWGService.GetLicence(masterDevice.Info.SN, ref response);
        }
        #endregion

        #region aggiornamenti
        /// <summary>
        /// Lista veicoli personalizzata: i veicoli della lista del gruppo del dispositivo il cui database
        /// (DBDiff o CambioDBDiff) e' presente nel dispositivo. Senza lista del gruppo non crea nulla.
        /// </summary>
        public static int CreateCustomVehicleList()
        {
            try
            {
                // Picks the node whose contract equals the device's contracts; with no match First
                // throws, which the catch turns into ERR_COMMAND.
                s_VEHICLE_INFO vi = VehicleInfo.First(x => x.VehicleType == masterDevice.Info.Contracts);
                s_VEHICLE_FILE vehicles = new s_VEHICLE_FILE(Common.GetEnumDefaultValue(vi.VehicleGroup));
                // A missing or unreadable group list is not an error: the method returns 0 without
                // writing anything.
                if (VehicleList.LoadFromFile(Path.Combine(ProtocolsDir, vi.VehiclesFileName + VehicleList.DefaultListFileExt), ref vehicles) != 0)
                    return 0;
                List<s_REPORT> report = new List<s_REPORT>();
                // The report lists the files on device 0; a non-zero code is returned as is and no
                // custom list is written.
                int err = PWGIII.Download_Report(0, ref report);
                if (err != 0)
                    return err;
                // A database name counts as on the device when it is not empty and some report
                // file name, without its folder, starts with it case-insensitively; e.g. the name
                // ABC1 matches ABC123.pck.
                Func<string, bool> onDevice = db => !string.IsNullOrEmpty(db) &&
                    report.Any(r => Path.GetFileName(r.FileName).StartsWith(db, StringComparison.OrdinalIgnoreCase));
                // Writes one line per kept vehicle, with eleven fields joined by semicolons, to
                // the group list name plus the custom suffix; an existing custom list is
                // overwritten.
                File.WriteAllLines(Path.Combine(ProtocolsDir, vi.VehiclesFileName + VehicleList.DefaultCustomSuffix + VehicleList.DefaultListFileExt),
                    vehicles.Vehicles.Where(v => onDevice(v.DBDiff) || onDevice(v.CambioDBDiff)).Select(v => string.Join(";", v.Brand, v.Model,
                        v.ModelDesc, v.Engine, v.HP, v.ECUModel, v.ECUVersion, v.CambioType, v.CambioModel, v.DBDiff, v.CambioDBDiff)));
                return 0;
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
                return PWGIII.ERR_COMMAND;
            }
        }

        /// <summary>
        /// Scarica nella cartella i file del pacchetto del servizio che non vi sono gia' (isCurrent);
        /// restituisce -7 se non c'e' nulla da scaricare, con il messaggio dell'errore
        /// </summary>
        private static int DownloadPackage(string kind, string name, string dir, Func<s_UPDFILEINFO, bool> isCurrent, ref string message)
        {
            try
            {
                List<s_UPDFILEINFO> files = new List<s_UPDFILEINFO>();
                int err = PWGService.MakePackageList(kind, name, ref files);
                // Files the caller reports as current are dropped before anything is downloaded,
                // so only missing or changed files travel.
                files.RemoveAll(x => isCurrent(x));
                // An empty list after filtering becomes ERR_NO_FILE_TO_DOWNLOAD, so callers can
                // tell "nothing to do" from success; some of them map it back to 0.
                if (err == 0 && files.Count == 0)
                    err = PWGService.ERR_NO_FILE_TO_DOWNLOAD;
                // Stops at the first failed download; files already written stay on disk.
                for (int i = 0; err == 0 && i < files.Count; i++)
                {
                    byte[] data = null;
                    err = PWGService.DownloadFile(files[i], ref data);
                    if (err == 0)
                    {
                        string fileName = Path.Combine(dir, files[i].Name);
                        // Package names may contain subfolders, which are created before the file
                        // is written.
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                        File.WriteAllBytes(fileName, data);
                    }
                }
                // message is changed only on error; on success the caller's text is left as it
                // was.
                if (err != 0)
                    message = PWGService.ErrorText(err);
                return err;
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
                message = ex.Message;
                // Any exception is logged and returned as -1, with the exception text in message.
                return -1;
            }
        }

        /// <summary>
        /// Il file del pacchetto c'e' gia' uguale (stesso MD5) nella cartella
        /// </summary>
        private static bool IsInFolder(string dir, s_UPDFILEINFO file)
        {
            string fileName = Path.Combine(dir, file.Name);
            // A file counts as present when it exists in the folder and MD5Comp.Compare of its
            // bytes against the package MD5 returns false.
            return File.Exists(fileName) && !new MD5Comp().Compare(File.ReadAllBytes(fileName), file.MD5);
        }

        public static int DownloadUpdater(string name, string dir, ref string message)
        {
            return DownloadPackage("updater", name, dir, f => IsInFolder(dir, f), ref message);
        }

        public static int DownloadInstallation(string name, string dir, ref string message)
        {
            return DownloadPackage("installation", name, dir, f => IsInFolder(dir, f), ref message);
        }

        /// <summary>
        /// Avvia l'installazione scaricata in UpdateDir
        /// </summary>
        public static void StartInstallation(string fileName)
        {
            try
            {
                // The name is joined to UpdateDir with a backslash; a failure to start the process
                // is only logged.
                Process.Start(UpdateDir + "\\" + fileName);
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
            }
        }

        public static int DownloadDLLs(string dir)
        {
            string message = string.Empty;
            int err = DownloadPackage("dll", ProductName, dir, f => IsInFolder(dir, f), ref message);
            // Having no DLL to download is treated as success.
            return err == PWGService.ERR_NO_FILE_TO_DOWNLOAD ? 0 : err;
        }

        /// <summary>
        /// Scarica i protocolli di test che il dispositivo non ha gia' con lo stesso CRC32
        /// </summary>
        public static int DownloadTestProtocols(string dir, List<s_REPORT> report)
        {
            string message = string.Empty;
            // A test file is skipped when the device report holds a file with the same CRC32 and
            // the same file name, compared case-insensitively without folders.
            int err = DownloadPackage("test", ProductName, dir, f => report.Any(r => r.CRC32 == f.CRC32 &&
                Path.GetFileName(r.FileName).Equals(Path.GetFileName(f.Name), StringComparison.OrdinalIgnoreCase)), ref message);
            return err == PWGService.ERR_NO_FILE_TO_DOWNLOAD ? 0 : err;
        }

        /// <summary>
        /// Un protocollo sta nella cartella del suo gruppo di veicoli (es. "BIKE/P001.prt"): e' di un
        /// veicolo disabilitato quando quel gruppo non e' tra i gruppi abilitati (GroupList)
        /// </summary>
        public static bool IsProtocolOfDisabledVehicle(string fileName)
        {
            // Only the first segment counts, with either slash as separator; e.g. "BIKE/P001.prt"
            // gives "BIKE" and "P001.prt".
            string[] parts = fileName.Split('/', '\\');
            // True only for a name with a folder, whose first folder is a known group name, and
            // that group is missing from GroupList; e.g. "BIKE/P001.prt" is disabled when
            // GroupList holds only CAR, and "P001.prt" never is.
            return parts.Length > 1 &&
                   Enum.GetValues(typeof(VEHICLE_TYPE)).Cast<VEHICLE_TYPE>().Any(v => Common.GetEnumDefaultValue(v).Equals(parts[0], StringComparison.OrdinalIgnoreCase)) &&
                   !GroupList.Any(g => g.Equals(parts[0], StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Di liste veicoli serve solo quella del gruppo del dispositivo
        /// </summary>
        public static bool IsWrongVehicleList(string fileName)
        {
            string name = Path.GetFileName(fileName);
            // Files without the list extension are never wrong; a list file is wrong when its name
            // without the extension differs, ignoring case, from the device group's list name.
            return Path.GetExtension(name).Equals(VehicleList.DefaultListFileExt, StringComparison.OrdinalIgnoreCase) &&
                   !Path.GetFileNameWithoutExtension(name).Equals(VehicleInfo.First(x => x.VehicleType == masterDevice.Info.Contracts).VehiclesFileName,
                                                                   StringComparison.OrdinalIgnoreCase);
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
                // Only loose .dev files directly in DBDiffDir are converted.
                foreach (string f in Directory.GetFiles(DBDiffDir, "*.dev"))
                {
                    string name = Path.GetFileNameWithoutExtension(f);
                    // The package is named after the first six characters of the file name; a
                    // shorter name throws, which ends the loop, and files already converted stay
                    // converted.
                    using (Ionic.Zip.ZipFile pck = new Ionic.Zip.ZipFile(Path.Combine(DBDiffDir, name.Substring(0, 6) + ".pck")))
                    {
                        pck.UpdateEntry(name + ".DEV", File.ReadAllBytes(f));
                        pck.Save();
                    }
                    // The loose file is deleted only after the package is saved, so a failed save
                    // leaves it in place for the next run.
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
            // Builds the list name without extension, e.g. group TRUCK gives VehiclesTRUCK.
            return "Vehicles" + group;
        }
        #endregion

        #region template
        /// <summary>
        /// Immagini del template nella cartella GRAPHICS del dispositivo
        /// </summary>
        public static int UpgradeTemplateGraphics(string tmpDir, s_TEMPLATE template, int dev)
        {
            return UploadTemplateFiles(tmpDir, "GRAPHICS", template.Graphics, dev);
        }

        /// <summary>
        /// Elenco delle lingue disponibili sul dispositivo
        /// </summary>
        public static int UpgradeTemplateLanguageIndex(s_TEMPLATE template, int dev)
        {
            // Languages are sent as one comma-separated setting, e.g. EN and IT give "EN,IT"; an
            // empty list gives an empty string, which UploadTemplateSetting skips.
            return UploadTemplateSetting("LANGUAGES", string.Join(",", template.Languages), dev);
        }

        public static int UpgradeTemplateCustomLanguages(string tmpDir, s_TEMPLATE template, int dev)
        {
            return UploadTemplateFiles(tmpDir, "LANGUAGES", template.CustomLanguages, dev);
        }

        public static int UpgradeTemplateCustomDatalogging(string tmpDir, s_TEMPLATE template, int dev)
        {
            // Custom datalogging files go to the same LANGUAGES folder on the device as the custom
            // languages.
            return UploadTemplateFiles(tmpDir, "LANGUAGES", template.CustomDatalogging, dev);
        }

        public static int UpgradeTemplateBrightness(s_TEMPLATE template, int dev)
        {
            return UploadTemplateSetting("BRIGHTNESS", template.Brightness, dev);
        }

        public static int UpgradeTemplateManagementEcu(s_TEMPLATE template, int dev)
        {
            return UploadTemplateSetting("MANAGEMENT_ECU", template.ManagementEcu, dev);
        }

        public static int UpgradeTemplateReseller(s_TEMPLATE template, int dev)
        {
            return UploadTemplateSetting("RESELLER", template.Reseller, dev);
        }

        public static int UpgradeTemplateStartupLanguage(s_TEMPLATE template, int dev)
        {
            return UploadTemplateSetting("START_LANGUAGE", template.StartupLanguage, dev);
        }

        /// <summary>
        /// Lista veicoli del template, caricata con il nome di default del gruppo (custom: con il suffisso delle liste personalizzate)
        /// </summary>
        public static int UpgradeTemplateVehicleList(string tmpDir, s_TEMPLATE template, int dev, bool custom)
        {
            // A template without a vehicle list uploads nothing and counts as success.
            if (template.VehicleList == string.Empty)
                return 0;
            // The group is upper-cased before the name is built, e.g. group "car" gives
            // VehiclesCAR, plus the custom suffix when custom is set, plus the list extension.
            string name = DefaultVehiclesFileName(template.VehicleGroup.ToUpper()) + (custom ? VehicleList.DefaultCustomSuffix : "") + VehicleList.DefaultListFileExt;
            try
            {
                return PWGIII.Upload_Dir(dev, "VEHICLES", name, File.ReadAllBytes(Path.Combine(tmpDir, template.VehicleList)), null);
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
                return -1;
            }
        }

        /// <summary>
        /// Carica nella cartella del dispositivo i file del template estratti in tmpDir; si ferma al primo errore
        /// </summary>
        private static int UploadTemplateFiles(string tmpDir, string deviceDir, List<string> files, int dev)
        {
            try
            {
                int ret = 0;
                // An empty file list uploads nothing and returns 0.
                foreach (string f in files)
                {
                    ret = PWGIII.Upload_Dir(dev, deviceDir, f, File.ReadAllBytes(Path.Combine(tmpDir, f)), null);
                    if (ret != 0)
                        break;
                }
                return ret;
            }
            catch (Exception ex)
            {
                WriteSoftwareLog(ex);
                return -1;
            }
        }

        /// <summary>
        /// Scrive un'impostazione del dispositivo, se il template la indica
        /// </summary>
        private static int UploadTemplateSetting(string key, string value, int dev)
        {
            // An empty value means the template leaves this setting alone; it is not written and
            // counts as success.
            return value == string.Empty ? 0 : PWGIII.Write_Setting(dev, key, value);
        }
        #endregion
    }
}
