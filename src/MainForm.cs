/*
 * Main MDI window of a desktop tool that detects a USB-attached device, prepares it, keeps its
 * files current from an online service, and then opens per-task child windows from a tree menu.
 * The constructor shares one translator with the library objects and derives every working folder
 * from the executable's folder. MainForm_Shown builds the menu and starts two timers, one for
 * debugger checks and one for device detection. timerDetectPro_Tick connects, identifies the
 * device, logs, signs and registers it, adds menu nodes and starts the DownloadUpdates worker,
 * whose completion handler upgrades and unlocks the device and enables the menu.
 * CheckDevicesConnection_Tick then polls for disconnection and restarts detection with SkipUpdate
 * set, so a reconnect skips the update steps.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using CommonComponents;
using PWGGlobals;
using PWGCOMMAND;
using PWGSERVICE;
using MD5COMPUTE;
using TRANSLATE;

namespace RalriTec {
    public class MainForm : Form {
        #region variabili
        /// <summary>
        /// Static menu nodes built for every instance. This instance initializer can use rootNode
        /// and deviceParentNode even though they are declared below, because static fields are set
        /// before any instance exists. The last number is the same kind of level given to nodes
        /// added at runtime: 255 for parent nodes, 2 for device operations, 3 for vehicle and
        /// option entries.
        /// </summary>
        private TreeMenuNode[] treeMenuNodes = new TreeMenuNode[] // Nodi
        {
          new TreeMenuNode(rootNode, "", "", 0, 255),
          new TreeMenuNode(deviceParentNode, rootNode, "IDS_DEVICE", 0, 255),
          new TreeMenuNode("Download", deviceParentNode, "IDS_DOWNLOAD", 0, 2),
          new TreeMenuNode("Upload", deviceParentNode, "IDS_UPLOAD", 0, 2),
          new TreeMenuNode("Erase", deviceParentNode, "IDS_ERASE", 0, 2),
          new TreeMenuNode("Update Template", deviceParentNode, "IDS_UPGRADE", 0, 2),
          new TreeMenuNode("DBDiff", deviceParentNode, "IDS_DBDIFF", 0, 2),
        };
        /// <summary>
        /// Empty image list, passed as is to treeMenu.Create in MainForm_Shown.
        /// </summary>
        private static Image[] treeMenuImages = new Image[] // Immagini
        {
        };
        /// <summary>
        /// Node names double as translation keys and as the names compared in
        /// treeViewMenu_AfterSelect and when parenting runtime nodes, so renaming one means
        /// changing every match.
        /// </summary>
        private static string rootNode = "ROOT"; //Nodi in lingua (chiave per la traduzione)
        private static string deviceParentNode = "Device";
        private static string vehiclesParentNode = "Vehicles";
        private static string optionsNode = "Options";
        /// <summary>
        /// Credit count filled by GetCreditsPro in DownloadUpdates_RunWorkerCompleted. It stays 0
        /// until then, and EraseForm gets the value current when its node is selected.
        /// </summary>
        private int TotCredits = 0;
        /// <summary>
        /// Serial number of the first identified device. If a later detection returns a different
        /// serial, the user is told to restart and the process exits.
        /// </summary>
        private string lastSerialNumber = string.Empty;
        /// <summary>
        /// Internet availability, read once in MainForm_Shown and never refreshed. It gates error
        /// messages, registration checks and the whole update download.
        /// </summary>
        private bool isConnected = false;
        /// <summary>
        /// Set by CheckDevicesConnection_Tick after a disconnect, so the next detection skips node
        /// creation and updates and restores the menu itself. It is cleared at the end of that
        /// detection.
        /// </summary>
        private bool SkipUpdate = false;
        /// <summary>
        /// User's answer to the skip-update dialog, read on the worker thread by mySearchUpdates to
        /// skip the device report, test protocols and firmware-driven downloads.
        /// </summary>
        private bool skipFWUpdate = false;
        /// <summary>
        /// Menu enable level saved by EnableTreeMenu just before it changes the level, so
        /// ResetTreeMenu can put it back.
        /// </summary>
        private byte currentFlag = 0;
        /// <summary>
        /// Window title built in the constructor. It is also given to the progress form.
        /// </summary>
        private static string myTitle;

        /// <summary>
        /// Custom window message IDs handled in WndProc. This window's handle is given to both
        /// library objects in MainForm_Shown.
        /// </summary>
        private const int WM_DISPLAYMESSAGE = 0x8001;
        private const int WM_OPENHELPSECTION = 0x9001;

        /// <summary>
        /// Service result meaning nothing to download. Update downloads treat it as success rather
        /// than as an error.
        /// </summary>
        private const int ERR_NO_FILE_TO_DOWNLOAD = -7;
        /// <summary>
        /// Treated like ERR_NO_FILE_TO_DOWNLOAD when downloading the updater and the installation
        /// package.
        /// </summary>
        private const int ERR_UPDATE_NOT_ALLOWED = -9;
        /// <summary>
        /// When UseCustomTranslation is on, this error's text is replaced by the text for
        /// ERR_CONTRACTS_NOT_ALLOWED.
        /// </summary>
        private const int ERR_CUSTOM_SERV_NOT_ALLOWED = 160;
        private const int ERR_CONTRACTS_NOT_ALLOWED = 162;
        /// <summary>
        /// UnlockDevice result that triggers up to three retries. In timerDetectPro_Tick the same
        /// value ends the application.
        /// </summary>
        private const int ERR_NO_PROTOCOL_FOR_THIS_UPDATED = 230;
        #endregion

        #region win_api_calls
        /// <summary>
        /// Win32 check for a debugger attached to a process handle. The result arrives through the
        /// ref flag; the returned bool is not checked by the caller.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        static extern bool CheckRemoteDebuggerPresent(IntPtr hProcess,
            ref bool isDebuggerPresent);
        #endregion
        #region funzioni_main_form
        /// <summary>
        /// Costruttore della MainForm
        /// </summary>
        public MainForm() {
            // Every step is inside one try, so any exception is only logged and the form is still
            // constructed, with later setup steps skipped.
            try {
                InitializeComponent();
                // The translation rule is set before the translator is shared, so the service,
                // device and template libraries all translate through the same configured
                // instance.
                StaticGlobals.LOC.SetRule(new Translate.translateRule(StaticGlobals.translateRuleFunction));
                StaticGlobals.PWGService.SetTranslate(StaticGlobals.LOC);
                StaticGlobals.PWGIII.SetTranslate(StaticGlobals.LOC);
                StaticGlobals.PWGTemplate.SetTranslate(StaticGlobals.LOC);
                // Registers this form with StaticGlobals, whose DisplayStatus, DisableTreeMenu and
                // ResetTreeMenu are called throughout this class.
                StaticGlobals.SetGlobalMain(this);
                StaticGlobals.Common.SetExplorerTheme(treeMenu);
                // All folders derive from the executable's folder. With the executable in D:\Tool,
                // UpdateDir is D:\Tool\Update, WorkingDir D:\Tool\ProgramData, ProtocolsDir
                // D:\Tool\ProgramData\Protocol, TestDir D:\Tool\ProgramData\Test and DBDiffDir
                // D:\Tool\ProgramData\DataBase.
                StaticGlobals.UpdateDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Update";
                StaticGlobals.WorkingDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\ProgramData";
                StaticGlobals.ProtocolsDir = StaticGlobals.WorkingDir + "\\Protocol";
                StaticGlobals.TestDir = StaticGlobals.WorkingDir + "\\Test";
                StaticGlobals.DBDiffDir = StaticGlobals.WorkingDir + "\\DataBase";
                // Title is the process name without extension plus Major.Minor.Build, with the
                // minor number padded to two digits. Version 3.5.12 gives "Name 3.05.12".
                myTitle = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + " " +
                          Assembly.GetEntryAssembly().GetName().Version.Major + "." +
                          Assembly.GetEntryAssembly().GetName().Version.Minor.ToString("00") + "." +
                          Assembly.GetEntryAssembly().GetName().Version.Build;
                Text = myTitle;
                StaticGlobals.progressForm.Text = this.Text;
                // The designer sets RootVisible to false, so with that setting the root node's
                // title text is never replaced here.
                if (treeMenu.RootVisible)
                    treeMenuNodes.First(x => x.Name.Equals(rootNode)).textIDS = myTitle;
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Override della WindProc per forzare la finestra di progresso nel primo/secondo piano a seconda delle situazioni
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m) {
            // Status text message. While the progress form is in normal state the same message
            // goes on to it through SendMessage. SendMessage is synchronous, so the string behind
            // LParam is read before the call returns.
            if (m.Msg == WM_DISPLAYMESSAGE) {
                if (StaticGlobals.progressForm.WindowState == FormWindowState.Normal) {
                    StaticGlobals.Common.SendMessage(StaticGlobals.progressForm.Handle, (uint)m.Msg, m.WParam, m.LParam);
                } else {
                    // Otherwise LParam is read as a null-terminated string and shown in the status
                    // bar.
                    StaticGlobals.DisplayStatus(Marshal.PtrToStringAuto(m.LParam));
                }
            } else if (m.Msg == WM_OPENHELPSECTION) {
                // Help request: both message parameters are pointers to strings, passed as the two
                // arguments of ShowHelp.
                StaticGlobals.ShowHelp(Marshal.PtrToStringAuto(m.WParam), Marshal.PtrToStringAuto(m.LParam));
            } else
                base.WndProc(ref m);
        }

        /// <summary>
        /// Metodo principale, che viene eseguito non appena la finestra main viene visualizzata
        /// 
        /// Vengono inizializzati i controlli grafici e le librerie
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Shown(object sender, EventArgs e) {
            // Layout and fonts are applied here at runtime, so they override the values loaded
            // from the resource file.
            treeMenu.Dock = DockStyle.Left;
            treeMenu.Font = new Font("Segoe UI", 9.75F);
            textBoxDeviceInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            textBoxDeviceInfo.Font = new Font("Segoe UI", 9F);
            try {
                // Internet status is taken once, before any detection, and kept in isConnected for
                // the life of the form.
                isConnected = StaticGlobals.PWGService.IsConnected();
                treeMenu.Create(treeMenuNodes, treeMenuImages);
                treeMenu.ExpandAll();
                // The menu stays disabled until a device has been identified and the update pass
                // has finished.
                StaticGlobals.DisableTreeMenu();
                StaticGlobals.SetLanguage(Properties.Settings.Default.LastLanguage);
                // Both libraries get this window's handle, which WndProc serves with the custom
                // messages.
                StaticGlobals.PWGIII.SetMessageHandle(Handle);
                StaticGlobals.PWGService.SetMessageHandle(Handle);
                // A missing ProgramData folder is treated as a broken install and closes the
                // application. Update and DataBase are created on demand, so only WorkingDir has
                // to ship with the program.
                if (Directory.Exists(StaticGlobals.WorkingDir)) {
                    if (!Directory.Exists(StaticGlobals.UpdateDir))
                        Directory.CreateDirectory(StaticGlobals.UpdateDir);
                    if (!Directory.Exists(StaticGlobals.DBDiffDir))
                        Directory.CreateDirectory(StaticGlobals.DBDiffDir);
                    // The debugger check and device detection start only when the install check
                    // passes; detection first fires one timer interval (1000 ms) later.
                    CheckDbg.Start();
                    StaticGlobals.DisplayStatus("IDS_READY");
                    timerDetectPro.Enabled = true;
                } else {
                    StaticGlobals.LOC.ErrorMessage("IDS_CORRUPTED");
                    Application.Exit();
                }
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Carica le traduzioni dal database/file locale
        /// </summary>
        public void translateCallBack() {
            // Re-shows the last status text and rebuilds the device summary, so both appear in the
            // newly chosen language.
            try {
                StaticGlobals.DisplayStatus(StaticGlobals.lastStatusMessage);
                StaticGlobals.DisplayDeviceInfo(StaticGlobals.PWGIII.DeviceInfo(StaticGlobals.masterDevice));
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Mostra una stringa nello statusbar
        /// </summary>
        /// <param name="Text">Stringa da visualizzare</param>
        public void DisplayStatus(string Text) {
            // DoEvents lets the label repaint during long work on the UI thread. It also lets
            // queued timer ticks and clicks run inside the caller, so this call can re-enter other
            // handlers.
            toolStripStatusLabel.Text = Text;
            Application.DoEvents();
        }

        /// <summary>
        /// Mostra delle informazioni sul device
        /// </summary>
        /// <param name="Text"></param>
        public void DisplayDeviceInfo(string Text) {
            textBoxDeviceInfo.Text = Text;
            Application.DoEvents();
        }

        /// <summary>
        /// Attiva la TreeMenu con un livello stabilito
        /// </summary>
        /// <param name="enableFlag"></param>
        public void EnableTreeMenu(byte enableFlag) {
            try {
                // Only one level is kept. Two disables in a row save 0 the second time, so a
                // following ResetTreeMenu leaves the menu disabled.
                currentFlag = treeMenu.GetEnableLevel();
                treeMenu.EnableNodes(enableFlag);
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Disabilita completamente la TreeMenu
        /// </summary>
        public void DisableTreeMenu() {
            try {
                // Level 0 disables every node and, through EnableTreeMenu, saves the previous
                // level for ResetTreeMenu.
                EnableTreeMenu(0);
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Riabilita la TreeMenu
        /// </summary>
        public void ResetTreeMenu() {
            try {
                // Restores the level saved by the last EnableTreeMenu call without saving a new
                // one.
                treeMenu.EnableNodes(currentFlag);
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }
        #endregion

        #region funzioni_menu
        /// <summary>
        /// Alla selezione di un nodo della TreeMenu, chiude le form child
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeViewMenu_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
            // Skips closing when another handler has already cancelled the selection.
            if (e.Cancel)
                return;
            // Closing all children before the new selection keeps at most one child window open at
            // a time.
            foreach (Form f in this.MdiChildren)
                f.Close();
        }

        /// <summary>
        /// Dopo la selezione di un nodo, viene visualizzata la corrispondente finestra MDI child
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeViewMenu_AfterSelect(object sender, TreeViewEventArgs e) {
            try {
                // Dispatch on node name. Each child fills the MDI area and is closed again by
                // treeViewMenu_BeforeSelect on the next selection. DownloadLog, BackupRestore,
                // DataLogging, ComingSoon, Languages and Privacy nodes exist only after
                // timerDetectPro_Tick has added them.
                if (e.Node.Name == "Upload")
                    (new UploadForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "Download")
                    (new DownloadForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "DownloadLog")
                    (new DownloadLogForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "Erase")
                    (new EraseForm() { Dock = DockStyle.Fill, MdiParent = this, TotCredits = TotCredits }).Show();
                else if (e.Node.Name == "BackupRestore")
                    (new BackupRestoreForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "Update Template")
                    (new UpgradeForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "DataLogging")
                    (new DataLoggingForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name.Equals("DBDiff"))
                    (new DBDiffSync() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "RecoveryDevice")
                    (new RecoveryDeviceForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name == "Languages")
                    (new LanguagesForm() { Dock = DockStyle.Fill, MdiParent = this }).Show();
                else if (e.Node.Name.Equals("ComingSoon")) {
                    // The page language follows the saved UI language: Italian and German have
                    // their own pages, and any other language gets the English one.
                    CommonResources.WebForm wb = new CommonResources.WebForm();
                    if (Properties.Settings.Default.LastLanguage == "it-IT") {
                        wb.url = "http://www.devicevendor.example/xnote/pwg3/ComingSoon/PWGComingSoonIT.html";
                    } else if (Properties.Settings.Default.LastLanguage == "de-DE") {
                        wb.url = "http://www.devicevendor.example/xnote/pwg3/ComingSoon/PWGComingSoonDE.html";
                    } else {
                        wb.url = "http://www.devicevendor.example/xnote/pwg3/ComingSoon/PWGComingSoonEN.html";
                    }
                    wb.MdiParent = this;
                    wb.Show();
                } else if (e.Node.Name.Equals("Privacy")) {
                    string url = "";
                    if (Properties.Settings.Default.LastLanguage == "it-IT") {
                        url = "https://www.devicevendor-tools.example/docs/legals/Informativa_Privacy_Clienti.pdf";
                    } else {
                        url = "https://www.devicevendor-tools.example/docs/legals/Customer_Privacy_Disclosure.pdf";
                    }
                    // Process.Start with a URL hands it to the system's default handler instead of
                    // an MDI child.
                    Process.Start(url);
                } else if (e.Node.Parent != null && e.Node.Parent.Name.Equals(vehiclesParentNode)) {
                    // Any child of the Vehicles node opens the vehicle list described by the
                    // VehicleInfo entry with the same node name. First throws when no entry
                    // matches, and the catch below only logs it.
                    AvailableVehiclesForm.AvailableVehiclesForm avf = new AvailableVehiclesForm.AvailableVehiclesForm(false);
                    StaticGlobals.s_VEHICLE_INFO vi = StaticGlobals.VehicleInfo.First(x => x.NodeName == e.Node.Name);
                    avf.TitleIDS = vi.NodeIDS;
                    // With list name N, custom suffix S and extension E, the custom file
                    // Protocol\N+S+E is preferred. When it is absent, N+S+E is replaced by N+E in
                    // the path to open the standard list.
                    string customList = StaticGlobals.ProtocolsDir + "\\" + vi.VehiclesFileName + StaticGlobals.VehicleList.DefaultCustomSuffix + StaticGlobals.VehicleList.DefaultListFileExt;
                    if (File.Exists(customList)) {
                        avf.VehiclesFileName = customList;
                    }
                    else {
                        avf.VehiclesFileName = customList.Replace(vi.VehiclesFileName + StaticGlobals.VehicleList.DefaultCustomSuffix + StaticGlobals.VehicleList.DefaultListFileExt, vi.VehiclesFileName + StaticGlobals.VehicleList.DefaultListFileExt);
                    }
                    avf.SetTranslate(StaticGlobals.LOC);
                    // Applies the shared theme to the vehicle form's title label before the form
                    // is shown.
                    StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL> {
                        new StaticGlobals.s_PANEL(this, avf.labelTitle)
                    });
                    avf.MdiParent = this;
                    avf.Show();
                } else {
                    // Any other node, including the Device parent itself, opens the placeholder
                    // work-in-progress window.
                    CommonResources.WIPForm wip = new CommonResources.WIPForm();
                    wip.MdiParent = this;
                    wip.Show();
                }
            } catch (Exception ex) {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Cerca di connettersi al PWG e poi esegue il resto delle svariate operazioni necessarie
        /// </summary>
        public void timerDetectPro_Tick(object sender, EventArgs e) {
            // The timer stops itself first so no tick starts while this long, DoEvents-pumping
            // pass runs. Each path that wants another try turns it back on before returning.
            timerDetectPro.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;
            #region lib_status
            StaticGlobals.progressForm.Show();
            StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_CONNECTING_PWG"));
            StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_CONNECTING_PWG"));
            #endregion
            // Connessione con il dispositivo
            if (StaticGlobals.PWGIII.Connect() == 1) {
                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_CONNECTED"));
                #region identifica
                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_IDENTIFYING"));
                // Fills masterDevice.Info for device index 0, the same index used in every later
                // device call.
                int err = StaticGlobals.PWGIII.IdentifyDevice(0, ref StaticGlobals.masterDevice.Info);
                if (err == 0) {
                    // A serial change between detections ends the process, so state collected for
                    // one device is never reused for another.
                    if (lastSerialNumber != string.Empty && lastSerialNumber != StaticGlobals.masterDevice.Info.SN) {
                        MessageBox.Show(StaticGlobals.LOC.GetString("IDS_RESTART_APPLICATION"));
                        Environment.Exit(0);
                    }
                    lastSerialNumber = StaticGlobals.masterDevice.Info.SN;
                    // Unsupported device types leave the progress message shown and keep polling
                    // until a matching device is attached.
                    if (StaticGlobals.masterDevice.Info.Type != DEV_TYPE.DEV_TYPE_PROCESS) {
                        StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_NOT_A_PRO"));
                        timerDetectPro.Enabled = true;
                        return;
                    }
                    #region pwgcommand_service
                    bool failed = false;
                    err = StaticGlobals.PWGIII.Get_Device_Version(0, ref StaticGlobals.masterDevice.Version);
                    if (err == 0) {
                        // For software versions above this threshold, on every pass the device's
                        // configuration is fetched for its serial, uploaded, and the device
                        // restarted. On success the tick returns with the timer on, so detection
                        // starts over after the reboot. A failed upload or restart sets failed and
                        // falls through to the error report below. A failed configuration download
                        // leaves failed false and continues.
                        if (StaticGlobals.masterDevice.Version.SW > 0x129) {
                            Byte[] cfgData = null;
                            err = StaticGlobals.PWGService.DownloadCfgDevice(StaticGlobals.masterDevice.Info.SN, ref cfgData);
                            if (err == 0) {
                                err = StaticGlobals.PWGIII.Upload_CFG(0, cfgData, cfgData.Length);
                                if (err == 0) {
                                    Thread.Sleep(50);
                                    err = StaticGlobals.PWGIII.Start_Boot(0);
                                }
                                if (err == 0) {
                                    Thread.Sleep(100);
                                    timerDetectPro.Enabled = true;
                                    return;
                                }
                                failed = true;
                            }
                        }
                        if (!failed) {
                            // Invia Data e Ora al dispositivo
                            err = StaticGlobals.PWGIII.Set_TimeDate(0);
                            if (!SkipUpdate) {
                                // ExecuteCustomFunction runs with the owner ID before any TheApp
                                // flag is read, and those flags then choose which nodes to add.
                                // Node additions here are skipped on reconnects, when SkipUpdate
                                // is true.
                                StaticGlobals.Common.ExecuteCustomFunction(StaticGlobals.masterDevice.Info.OwnerID, TheApp.CustomTable);
                                if (TheApp.enableBackup)
                                    treeMenu.AddNode(new TreeMenuNode("BackupRestore", deviceParentNode, "IDS_BACKUPRESTORE", 0, 2));
                                if (TheApp.UseCustomTranslation) {
                                    treeMenu.AddNode(new TreeMenuNode("DownloadLog", deviceParentNode, "IDS_DOWNLOAD_DEBUG_FILE", 0, 2));
                                } else {
                                    treeMenu.AddNode(new TreeMenuNode("DownloadLog", deviceParentNode, "IDS_DOWNLOAD_LOG", 0, 2));
                                }
                            }
                            // Sincronizza il log tra libreria e PWGIII.exe
                            err = StaticGlobals.PWGIII.WriteToLog(0);
                            if (err == 0) {
                                StaticGlobals.PWGService.SetProductID(StaticGlobals.masterDevice.Info.SN);
                                if (isConnected) {
                                    StaticGlobals.PWGIII.WriteLogMessage(0, "Internet OK");
                                    StaticGlobals.PWGIII.WriteLogMessage(0, string.Format("IP: {0}", StaticGlobals.PWGService.GetIpAdress()));
                                } else
                                    StaticGlobals.PWGIII.WriteLogMessage(0, "No Internet");
                                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_IDENTIFIED"));
                                DisplayDeviceInfo(StaticGlobals.PWGIII.DeviceInfo(StaticGlobals.masterDevice));
                                string response = "";
                                // A signature error is shown only when online. On success the
                                // versions are uploaded: software 0x12A formats as "12A" with X3
                                // and becomes "1.2A" after the dot insert, and the program version
                                // is "Major.Minor".
                                err = StaticGlobals.MakeSignature(0, ref response);
                                if (err != 0) {
                                    if (isConnected) {
                                        if (err == ERR_CUSTOM_SERV_NOT_ALLOWED && TheApp.UseCustomTranslation)
                                            StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(ERR_CONTRACTS_NOT_ALLOWED));
                                        else
                                            StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(err));
                                    }
                                } else {
                                    string swVersionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
                                    string swVersion = StaticGlobals.masterDevice.Version.SW.ToString("X3").Insert(1, ".");
                                    StaticGlobals.PWGService.UploadSwFmwStatistics(swVersionNumber, swVersion);
                                }
                                if (isConnected) {
                                    string token = string.Empty;
                                    // An unregistered device with a non-empty token gets a prompt.
                                    // OK opens the dashboard with that token and closes the
                                    // application; Cancel, or an empty token, continues.
                                    if (!StaticGlobals.PWGService.IsUserRegistered(StaticGlobals.masterDevice.Info.SN, ref token, "RalriTec") ) {
                                        if (token != string.Empty) {
                                            if (MessageBox.Show(StaticGlobals.LOC.GetString("IDS_NEED_REGISTRATION_SSO"), "RalriTec", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                                                    Process.Start($"https://dashboard.devicevendor.example/authentication?token={token}&deviceType=PWG3");
                                                    Application.Exit();
                                                    return;
                                                }
                                        }
                                            }
                                }
                                // Node creation and update download run only on the first
                                // connection; a reconnect skips this block.
                                if (!SkipUpdate) {
                                    #region add_vehicle_node
                                    if (TheApp.CreateVehiclesNode) {
                                        treeMenu.AddNode(new TreeMenuNode(vehiclesParentNode, rootNode, "IDS_VEHICLES", 0, 255));
                                        // First requires a VehicleInfo entry whose VehicleType
                                        // equals the device's Contracts value and throws
                                        // otherwise. This method has no catch.
                                        var vehicle = StaticGlobals.VehicleInfo.First(x => x.VehicleType == StaticGlobals.masterDevice.Info.Contracts);
                                        treeMenu.AddNode(new TreeMenuNode(vehicle.NodeName, vehiclesParentNode, vehicle.NodeIDS, 0, 3));
                                        treeMenu.AddNode(new TreeMenuNode("ComingSoon", vehiclesParentNode, "IDS_COMING_SOON", 0, 3));
                                    }
                                    if (TheApp.CreateDataLoggingNode)
                                        treeMenu.AddNode(new TreeMenuNode("DataLogging", deviceParentNode, "IDS_DATALOGGING", 0, 3));
                                    #endregion
                                    // Disables the menu while updating and saves its previous
                                    // level. DownloadUpdates_RunWorkerCompleted later sets the
                                    // level directly.
                                    StaticGlobals.DisableTreeMenu();
                                    #region download_updates
                                    StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_SEARCH_FOR_UPGRADES"));
                                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_DWL_UPGRADES"));
                                    // Files left in UpdateDir are applied to the device before any
                                    // new download. A failed upgrade or version read sets failed
                                    // and goes to the error report.
                                    if (Directory.Exists(StaticGlobals.UpdateDir) && Directory.GetFiles(StaticGlobals.UpdateDir).Length > 0) {
                                        StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_UPGRADE_PRESENT"));
                                        StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_UPGRADING_DEVICE"));
                                        err = StaticGlobals.PWGIII.UpgradeDevice(0, StaticGlobals.UpdateDir, false,
                                                                                StaticGlobals.masterDevice.Info.SN, false);
                                        if (err == 0)
                                            err = StaticGlobals.PWGIII.Get_Device_Version(0, ref StaticGlobals.masterDevice.Version);
                                        if (err == 0)
                                            StaticGlobals.DisplayDeviceInfo(StaticGlobals.PWGIII.DeviceInfo(StaticGlobals.masterDevice));
                                        else
                                            failed = true;
                                    }
                                    if (!failed) {
                                        object[] arguments = {
                                                              Handle
                                                            };
                                        // Asked on the UI thread before the worker starts, because
                                        // mySearchUpdates reads skipFWUpdate from the worker
                                        // thread.
                                        skipFWUpdate = StaticGlobals.progressForm.SkipUpdateDialog(StaticGlobals.LOC.GetString("IDS_SKIP_UPDATE"));
                                        // Hands the update download to the background worker. The
                                        // first-connection path ends here, and
                                        // DownloadUpdates_RunWorkerCompleted finishes it.
                                        DownloadUpdates.RunWorkerAsync(arguments);
                                    }
                                    #endregion
                                }
                                // Options nodes are added on every successful pass, reconnections
                                // included; the Privacy node appears only when online and SSO
                                // registration is active for this serial.
                                if (!failed) {
                                    treeMenu.AddNode(new TreeMenuNode(optionsNode, rootNode, "IDS_OPTIONS", 0, 255));
                                    treeMenu.AddNode(new TreeMenuNode("Languages", optionsNode, "IDS_LANGUAGES", 0, 3));
                                    if (isConnected && StaticGlobals.PWGService.CheckSSORegistrationActivated(StaticGlobals.masterDevice.Info.SN)) {
                                        treeMenu.AddNode(new TreeMenuNode("Privacy", optionsNode, "IDS_PRIVACY", 0, 3));
                                    }
                                    // On a reconnect no worker runs, so the steps done by
                                    // DownloadUpdates_RunWorkerCompleted on a first connection are
                                    // done here: restore the menu, hide progress and resume
                                    // disconnect polling.
                                    if (SkipUpdate) {
                                        StaticGlobals.ResetTreeMenu();
                                        StaticGlobals.progressForm.Hide();
                                        CheckDevicesConnection.Enabled = true;
                                        SkipUpdate = false;
                                    }
                                    Cursor.Current = Cursors.Default;
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                }
                // Only these two codes end the application; any other error is shown and detection
                // retries on the next tick.
                if (err == 3 || err == 230) { // Kernel non inizializzato
                    StaticGlobals.LOC.ErrorMessage("IDS_DEVICE_NOT_INITIALIZED");
                    Application.Exit();
                    return;
                } else StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                #endregion
            }
            // Reached after a failed connect or a reported error, so polling goes on every timer
            // interval.
            timerDetectPro.Enabled = true;
        }

        /// <summary>
        /// Procedura discendente di scaricamento update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadUpdates_DoWork(object sender, DoWorkEventArgs e) {
            // Runs on a thread-pool thread. The int result becomes e.Result for
            // DownloadUpdates_RunWorkerCompleted.
            BackgroundWorker worker = sender as BackgroundWorker;
            e.Result = mySearchUpdates(worker);
        }

        /// <summary>
        /// Procedura di scaricamento update
        /// </summary>
        /// <param name="backgroundWorker"></param>
        /// <returns></returns>
        public int mySearchUpdates(BackgroundWorker backgroundWorker) {
            int err;
            string message = "";
            try {
                // Restores the saved UI language before any progress text is shown.
                StaticGlobals.SetLanguage(Properties.Settings.Default.LastLanguage); // Riporta la lingua di default
                Cursor.Current = Cursors.WaitCursor;
                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_CONNECTING_INTERNET"));
                // Offline returns 0 at once. The completion handler checks isConnected itself and
                // treats offline as an error level.
                if (!isConnected)
                    return 0;

                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_DWL_INSTALLER"));
                // Scaricamento aggiornamento autoinstaller
                err = StaticGlobals.DownloadUpdater("PWG3Updater",
                    Path.GetDirectoryName(Application.ExecutablePath), ref message);
                // Nothing to download and update not allowed are both accepted; any other updater
                // error is shown and ends the pass with that code.
                if (err != 0 && err != ERR_NO_FILE_TO_DOWNLOAD &&
                    err != ERR_UPDATE_NOT_ALLOWED) {
                    StaticGlobals.LOC.ErrorMessage(message);
                    return err;
                }

                // Scaricamento aggiornamenti programma
                err = StaticGlobals.DownloadInstallation("PWG3Pro", StaticGlobals.UpdateDir, ref message);
                if (err != 0 && err != ERR_NO_FILE_TO_DOWNLOAD &&
                    err != ERR_UPDATE_NOT_ALLOWED) {
                    StaticGlobals.LOC.ErrorMessage(message);
                    return err;
                }

                string installerFileName = "RalriTec.exe";
                // An installer found after the package download means a program update: it is
                // started and the application exits, skipping everything below.
                if (File.Exists(StaticGlobals.UpdateDir + "\\" + installerFileName)) {
                    StaticGlobals.LOC.WaitMessage("IDS_INSTALLER_FOUND");
                    StaticGlobals.StartInstallation(installerFileName);
                    Application.Exit();
                    return 0;
                }

                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_DWL_CONFIG_FILES"));
                // DLL download failure ends the pass without a message here.
                err = StaticGlobals.DownloadDLLs(Path.GetDirectoryName(Application.ExecutablePath) + "\\DLL");
                if (err != 0)
                    return err;

                List<s_REPORT> report = new List<s_REPORT>();
                // When the user skipped updates, the device report stays empty and no test
                // protocols are sent, so the CRC comparison below never runs.
                if (!skipFWUpdate) {
                    err = StaticGlobals.PWGIII.Download_Report(0, ref report);
                    if (err != 0)
                        return err;

                    // Scarica test protocols
                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_DWL_TEST_PROTOCOLS"));
                    if (!Directory.Exists(StaticGlobals.TestDir))
                        Directory.CreateDirectory(StaticGlobals.TestDir);
                    // Test protocols are chosen from the device report, written to TestDir,
                    // uploaded to the device, and the folder is deleted on success. An error
                    // leaves the folder for the next pass.
                    err = StaticGlobals.DownloadTestProtocols(StaticGlobals.TestDir, report);
                    if (err != 0)
                        return err;
                    // Carica test protocols
                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_UPL_TEST_PROTOCOLS"));
                    err = StaticGlobals.PWGIII.Update_Test(0, StaticGlobals.TestDir);
                    if (err != 0)
                        return err;
                    // Cancella cartella Test
                    StaticGlobals.Common.DeleteDirectory(StaticGlobals.TestDir, true);
                }

                StaticGlobals.PWGService.SetPackageID(StaticGlobals.ProductName);
                err = StaticGlobals.MakeSignature(0, ref message);
                if (err != 0 && isConnected) {
                        StaticGlobals.LOC.ErrorMessage(message);
                    return err;
                }
                err = StaticGlobals.PWGService.GetGroups(StaticGlobals.masterDevice.Info.OwnerID, ref StaticGlobals.GroupList);
                if (err != 0 && isConnected)
                    return err;
                List<s_UPDFILEINFO> filesToDownload = new List<s_UPDFILEINFO>();
                string VerSW = "";
                filesToDownload.Clear();
                // Fills the list of offered files and VerSW, the latest software version as a hex
                // string. Nothing to download is accepted and may leave the list empty.
                err = StaticGlobals.PWGService.MakeDownloadList(ref filesToDownload, ref VerSW);
                if (err != 0 && err != ERR_NO_FILE_TO_DOWNLOAD && isConnected)
                    return err;

                StaticGlobals.PWGIII.WriteLogMessageUnencrypted(0, "Skip aggiornamenti? " + skipFWUpdate.ToString());

                foreach (s_UPDFILEINFO fileToDownload in filesToDownload) {
                    // Protocols for disabled vehicles and vehicle lists for other devices are
                    // never downloaded.
                    if (StaticGlobals.IsProtocolOfDisabledVehicle(fileToDownload.Name))
                        continue;

                    if (StaticGlobals.IsWrongVehicleList(fileToDownload.Name)) {
                        continue;
                    }

                    bool mustDownload = false, isInResourceFile = false, makeDecryptedCopy = false;
                    var completeFileName = Path.GetFileName(fileToDownload.Name);
                    // Vehicle lists and the two template language files are also kept as working
                    // copies under WorkingDir at their relative path.
                    makeDecryptedCopy = Path.GetExtension(completeFileName).Equals(StaticGlobals.VehicleList.DefaultListFileExt, StringComparison.OrdinalIgnoreCase) ||
                        Path.GetFileNameWithoutExtension(completeFileName).Equals(StaticGlobals.PWGTemplate.DefaultLanguageFileName, StringComparison.OrdinalIgnoreCase) ||
                        Path.GetFileNameWithoutExtension(completeFileName).Equals(StaticGlobals.PWGTemplate.DefaultDataloggingLanguage, StringComparison.OrdinalIgnoreCase);
                    // A working copy whose path would resolve outside WorkingDir, for example one
                    // containing "..", is skipped entirely.
                    if (makeDecryptedCopy && !IsInsideFolder(StaticGlobals.WorkingDir, StaticGlobals.WorkingDir + "\\" + fileToDownload.Name))
                        continue;
                    // Every file except vehicle lists stays in UpdateDir for the device upgrade;
                    // vehicle lists are removed from there after copying.
                    isInResourceFile = !Path.GetExtension(completeFileName).Equals(StaticGlobals.VehicleList.DefaultListFileExt, StringComparison.OrdinalIgnoreCase);
                    // VerSW is parsed as hex, so "12B" is 299, which is above a device version of
                    // 0x12A (298) and makes every file download. A VerSW that is not valid hex
                    // throws, and the catch returns -1.
                    if (Convert.ToUInt16(VerSW, 16) > StaticGlobals.masterDevice.Version.SW && !skipFWUpdate) {
                        mustDownload = true;
                    } else if (!completeFileName.Equals("manager.mng", StringComparison.OrdinalIgnoreCase)) {
                        if (isInResourceFile && !skipFWUpdate) {
                            // A resource file is fetched when the device report has no file of
                            // that name (case ignored) or when the report's CRC32 differs from the
                            // offered one.
                            var index = report.FindIndex(x => Path.GetFileName(x.FileName).Equals(completeFileName, StringComparison.OrdinalIgnoreCase));
                            if (index < 0) {
                                mustDownload = true;
                            } else
                                mustDownload = report[index].CRC32 != fileToDownload.CRC32;
                        }

                        // A working-copy file not already chosen is fetched when its local copy is
                        // missing. Otherwise the flag takes the result of MD5Comp.Compare on the
                        // local bytes and the offered MD5.
                        if (makeDecryptedCopy && !mustDownload) {
                            var workingCopy = StaticGlobals.WorkingDir + "\\" + fileToDownload.Name;
                            if (!File.Exists(workingCopy))
                                mustDownload = true;
                            else {
                                // MD5 differs?
                                var localBytes = File.ReadAllBytes(workingCopy);
                                mustDownload = new MD5Comp().Compare(localBytes, fileToDownload.MD5);
                            }
                        }
                    }

                    // Only the file name is kept, so files from different offered folders land
                    // flat in UpdateDir.
                    var fullPath = StaticGlobals.UpdateDir + "\\" + Path.GetFileName(fileToDownload.Name);

                    if (mustDownload) {
                        Byte[] file = null;
                        err = StaticGlobals.PWGService.DownloadFile(fileToDownload, ref file);
                        // Nothing to download is not an error; any other failure shows a message,
                        // with the contracts text in place of 160 under custom translation, and
                        // ends the pass.
                        if (err != 0 && err != ERR_NO_FILE_TO_DOWNLOAD) {
                            if (err == ERR_CUSTOM_SERV_NOT_ALLOWED && TheApp.UseCustomTranslation)
                                StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(ERR_CONTRACTS_NOT_ALLOWED));
                            else
                                StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(err));
                            return err;
                        }
                        File.WriteAllBytes(fullPath, file);
                        // The working copy keeps the relative path from the offered name, with
                        // missing folders created first; an existing copy is overwritten.
                        if (makeDecryptedCopy) {
                            var workingCopy = StaticGlobals.WorkingDir + "\\" + fileToDownload.Name;
                            var wDir = Path.GetDirectoryName(workingCopy);
                            if(!Directory.Exists(wDir))
                                Directory.CreateDirectory(wDir);
                            File.Copy(fullPath, workingCopy, true);
                        }
                        if (!isInResourceFile) {
                            File.Delete(fullPath);
                        }
                    }
                }
                return 0;
            } catch (Exception ex) {
                // Any exception is logged and becomes -1, which the completion handler maps to
                // error level 1.
                StaticGlobals.WriteSoftwareLog(ex);
                return -1;
            }
        }

        /// <summary>
        /// Verifica che il percorso indicato si trovi all'interno della cartella base
        /// </summary>
        /// <param name="baseDir"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsInsideFolder(string baseDir, string path) {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Procedura ascendente di scaricamento update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Runs on the UI thread after mySearchUpdates. err becomes 0 or 1 here and picks the
            // menu level at the end.
            int err = 0;
            Cursor.Current = Cursors.Default;
            if (!isConnected) {
                err = 1;
            } else {
                if (e.Cancelled) { // Il secondo plano è stato abortito con successo
                    StaticGlobals.LOC.ErrorMessage("IDS_UPGRADE_WRONG");
                    err = 1;
                } else {
                    // -7 maps to 0 but skips the upgrade, unlock and credit steps below; any other
                    // non-zero maps to 1; only 0 goes on.
                    err = (int)e.Result;
                    if (err != 0) {
                        if (err == ERR_NO_FILE_TO_DOWNLOAD) {
                            err = 0;
                        } else {
                            err = 1;
                        }
                    } else {
                        // Whatever mySearchUpdates left in UpdateDir is written to the device and
                        // the version re-read. A failed version read keeps err non-zero, so the
                        // steps below are skipped.
                        if (Directory.GetFiles(StaticGlobals.UpdateDir).Length > 0) {
                            StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_UPGRADE_PRESENT"));
                            StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_UPGRADING_DEVICE"));
                            err = StaticGlobals.PWGIII.UpgradeDevice(0, StaticGlobals.UpdateDir, false,
                                                                    StaticGlobals.masterDevice.Info.SN, false);
                            if (err != 0) {
                                StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                            } else {
                                err = StaticGlobals.PWGIII.Get_Device_Version(0, ref StaticGlobals.masterDevice.Version);
                                if (err == 0)
                                    StaticGlobals.DisplayDeviceInfo(StaticGlobals.PWGIII.DeviceInfo(StaticGlobals.masterDevice));
                            }
                        }
                        if (err == 0) {
                            // UpdateDir is cleared only after a successful upgrade or when it had
                            // no files.
                            StaticGlobals.Common.DeleteDirectory(StaticGlobals.UpdateDir, false);
                            string response = "";
                            // Licenza per download protocolli/fw
                            err = StaticGlobals.MakeSignature(0, ref response);
                            if (err != 0) {
                                if (err == ERR_CUSTOM_SERV_NOT_ALLOWED && TheApp.UseCustomTranslation)
                                    StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(ERR_CONTRACTS_NOT_ALLOWED));
                                else
                                    StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(err));
                            } else {
                                // Aggiorna versioni file/lib
                                string file = "N/D", nand = "N/D";
                                // Both version strings start as "N/D", so that text is uploaded
                                // when a read fails. The upload result is overwritten by
                                // UnlockDevice.
                                StaticGlobals.PWGIII.Get_FileSytem_Version(0, ref file);
                                StaticGlobals.PWGIII.Get_NAND_Version(0, ref nand);
                                err = StaticGlobals.PWGService.UploadFileSystemNandVersions(StaticGlobals.masterDevice.Info.SN,
                                                                                            file, nand);
                                // Sblocca kernel e protocolli con la licenza
                                err = StaticGlobals.UnlockDevice(0, ref response);
                                if (err != 0) {
                                    bool retryEnded = false;
                                    // Up to three retries, 2 s apart, while the result stays 230.
                                    // If the second retry returns 0 the loop breaks with err 0. If
                                    // all three return 230, or the first error is not 230, the
                                    // response text goes to the progress form.
                                    if (err == ERR_NO_PROTOCOL_FOR_THIS_UPDATED) {
                                        for (int i = 0; i < 3; i++) {
                                            Thread.Sleep(2000);
                                            err = StaticGlobals.UnlockDevice(0, ref response);
                                            if (err != ERR_NO_PROTOCOL_FOR_THIS_UPDATED) {
                                                retryEnded = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!retryEnded)
                                        StaticGlobals.progressForm.SetMessage(response);
                                }
                                if (err == 0) {
                                    // Builds the custom vehicle list that treeViewMenu_AfterSelect
                                    // prefers over the standard one.
                                    err = StaticGlobals.CreateCustomVehicleList();
                                    if (err != 0) {
                                        StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                                    } else {
                                        err = StaticGlobals.PWGService.GetCreditsPro(ref TotCredits);
                                        if (err != 0) {
                                            if (err == ERR_CUSTOM_SERV_NOT_ALLOWED && TheApp.UseCustomTranslation)
                                                StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(ERR_CONTRACTS_NOT_ALLOWED));
                                            else
                                                StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(err));
                                        } else if (TotCredits <= TheApp.MinimunCredits && TheApp.DisplayCreditReminder) {
                                            string creMsg = StaticGlobals.LOC.GetString("IDS_CREDITS_REMAINING", TotCredits);
                                            StaticGlobals.LOC.WarningMessage(creMsg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Levels go straight to treeMenu without EnableTreeMenu, so currentFlag is not
            // updated: 0x02 after any error, 0x01 after full success.
            if (!isConnected || !e.Cancelled) {
                if (err != 0)
                    treeMenu.EnableNodes(0x02);
                else
                    treeMenu.EnableNodes(0x01);
            }
            StaticGlobals.progressForm.Hide();
            // From now on each second checks whether the device has been unplugged.
            CheckDevicesConnection.Enabled = true;
        }

        /// <summary>
        /// Procedura di chiusura della finestra Main
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // CancelAsync only sets a request flag on the worker; closing goes on without waiting
            // for it.
            if (DownloadUpdates.IsBusy)
                DownloadUpdates.CancelAsync(); // Se il secondo plano è occupato, viene forzatamente abortito
        }

        /// <summary>
        /// Loop sorvegliato dell'eventuale attach del debugger. Se rilevato, viene segnalato al servizio
        /// e l'applicazione viene immediatamente chiusa.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckDbg_Tick(object sender, EventArgs e) {
            // Stays false if the Win32 call fails, so a failed check counts as no debugger.
            bool isDebuggerPresent = false;

            CheckRemoteDebuggerPresent(Process.GetCurrentProcess().Handle, ref isDebuggerPresent);
            if (isDebuggerPresent) {
                // The serial is read first when no detection has filled it yet, so the report
                // carries it.
                if (string.IsNullOrEmpty(StaticGlobals.masterDevice.Info.SN))
                    StaticGlobals.PWGIII.Get_Identification(0, ref StaticGlobals.masterDevice.Info);
                // The timer stops before the report so the exit path runs once.
                CheckDbg.Stop();
                StaticGlobals.PWGService.Sfbk(StaticGlobals.masterDevice.Info.SN, "ADB");
                Application.Exit();
            }
        }

        /// <summary>
        /// Attiva e disattiva il loop di ricerca sterminata per rilevare il device
        /// </summary>
        /// <param name="enabled"></param>
        public void EnableCheckDevicesConnection(bool enabled) {
            // Lets other windows pause or resume disconnect polling, for example around operations
            // that reconnect the device.
            CheckDevicesConnection.Enabled = enabled;
        }

        /// <summary>
        /// Loop di ricerca sterminata per rilevare il device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckDevicesConnection_Tick(object sender, EventArgs e) {
            // Connect returning 0 is treated as device lost, unlike timerDetectPro_Tick, where 1
            // means connected.
            if (StaticGlobals.PWGIII.Connect() == 0) {
                if (DownloadUpdates.IsBusy)
                    DownloadUpdates.CancelAsync();
                // Children are hidden rather than closed, so they stay MDI children and close on
                // the next menu selection.
                foreach (Form f in this.MdiChildren) {
                    if (f != null) 
                        f.Hide();
                }
                StaticGlobals.progressForm.Hide();
                StaticGlobals.DisableTreeMenu();
                // Sends the next detection down the reconnect path, which skips node creation and
                // updates.
                SkipUpdate = true;
                CheckDevicesConnection.Enabled = false;
                // Polling stops and detection restarts; detection turns polling back on once the
                // device is identified again.
                timerDetectPro.Enabled = true;
            }
        }
        #region autogenerate
        /// <summary>
        /// Liberare le risorse in uso.
        /// </summary>
        /// <param name="disposing">true se sono state appena utilizzate le risorse gestite; false in caso contrario.</param>
        protected override void Dispose(bool disposing) {
            // Standard designer cleanup: releases the timers registered in components, then the
            // form.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.timerDetectPro = new System.Windows.Forms.Timer(this.components);
            this.DownloadUpdates = new System.ComponentModel.BackgroundWorker();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.CheckDbg = new System.Windows.Forms.Timer(this.components);
            this.treeMenu = new CommonComponents.TreeMenu();
            this.textBoxDeviceInfo = new CommonComponents.TranspControl();
            this.CheckDevicesConnection = new System.Windows.Forms.Timer(this.components);
            this.panelTitle = new System.Windows.Forms.Panel();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerDetectPro
            // 
            this.timerDetectPro.Interval = 1000;
            this.timerDetectPro.Tick += new System.EventHandler(this.timerDetectPro_Tick);
            // 
            // DownloadUpdates
            // 
            this.DownloadUpdates.WorkerReportsProgress = true;
            this.DownloadUpdates.WorkerSupportsCancellation = true;
            this.DownloadUpdates.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DownloadUpdates_DoWork);
            this.DownloadUpdates.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.DownloadUpdates_RunWorkerCompleted);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // CheckDbg
            // 
            this.CheckDbg.Interval = 1000;
            this.CheckDbg.Tick += new System.EventHandler(this.CheckDbg_Tick);
            // 
            // treeMenu
            // 
            this.treeMenu.BackColor = System.Drawing.Color.Lavender;
            this.treeMenu.DisabledColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.treeMenu, "treeMenu");
            this.treeMenu.FullRowSelect = true;
            this.treeMenu.HideSelection = false;
            this.treeMenu.HotTracking = true;
            this.treeMenu.IdleBackColor = System.Drawing.Color.LightSkyBlue;
            this.treeMenu.IdleHighlight = true;
            this.treeMenu.Name = "treeMenu";
            this.treeMenu.RootVisible = false;
            this.treeMenu.ShowLines = false;
            this.treeMenu.ShowPlusMinus = false;
            this.treeMenu.ShowRootLines = false;
            this.treeMenu.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMenu_AfterSelect);
            this.treeMenu.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewMenu_BeforeSelect);
            // 
            // textBoxDeviceInfo
            // 
            resources.ApplyResources(this.textBoxDeviceInfo, "textBoxDeviceInfo");
            this.textBoxDeviceInfo.BackColor = System.Drawing.Color.Transparent;
            this.textBoxDeviceInfo.BackImage = null;
            this.textBoxDeviceInfo.FillColor = System.Drawing.Color.Transparent;
            this.textBoxDeviceInfo.GlassColor = System.Drawing.Color.Transparent;
            this.textBoxDeviceInfo.GlassMode = true;
            this.textBoxDeviceInfo.LineWidth = 0;
            this.textBoxDeviceInfo.Name = "textBoxDeviceInfo";
            this.textBoxDeviceInfo.Opacity = 0;
            this.textBoxDeviceInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.textBoxDeviceInfo.TextColor = System.Drawing.Color.Black;
            this.textBoxDeviceInfo.TranspKey = System.Drawing.Color.Transparent;
            // 
            // CheckDevicesConnection
            // 
            this.CheckDevicesConnection.Interval = 1000;
            this.CheckDevicesConnection.Tick += new System.EventHandler(this.CheckDevicesConnection_Tick);
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelTitle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.panelTitle, "panelTitle");
            this.panelTitle.Name = "panelTitle";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxDeviceInfo);
            this.Controls.Add(this.treeMenu);
            this.Controls.Add(this.panelTitle);
            this.Controls.Add(this.statusStrip);
            this.IsMdiContainer = true;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Container owning the three timers, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Detection timer, 1000 ms interval, started by MainForm_Shown and
        /// CheckDevicesConnection_Tick and stopped by itself at each tick.
        /// </summary>
        private System.Windows.Forms.Timer timerDetectPro;
        /// <summary>
        /// Update download worker; it supports cancellation and progress reports, and its handlers
        /// are set in InitializeComponent.
        /// </summary>
        private System.ComponentModel.BackgroundWorker DownloadUpdates;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private TranspControl textBoxDeviceInfo;
        /// <summary>
        /// Debugger check timer, 1000 ms interval, started in MainForm_Shown and stopped only when
        /// a debugger is found.
        /// </summary>
        private System.Windows.Forms.Timer CheckDbg;
        private TreeMenu treeMenu;
        /// <summary>
        /// Disconnect poll timer, 1000 ms interval, on only between a finished detection and the
        /// next disconnect.
        /// </summary>
        private System.Windows.Forms.Timer CheckDevicesConnection;
        private System.Windows.Forms.Panel panelTitle;
        #endregion
    }
}
