/*
 * Compares database packs (.pck zip archives) in a local folder with the .dev files a connected
 * device reports, and moves data between them. When the form is shown it prepares the buttons,
 * makes sure the device has a DATABASE folder, and lists the local packs with the vehicles each
 * one supports. It then builds the device grid by matching the CRC of each zip entry against the
 * CRC the device reports for that file. Add, Remove, Import and Sync each disable the buttons and
 * the tree menu, do their work, then refresh FilesOnDevices or PackOnDisk and the grid built from
 * it. Protocols for which PWGDBDiff.UseDBRegDLLForThisProtocol is true are batched into
 * UploadFileOnDevice, which copies them through a mass-storage drive; all other entries go one at
 * a time through Upload_Dir.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using CommonResources;
using PWGGlobals;
using PWGCOMMAND;
using PWGSERVICE;
using PWGDBDEFS;
using Ionic.Zip;


namespace RalriTec
{
    public partial class DBDiffSync : Form
    {
        /// <summary>
        /// Cell indexes into DataGridFiles rows. The order must match the Columns.AddRange order in
        /// InitializeComponent (FileName, FileSize, SupportedVehicles), because rows are read and
        /// written by these positions.
        /// </summary>
        enum DiskDataGridColumns { Name, Size, Vehicles }
        /// <summary>
        /// Cell indexes into DataGridDevice rows. GetFilesList fills index 1 with the localized
        /// sync text, not with a size; only Name is read back.
        /// </summary>
        enum DeviceDataGridColumns { Name, Size };

        /// <summary>
        /// Shared record for device .dev files (name with extension, byte length, CRC from the
        /// device report) and for local packs (name without extension, file length). ReadFileOnDisk
        /// never sets Crc32, so local entries keep 0.
        /// </summary>
        struct DeviceFiles
        {
            public string FileName;
            public int Size;
            public int Crc32;
        }
        
        public DBDiffSync()
        {
            // Grid rows are added only by position through Rows.Add, so columns must never be
            // generated from a data source; that would shift the column indexes.
            InitializeComponent();

            DataGridDevice.AutoGenerateColumns = false;
            DataGridFiles.AutoGenerateColumns = false;
        }

        /// <summary>
        /// Rebuilt from scratch by every GetFilesList call. Add, Remove and Sync read it to find
        /// existing names and device CRCs, so it must not be used before the first GetFilesList.
        /// </summary>
        List<DeviceFiles> FilesOnDevices;
        /// <summary>
        /// Rebuilt by ReadFileOnDisk. UpdateSelectedFilesMemory looks up sizes here by the name
        /// shown in the grid, so every DataGridFiles row needs a matching entry.
        /// </summary>
        List<DeviceFiles> PackOnDisk;
        
        private const string DataBaseDir="DATABASE";
        /// <summary>
        /// 256 * 1024 * 1024 = 268,435,456 bytes. Both memory bars use it as their Maximum, and
        /// UpdateDeviceMemory uses it as the base of its percentage.
        /// </summary>
        private const int MaxDeviceMemory=256*1024*1024;

        /// <summary>
        /// Set in DbDiffSync_Shown from the master device's contracts. ReadVehiclesFile uses it to
        /// pick the vehicles file, so it has to be set before ReadFileOnDisk runs.
        /// </summary>
        private string VehicleGroup;
        private PWGVEHICLELIST.s_VEHICLE_FILE VehicleFileList;

        /// <summary>
        /// Sum in bytes of the lengths of all .dev files on the device. Reset and recomputed in
        /// GetFilesList.
        /// </summary>
        private int DevicesFilesTotalSize;
        private int SelectedFilesTotalSize;

        /// <summary>
        /// Progress tick counter. ProgressTimer_Tick increments it, and so does the wait loop in
        /// UploadFileOnDevice. It is reset to 0 before each progress phase.
        /// </summary>
        int TIMER_bar=0;
        private void DbDiffSync_Shown(object sender, EventArgs e)
        {
            // Runs each time the form is first displayed. The order is fixed: VehicleGroup must be
            // set before VehicleFileList is built and before ReadFileOnDisk loads vehicles into
            // it.
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>(new StaticGlobals.s_PANEL[] { new StaticGlobals.s_PANEL(this, labelSync) }));
            Dock = DockStyle.Fill;
            StaticGlobals.DisableTreeMenu();

            // First throws InvalidOperationException when no VehicleInfo entry has a VehicleType
            // equal to the master device's contracts, and nothing here catches it.
            VEHICLE_TYPE vg =StaticGlobals.VehicleInfo.First(x => x.VehicleType == StaticGlobals.masterDevice.Info.Contracts).VehicleGroup;
            VehicleGroup = StaticGlobals.Common.GetEnumDefaultValue(vg);

            ButtonSync.Visible = true;

            DevicesMemory.Maximum = MaxDeviceMemory;
            SelectedFileMemory.Maximum = MaxDeviceMemory;

            DevicesMemory.Visible = false;
            SelectedFileMemory.Visible = false;

            VehicleFileList = new PWGVEHICLELIST.s_VEHICLE_FILE(VehicleGroup);


            // Everything starts disabled. At the end only Import and Sync are turned back on; Add
            // and Remove wait until the user clicks a row in one of the grids.
            ButtonAdd.Enabled = false;
            ButtonRemove.Enabled = false;
            ButtonImport.Enabled = false;
            ButtonSync.Enabled = false;


            // The device result code is not checked here, so the local and device listings run
            // even if the folder could not be created.
            CheckExistingDatabaseFolder();
            ReadFileOnDisk();

            SelectedFileMemory.Visible = true;
            StaticGlobals.progressForm.ClearMessage();
            StaticGlobals.progressForm.Show();
            StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_READING_FILES"));
            StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_READING_FILES"));

            // Fills the device grid and the device memory bar. A nonzero return is ignored, and
            // the progress form is hidden either way.
            GetFilesList();


            DevicesMemory.Visible = true;
            ButtonImport.Enabled = true;
            ButtonSync.Enabled = true;
            StaticGlobals.progressForm.Hide();
            StaticGlobals.ResetTreeMenu();
        }
        private int GetFilesList()
        {
            // Returns 0 on success, the Download_Report code if the report fails, or the negative
            // value from ExtractZipEntry if a pack entry cannot be extracted. FilesOnDevices is
            // already cleared before any of these returns.
            int ret = 0;
            int zipEntries=0;
            int fileInPck = 0;
            string sync = ""; 

            FilesOnDevices = new List<DeviceFiles>();
            DevicesFilesTotalSize = 0;           

            List<s_REPORT> reportList = new List<s_REPORT>();            
            ret = StaticGlobals.PWGIII.Download_Report(0, ref reportList);

            if (ret != 0)
            {
                return ret;
            }

            // Keeps only report entries whose names end in ".dev", ignoring case. Every other file
            // on the device is left out of all later comparisons.
            reportList = reportList.Where(x => x.FileName.EndsWith(".dev", StringComparison.OrdinalIgnoreCase)).ToList();

            foreach (var x in reportList)
            {
                DeviceFiles data = new DeviceFiles();
                data.FileName = Path.GetFileName(x.FileName);
                data.Crc32 = (int)x.CRC32;
                data.Size = x.Length;
                FilesOnDevices.Add(data);
            }

            // Total device usage for UpdateDeviceMemory. Only the filtered .dev files count.
            FilesOnDevices.ForEach(x => DevicesFilesTotalSize += x.Size);

            // The first six characters of a device file name identify its pack. For example,
            // "ABCDEF00.DEV" and "ABCDEF01.DEV" both give "ABCDEF", which becomes one row. A name
            // shorter than six characters makes Substring throw.
            List<string> devicePackList = FilesOnDevices.Select(x => x.FileName.Substring(0, 6)).Distinct().ToList();
            DataGridDevice.Rows.Clear();

            DirectoryInfo di = new DirectoryInfo(StaticGlobals.DBDiffDir);
            foreach (string pckName in devicePackList)
            {
                // Looks for the first local .pck whose name starts with the same six characters.
                // The break after the entry check stops at that first match.
                foreach (var pckFile in di.GetFiles("*.pck"))
                {                    
                    // Reset to NO for each local pack examined. A pack with no local match
                    // therefore ends as NO, and it stays empty if the folder holds no .pck at all.
                    sync = StaticGlobals.LOC.GetString("IDS_SYNC_NO");
                    if (Path.GetFileNameWithoutExtension(pckFile.Name).Substring(0,6) == pckName)
                    {
                        fileInPck = 0;
                        
                        ZipFile pck = new ZipFile(Path.Combine(StaticGlobals.DBDiffDir, pckFile.Name));

                        zipEntries = pck.Count();
                        int entryIndex = 0;     
                        int zipcounter = 0; 
                        // Walks the entries by expected name rather than by archive order. With
                        // three entries it checks pckName+"00.DEV", "01.DEV" and "02.DEV",
                        // whatever the entries are actually called.
                        while (zipcounter++ < zipEntries)
                        {
                            MemoryStream mem = new MemoryStream();

                            string fileName=pckName + fileInPck.ToString("00")+".DEV";

                            // A negative index means the expected entry could not be extracted.
                            // The method then returns at once, which leaves the device grid partly
                            // filled and the memory bar not updated.
                            entryIndex = StaticGlobals.Common.ExtractZipEntry(pck, fileName, mem);
                            if (entryIndex < 0)
                            {
                                pck.Dispose();
                                return entryIndex;
                            }

                            // Stays 0 when the device has no file with this exact name. A missing
                            // file therefore counts as a mismatch unless the entry's own CRC is 0.
                            int devCrc = 0;
                            foreach (var x in FilesOnDevices)
                            {
                                if (x.FileName == fileName)
                                {
                                    devCrc = x.Crc32;
                                    break;
                                }
                            }

                            // The first mismatch ends the check, so a pack is YES only if every
                            // entry matches the device.
                            if (pck[entryIndex].Crc == devCrc)
                            {
                                sync = StaticGlobals.LOC.GetString("IDS_SYNC_YES");
                            }
                            else
                            {
                                sync = StaticGlobals.LOC.GetString("IDS_SYNC_NO");
                                break;
                            }

                            fileInPck++;
                        }
                        pck.Dispose();

                        break;
                    }
                }

                // One row per pack prefix, not one row per .dev file. The status text goes in the
                // second column.
                DataGridDevice.Rows.Add(new object[] { pckName, sync });

                // Colors every cell of the new row. The comparison is against the localized YES
                // string, so the color follows whatever text the sync variable ended up holding.
                foreach (DataGridViewCell cell in DataGridDevice.Rows[DataGridDevice.Rows.Count - 1].Cells)
                {
                    if (string.Compare(sync, StaticGlobals.LOC.GetString("IDS_SYNC_YES"), false) == 0)
                    {
                        cell.Style.BackColor = Color.LightGreen;
                    }
                    else
                    {
                        cell.Style.BackColor = Color.Red;
                    }
                }

            }



            UpdateDeviceMemory();

            DataGridDevice.ClearSelection();

            return ret;
        }
        /// <summary>
        /// Returns the File_Exist result when the folder is found, otherwise the New_Dir result.
        /// Any nonzero File_Exist result is treated as "not found".
        /// </summary>
        private int CheckExistingDatabaseFolder()
        {
            int ret = 0;
           
            ret = StaticGlobals.PWGIII.File_Exist(0, "<root>", DataBaseDir);
            if (ret != 0) 
            {//cartella non trovata
                ret = StaticGlobals.PWGIII.New_Dir(0, DataBaseDir);
            }

            return ret;
        }
        private void UpdateDeviceMemory()
        {
            // For example, 134,217,728 bytes gives 134,217,728 / 268,435,456 * 100 = 50, so the
            // caption reads "50% [128Mb]".
            DevicesMemory.Value = DevicesFilesTotalSize;

            float perc = (float)DevicesMemory.Value / (float)DevicesMemory.Maximum * 100.0f;
            DevicesMemory.Caption = string.Format("{0}% [{1}Mb]", Math.Round(perc), Math.Round(DevicesFilesTotalSize / 1048576.0f, 2));
        }
        private void UpdateSelectedFilesMemory()
        {
            // Adds up the pack sizes of the selected DataGridFiles rows. MultiSelect is false, so
            // that is zero or one row. First throws if a grid name has no PackOnDisk entry.
            SelectedFilesTotalSize=0;

            foreach (DataGridViewRow row in DataGridFiles.SelectedRows)
            {
                string FileName = row.Cells[(int)DiskDataGridColumns.Name].Value.ToString();
                SelectedFilesTotalSize += PackOnDisk.First(x => x.FileName.Equals(FileName, StringComparison.OrdinalIgnoreCase)).Size;
            }

            
            SelectedFileMemory.Value = SelectedFilesTotalSize;

            float perc = (float)SelectedFileMemory.Value / (float)SelectedFileMemory.Maximum * 100.0f;
            // The caption shows only the megabytes, rounded to two decimals, for example 1,572,864
            // bytes gives "[1.5Mb]".
            SelectedFileMemory.Caption = string.Format("[{0}Mb]", Math.Round(SelectedFilesTotalSize / 1048576.0f, 2));
        }
        private void DataGridFiles_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click in the local grid clears the device selection, so only Add applies. Remove
            // is disabled because Remove reads DataGridDevice.SelectedRows.
            DataGridDevice.ClearSelection();
            UpdateSelectedFilesMemory();

            ButtonRemove.Enabled = false;
            ButtonAdd.Enabled = true;
            ButtonSync.Enabled = true;
            
        }
        private void DataGridDevice_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clears the local selection, so UpdateSelectedFilesMemory then finds no selected rows
            // and sets the selected-file bar to 0.
            DataGridFiles.ClearSelection();
            UpdateSelectedFilesMemory();

            ButtonRemove.Enabled = true;
            ButtonAdd.Enabled = false;
            ButtonSync.Enabled = true;
        }
        private void ReadFileOnDisk()
        {
            // If loose .dev files are present in the local folder, ForceDatabaseConversion runs
            // before the listing. The listing below reads only *.pck files.
            if (Directory.GetFiles(StaticGlobals.DBDiffDir, "*.dev").Length > 0)
            {
                StaticGlobals.ForceDatabaseConversion();
            }

            DataGridFiles.Rows.Clear();


            // Vehicles are reloaded first, because SupportedVehicleFromFile reads VehicleFileList
            // for every row.
            ReadVehiclesFile();

            PackOnDisk = new List<DeviceFiles>();
            DirectoryInfo di = new DirectoryInfo(StaticGlobals.DBDiffDir);
            foreach (var p in di.GetFiles("*.pck"))
            {
                DeviceFiles data = new DeviceFiles();
                // Stored without the extension. ButtonAdd_Click appends ".pck" back onto this grid
                // value, and UpdateSelectedFilesMemory compares against it.
                data.FileName = Path.GetFileNameWithoutExtension(p.Name);                   
                data.Size = (int)p.Length;
                // The row cells follow DiskDataGridColumns order: name, size in bytes, and the
                // vehicle text.
                DataGridFiles.Rows.Add(new object[] { data.FileName, data.Size, SupportedVehicleFromFile(data.FileName) });
                PackOnDisk.Add(data);
           }


            // Leaves the grid with no selection so the selected-file bar starts at 0 and Add stays
            // disabled until the user clicks a row.
            DataGridFiles.ClearSelection();
            UpdateSelectedFilesMemory();
        }
        private void ReadVehiclesFile()
        {
            // Loads into VehicleFileList by ref. The path is ProtocolsDir plus the default file
            // name for VehicleGroup plus the list extension.
            StaticGlobals.VehicleList.LoadFromFile(Path.Combine(StaticGlobals.ProtocolsDir, StaticGlobals.DefaultVehiclesFileName(VehicleGroup) + StaticGlobals.VehicleList.DefaultListFileExt), ref VehicleFileList);
        }
        private string SupportedVehicleFromFile(string FileName)
        {
            int counter=0;                        
            // FileName is a pack name without extension. Vehicles are first filtered by its
            // six-character prefix, so a name shorter than six characters makes Substring throw.
            string DbDiff = Path.GetFileNameWithoutExtension(FileName).Substring(0, 6);

            List<PWGVEHICLELIST.s_VEHICLE> vehicleList = new List<PWGVEHICLELIST.s_VEHICLE>(VehicleFileList.Vehicles.Where(x => x.DBDiff.Equals(DbDiff) || x.CambioDBDiff.Equals(DbDiff)));

            // Sized to the filter count. A vehicle that passes the prefix filter but matches
            // neither full-name test leaves a null slot, and string.Concat treats that slot as
            // empty.
            string[] lines = new string[vehicleList.Count];

            foreach (var x in vehicleList)
            {
                // A DBDiff match lists ECU model and version; a CambioDBDiff match lists gearbox
                // type and model instead. For example, pack "ABCDEF" matches a vehicle with DBDiff
                // "ABCDEF", but a pack named "ABCDEF_x" passes the filter without matching either
                // test.
                if (x.DBDiff == FileName)
                {
                    lines[counter++] = string.Format("{0} {1} {2} {3} {4} {5} {6} \n", x.Brand, x.Model, x.ModelDesc, x.Engine, x.HP, x.ECUModel, x.ECUVersion);
                }
                else if (x.CambioDBDiff == FileName)
                {
                    lines[counter++] = string.Format("{0} {1} {2} {3} {4} {5} {6} \n", x.Brand, x.Model, x.ModelDesc, x.Engine, x.HP, x.CambioType, x.CambioModel);
                }
            }


            return (string.Concat(lines));
        }
        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // Disables the tree menu and buttons for the whole upload. Every exit goes through
            // END, which restores them.
            StaticGlobals.DisableTreeMenu();
            ButtonImport.Enabled = false;
            ButtonSync.Enabled = false;
            ButtonAdd.Enabled = false;


            MemoryStream mem;
            ZipFile Pck;

            Dictionary<string, byte[]> dbs = new Dictionary<string, byte[]>();
            int dbsSize = 0;  
            
            foreach (DataGridViewRow row in DataGridFiles.SelectedRows)
            {
                string DatabaseName = row.Cells[(int)DiskDataGridColumns.Name].Value.ToString();
                // Characters 3 to 5 of the pack name select the protocol, for example "ABCDEF"
                // gives "DEF". This decides between batching the entry and uploading it directly.
                string protocol = DatabaseName.Substring(3, 3);

                // Overwrite file??
                if (FilesOnDevices.Any(x => x.FileName.StartsWith(DatabaseName, StringComparison.OrdinalIgnoreCase)) == false || StaticGlobals.LOC.QuestionMessage("IDS_OVERWRITE_FILE", DatabaseName) == DialogResult.Yes)
                {

                    // Reached only if no device file starts with this pack name, or if the user
                    // agrees to overwrite. A declined pack is skipped without uploading anything.
                    StaticGlobals.progressForm.Show();
                    StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_LOADING"));
                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_LOADING", DatabaseName));


                    Pck = new ZipFile(Path.Combine(StaticGlobals.DBDiffDir,DatabaseName+".pck"));
                    // Uses the archive's real entry names, unlike Sync and GetFilesList, which
                    // build names from a counter.
                    foreach (var x in Pck.Entries)
                    {
                        mem = new MemoryStream();

                        if (StaticGlobals.Common.ExtractZipEntry(Pck, x.FileName, mem) < 0)
                        {
                            Pck.Dispose();
                            // Jumps past the batch upload and the device refresh, so the device
                            // grid still shows the state from before Add.
                            goto END;
                        }

                        if (PWGDBDiff.UseDBRegDLLForThisProtocol(protocol)==true)
                        {
                            // The keys are entry names, so the same entry name appearing in two
                            // selected packs would make Dictionary.Add throw ArgumentException.
                            dbs.Add(x.FileName, mem.ToArray());
                            dbsSize += mem.ToArray().Length;
                        }
                        else
                        {
                            int ret = StaticGlobals.PWGIII.Upload_Dir(0, DataBaseDir, x.FileName, mem.ToArray(), null);
                            if (ret != 0)
                            {
                                Pck.Dispose();
                                goto END;
                            }
                        }
                    }
                    Pck.Dispose();
                }
            }


            // Entries on batch protocols are all sent together in one mass-storage session after
            // every selected pack has been read.
            if (dbs.Count > 0)
            {
                UploadFileOnDevice(dbsSize, dbs);
            }

            StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_READING_FILES"));
            // Rebuilds FilesOnDevices and the device grid so they show what was uploaded.
            GetFilesList();          

        // Reached after both success and failure. ButtonRemove is not touched here, so it keeps
        // whatever state it had.
        END:
            StaticGlobals.progressForm.Hide();
            ButtonSync.Enabled = true;
            ButtonImport.Enabled = true;
            ButtonAdd.Enabled = true;

            StaticGlobals.ResetTreeMenu();

        }
        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            // Does nothing when the device grid is empty.
            if (DataGridDevice.RowCount < 1) { return; }

            StaticGlobals.DisableTreeMenu();
            ButtonSync.Enabled = false;
            ButtonImport.Enabled = false;
            ButtonRemove.Enabled = false;


            foreach (DataGridViewRow row in DataGridDevice.SelectedRows)
            {
                string DatabaseName = row.Cells[(int)DeviceDataGridColumns.Name].Value.ToString();

                // Asks once per selected row. Answering No restores the buttons and returns
                // without refreshing, even if earlier rows were already deleted.
                if (StaticGlobals.LOC.QuestionMessage(StaticGlobals.LOC.GetString("IDS_CONFIRM_DELETE_FILE", DatabaseName)) == DialogResult.Yes)
                {
                    // Deletes every device .dev file whose name starts with the pack prefix, for
                    // example all of "ABCDEF00.DEV" to "ABCDEF05.DEV". ToList takes a snapshot
                    // before the delete calls run.
                    foreach (var x in FilesOnDevices.Where(x => x.FileName.StartsWith(DatabaseName, StringComparison.OrdinalIgnoreCase)).ToList())
                    {
                        int ret = StaticGlobals.PWGIII.Delete_File(0, Path.Combine(DataBaseDir, x.FileName));
                        if (ret != 0)
                        {
                            StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(ret));
                            // On the first failed delete the error is shown and the refresh is
                            // skipped, so the grid may still list files that are already gone.
                            goto END;
                        }                        
                    }
                }
                else
                {
                    StaticGlobals.ResetTreeMenu();
                    ButtonImport.Enabled = true;
                    ButtonSync.Enabled = true;
                    ButtonRemove.Enabled = true;
                    return;
                }
            }



            StaticGlobals.progressForm.ClearMessage();
            StaticGlobals.progressForm.Show();
            StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_READING_FILES"));
            StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_READING_FILES"));

            GetFilesList();

            
        END:
            StaticGlobals.progressForm.Hide();
            ButtonSync.Enabled = true;
            ButtonImport.Enabled = true;
            ButtonRemove.Enabled = true;

            StaticGlobals.ResetTreeMenu();

            return;
        }
        private void buttonImport_Click(object sender, EventArgs e)
        {
            string Crc = string.Empty;
            // Only the file dialog and the overwrite question are interactive; the copy itself is
            // a plain local file copy.
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "Database pack (*.pck)|*.pck";
            if (!ofd.ShowDialog().Equals(DialogResult.OK))
            {
                return;
            }

            StaticGlobals.DisableTreeMenu();
            ButtonSync.Enabled = false;
            ButtonAdd.Enabled = false;
            ButtonRemove.Enabled = false;
            ButtonImport.Enabled = false;

            StaticGlobals.progressForm.ClearMessage();          
            StaticGlobals.progressForm.Show();            
            StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_LOADING"));            
            
            string PackFileName = ofd.FileName;
            string DestFileName = Path.Combine(StaticGlobals.DBDiffDir, Path.GetFileName(PackFileName));

            ZipFile SrcZip = new ZipFile(ofd.FileName);
            // The destination name comes from the first six characters of the first entry's name.
            // ElementAt(0) throws if the archive is empty.
            string proto = SrcZip.Entries.ElementAt(0).FileName.Substring(0, 6);
            SrcZip.Dispose();
            // For example, "mypack.pck" whose first entry is "ABCDEF00.DEV" is saved as
            // "ABCDEF.pck". The comparison is case-sensitive, so "abcdef.pck" would also be
            // renamed.
            if (!Path.GetFileNameWithoutExtension(DestFileName).Equals(proto))
            {
                DestFileName = Path.Combine(StaticGlobals.DBDiffDir, proto+".pck");
            }


            // The overwrite question names the chosen file, while the existence check is made on
            // the possibly renamed destination.
            if (File.Exists(DestFileName) == false || StaticGlobals.LOC.QuestionMessage("IDS_OVERWRITE_FILE", Path.GetFileName(PackFileName)).Equals(DialogResult.Yes))
            {
                // The signature and the statistics upload run before the file is copied.
                StaticGlobals.MakeSignature(0, ref Crc);
                StaticGlobals.PWGService.UploadDbDiffStatistics(StaticGlobals.masterDevice.Info.OwnerID, proto);

                File.Copy(PackFileName, DestFileName, true);

                // Reloads the local grid and PackOnDisk so the new pack can be selected.
                ReadFileOnDisk();                
            }


            // Add and Remove stay disabled; the local grid has just lost its selection, so the
            // user has to click a row again.
            ButtonImport.Focus();
            ButtonSync.Enabled = true;
            ButtonImport.Enabled = true;
            StaticGlobals.progressForm.Hide();
            StaticGlobals.ResetTreeMenu();
        }
        private void ButtonSync_Click(object sender, EventArgs e)
        {
            MemoryStream mem;
            int zipEntries = 0;
            int fileInPack= 0;
            ZipFile pck;
            // Set when at least one entry is sent. Only then is the device listing refreshed at
            // the end.
            bool BaseFileHasBeenSent = false;

            Dictionary<string, byte[]> dbs = new Dictionary<string, byte[]>();
            int dbsSize = 0;            


            if (StaticGlobals.LOC.QuestionMessage("IDS_SYNC") != DialogResult.Yes)
            {
                return;
            }


            StaticGlobals.DisableTreeMenu();

            ButtonSync.Enabled = false;
            ButtonImport.Enabled = false;

            StaticGlobals.progressForm.ClearMessage();
            StaticGlobals.progressForm.Show();
            StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_LOADING"));
            
            try
            {

                // Walks every device-grid row, not just the selected ones. A pack that exists only
                // on disk is never synced here.
                foreach (DataGridViewRow row in DataGridDevice.Rows)
                {
                    string pckToSend = row.Cells[(int)DeviceDataGridColumns.Name].Value.ToString();

                    string protocol = pckToSend.Substring(3, 3);

                    DirectoryInfo di = new DirectoryInfo(StaticGlobals.DBDiffDir);
                    foreach (var pckFile in di.GetFiles("*.pck"))
                    {
                        if (Path.GetFileNameWithoutExtension(pckFile.Name).Substring(0, 6) == pckToSend)
                        {
                            fileInPack = 0;

                            pck = new ZipFile(Path.Combine(StaticGlobals.DBDiffDir,pckFile.Name));
                            
                            zipEntries = pck.Count();
                            int entryIndex = 0;
                            int zipcounter = 0;
                            // Entries are named by counter as in GetFilesList, but here a mismatch
                            // does not stop the loop: every differing entry of the pack is sent.
                            while (zipcounter++ < zipEntries)
                            {
                                mem = new MemoryStream();

                                string fileName=pckToSend + fileInPack.ToString("00")+".DEV";

                                entryIndex = StaticGlobals.Common.ExtractZipEntry(pck, fileName, mem);
                                // Returns at once. Entries already collected in dbs are dropped
                                // without upload, and the tree menu is restored through
                                // EnableTreeMenu rather than ResetTreeMenu.
                                if (entryIndex < 0)
                                {
                                    pck.Dispose();
                                    StaticGlobals.progressForm.Hide();
                                    StaticGlobals.EnableTreeMenu(0x01);
                                    ButtonSync.Enabled = true;
                                    ButtonImport.Enabled = true;
                                    return;
                                }

                                // mismatch CRC or not exists
                                int devCrc=0;
                                foreach (var x in FilesOnDevices)
                                {
                                    if (x.FileName == fileName)
                                    {
                                        devCrc = x.Crc32;
                                        break;
                                    }
                                }

                                // A device file that is missing counts as CRC 0, so it is sent
                                // unless the entry's CRC is also 0.
                                if (pck[entryIndex].Crc != devCrc)
                                {                                    
                                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_LOADING") + pckToSend);

                                    if (StaticGlobals.Common.ExtractZipEntry(pck, fileName, mem) < 0)
                                    {
                                        pck.Dispose();
                                        goto END;
                                    }


                                    // Same split as in Add: batch protocols are collected by entry
                                    // name, all others are uploaded at once through Upload_Dir.
                                    if (PWGDBDiff.UseDBRegDLLForThisProtocol(protocol) == true)
                                    {
                                        dbs.Add(fileName, mem.ToArray());
                                        dbsSize += mem.ToArray().Length;
                                    }
                                    else
                                    {
                                        int ret = StaticGlobals.PWGIII.Upload_Dir(0, DataBaseDir, fileName, mem.ToArray(), null);
                                        if (ret != 0)
                                        {
                                            pck.Dispose();
                                            goto END;
                                        }
                                    }

                                    BaseFileHasBeenSent = true;
                                }



                                mem.Flush();
                                fileInPack++;
                            }
                            pck.Dispose();

                            break;
                        }
                    }
                }



                if (dbs.Count > 0)
                {
                    // The collected batch is sent in one mass-storage session, after all packs
                    // have been walked.
                    UploadFileOnDevice(dbsSize, dbs);
                }


                StaticGlobals.progressForm.Hide();
                if (BaseFileHasBeenSent == true)
                {
                    StaticGlobals.progressForm.ClearMessage();
                    StaticGlobals.progressForm.Show();
                    StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_READING_FILES"));
                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_READING_FILES"));

                    // Refreshes the device grid only when something was sent, so the YES/NO status
                    // reflects the upload.
                    GetFilesList();                    
                }




            // Both the goto and normal completion arrive here inside the try, so cleanup happens
            // before any later exception handling.
            END:
                Cursor.Current = Cursors.Default;
                StaticGlobals.progressForm.Hide();
                ButtonSync.Enabled = true;
                ButtonImport.Enabled = true;
                StaticGlobals.EnableTreeMenu(0x01);
            }
            catch (Exception ex)
            {
                // Any exception inside the sync is logged and reported, and the buttons and menu
                // are restored the same way END restores them.
                StaticGlobals.WriteSoftwareLog(ex);
                StaticGlobals.LOC.ErrorMessage("IDS_SYNC_ERROR");
                Cursor.Current = Cursors.Default;
                StaticGlobals.progressForm.Hide();
                ButtonSync.Enabled = true;
                ButtonImport.Enabled = true;
                StaticGlobals.EnableTreeMenu(0x01);
            }
        }
        private void ButtonImport_EnabledChanged(object sender, EventArgs e)
        {
            // Fires on every change of Enabled. Because UseVisualStyleBackColor is false, the
            // button shows these colors: gray when disabled, blue when enabled.
            if (ButtonImport.Enabled == false)
            {
                ButtonImport.BackColor = Color.Gainsboro;
                ButtonImport.ForeColor = Color.Silver;
            }
            else
            {
                ButtonImport.BackColor = Color.LightSkyBlue;
                ButtonImport.ForeColor = Color.Black;
            }
        }
        private void ButtonAdd_EnabledChanged(object sender, EventArgs e)
        {
            // Same gray/blue scheme as the Import button, applied to Add.
            if (ButtonAdd.Enabled == false)
            {
                ButtonAdd.BackColor = Color.Gainsboro;
                ButtonAdd.ForeColor = Color.Silver;
            }
            else
            {
                ButtonAdd.BackColor = Color.LightSkyBlue;
                ButtonAdd.ForeColor = Color.Black;
            }
        }
        private void ButtonRemove_EnabledChanged(object sender, EventArgs e)
        {
            // Same gray/blue scheme, applied to Remove.
            if (ButtonRemove.Enabled == false)
            {
                ButtonRemove.BackColor = Color.Gainsboro;
                ButtonRemove.ForeColor = Color.Silver;
            }
            else
            {
                ButtonRemove.BackColor = Color.LightSkyBlue;
                ButtonRemove.ForeColor = Color.Black;
            }
        }
        private void ButtonSync_EnabledChanged(object sender, EventArgs e)
        {
            // Same gray/blue scheme, applied to Sync.
            if (ButtonSync.Enabled == false)
            {
                ButtonSync.BackColor = Color.Gainsboro;
                ButtonSync.ForeColor = Color.Silver;
            }
            else
            {
                ButtonSync.BackColor = Color.LightSkyBlue;
                ButtonSync.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Copies files to the device through its mass-storage drive, all in one session. Returns 0
        /// on success, the device error code on the FAILED path and 1 on a timeout or an
        /// exception. It blocks the UI thread with Thread.Sleep throughout.
        /// </summary>
        int UploadFileOnDevice(int size, Dictionary<string, byte[]> files)
        {
            int ret = 0;
            int MainDevId = 0;
            int AppCounter = 0;
            int ForceReconnectionUSB=0;

            string Serial = "";
            string path = "";

            // The form must be hosted in a MainForm. Its device-connection check is turned off for
            // the whole session and turned back on in finally, even after an exception.
            MainForm m = (MainForm)this.ParentForm;

            try
            {
                m.EnableCheckDevicesConnection(false);


                StaticGlobals.PWGIII.Get_Serial_Number(MainDevId, ref Serial);
                ret = StaticGlobals.PWGIII.Install_Protocol(MainDevId, System.Text.Encoding.UTF8.GetBytes("197"));//DBDIFFPROTOCOL_ID
                // A failed install is logged with the serial number and jumps to FAILED, which
                // shows the device's error text and returns that code.
                if (ret != 0)
                {
                    StaticGlobals.PWGService.SendLOG(Serial, "DBDiff", "Errore: install prt197  "  + Serial);
                    goto FAILED;
                }


                // Counts the USB devices before the switch to mass storage. A later count above
                // this value is how a new drive is noticed.
                AppCounter = PWGCOMMAND.USBDeviceInfo.GetUSBDevices().Count();


                //START
                ret = StaticGlobals.PWGIII.Start_Mass_Storage(MainDevId);
                if (ret != 0)
                {
                    StaticGlobals.PWGService.SendLOG(Serial,"DBDiff","Errore: start Mass storage " + Serial);
                    goto FAILED;
                }
                Thread.Sleep(3000);

                ForceReconnectionUSB = 1;
                // Polls every 500 ms until USB_CONNECT writes 0 into the flag. There is no upper
                // bound on this wait.
                while (ForceReconnectionUSB != 0)
                {
                    StaticGlobals.PWGIII.USB_CONNECT(ref ForceReconnectionUSB);
                    
                    Thread.Sleep(500);
                }


                StaticGlobals.PWGService.SendLOG(Serial, "DBDiff", "Modalità MassStorage " + Serial);
                Thread.Sleep(1000);
                string driveName="";

                int trycount;
                // Up to 20 polls, 3 s apart. The first device whose PnP ID holds both expected
                // substrings supplies the drive name, and control jumps straight to CONTINUE.
                for (trycount = 0; trycount < 20; trycount++)
                {
                    List<USBDeviceInfo> UsbApps = USBDeviceInfo.GetUSBDevices();
                    if (UsbApps.Count() > AppCounter)
                    {
                        foreach (var u in UsbApps)
                        {
                            if (u.pnpDeviceID.Contains("VEN_ALIEN") && u.pnpDeviceID.Contains("PROD_MSC_DEVICE&REV_1.0"))
                            {
                                driveName = u.nome;
                                path = u.nome + @"\";
                                goto CONTINUE;
                            }
                        }
                    }
                    Thread.Sleep(3000);
                }


                if (trycount >= 5)
                {
                    // Reached only when the polls found no matching drive: the failure is logged,
                    // an error is shown, and the method returns 1.
                    StaticGlobals.PWGService.SendLOG(Serial,"DBDiff","Errore: tout o mass storage not found " + Serial);
                    StaticGlobals.LOC.ErrorMessage(StaticGlobals.LOC.GetString("IDS_RESTART_HID_KO_RESTART_APP"));
                    ret = 1;
                    goto END;
                }


            CONTINUE:
                StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_CREATING_DATABASE"));
                string databaseFolder = @"\Database";
                if (!Directory.Exists(path + databaseFolder))
                {
                    Directory.CreateDirectory(path + databaseFolder);
                }

                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_CREATING_DATABASE"));
                byte[] buf = null;

                // Files are sent one at a time: write the file, write end.txt from CreateEndFile,
                // wait, then wait until end.txt is gone before deleting the copied file and moving
                // on.
                foreach (var x in files)
                {
                    StaticGlobals.progressForm.SetMessage(x.Key);
                    string destName = path + databaseFolder + @"\" + Path.GetFileName(x.Key);
                    File.WriteAllBytes(destName, x.Value);
                    buf = StaticGlobals.PWGIII.CreateEndFile("Ho finito", 'f', databaseFolder, Path.GetFileName(x.Key));
                    File.WriteAllBytes(path + @"end.txt", buf);
                    StaticGlobals.PWGService.SendLOG(Serial, "DBDiff", "Start Copy " + Serial);
                    Thread.Sleep(1000);  

                    SendProgressMessage(PROGRESS_MESSAGE.INIT, 50);

                    TIMER_bar = 0;                 
                    ProgressTimer.Enabled = true;

                    // Thirty one-second waits. The UI thread is held the whole time, so
                    // ProgressTimer cannot tick and each message carries TIMER_bar at its reset
                    // value.
                    for (int endcheck = 0; endcheck < 30; endcheck++)
                    {
                        SendProgressMessage(PROGRESS_MESSAGE.INCREMENT, TIMER_bar);
                        
                        Thread.Sleep(1000);
                    }

                    StaticGlobals.PWGIII.LaunchChkDsk(driveName);					
                    // Runs LaunchChkDsk every 2 s for as long as end.txt is still on the drive.
                    // There is no timeout on this wait.
                    while (File.Exists(path + @"\end.txt"))
                    {
                        Thread.Sleep(2000);
                        StaticGlobals.PWGIII.LaunchChkDsk(driveName);
                    }

                    File.Delete(destName);
                    SendProgressMessage(PROGRESS_MESSAGE.COMPLETED, 0);                    
                }

                // After the last file, a session-end marker is written and the code waits for
                // USB_CONNECT to report a nonzero flag, the opposite of the earlier wait.
                buf = StaticGlobals.PWGIII.CreateEndFile("Fine sessione");
                File.WriteAllBytes(path + @"end.txt", buf);

                ProgressTimer.Enabled = false;
                TIMER_bar = 0;                
                ProgressTimer.Enabled = true;

                int timeout = 0;
                while (ForceReconnectionUSB == 0)
                {
                    StaticGlobals.PWGIII.USB_CONNECT(ref ForceReconnectionUSB);

                    // Timeout works in 90-tick steps: each time TIMER_bar reaches 90 it is added
                    // to timeout and reset, so the second step brings timeout to 180 and aborts.
                    // With one tick a second that is about 180 s.
                    if (TIMER_bar >= 90)
                    {
                        timeout += TIMER_bar;
                        TIMER_bar = 0;
                    }

                    if (timeout >= 180)
                    {
                        StaticGlobals.PWGService.SendLOG(Serial,"DBDiff","Errore: tout copy file " + Serial);
                        StaticGlobals.LOC.ErrorMessage(StaticGlobals.LOC.GetString("IDS_RESTART_HID_KO_RESTART_APP"));
                        ret = 1;
                        goto END;
                    }

                    SendProgressMessage(PROGRESS_MESSAGE.INCREMENT, TIMER_bar);

                    // ProgressTimer cannot tick while this loop holds the UI thread, so each pass
                    // waits a second and counts that tick itself.
                    Thread.Sleep(1000);
                    TIMER_bar++;
                }

                StaticGlobals.PWGService.SendLOG(Serial,"DBDiff","Restart Hid " + Serial);

                // The reconnection was seen, so the timer stops and the bar is completed.
                ProgressTimer.Enabled = false;
                TIMER_bar=0;

                SendProgressMessage(PROGRESS_MESSAGE.INCREMENT, 50);

                Thread.Sleep(1000);

                SendProgressMessage(PROGRESS_MESSAGE.COMPLETED, 0);
                Cursor.Current = Cursors.Default;
                StaticGlobals.PWGService.SendLOG(Serial,"DBDiff","DownloadFile Ok! " + Serial);
                StaticGlobals.PWGIII.WriteLogMessage(MainDevId, "DownloadFile Ok" + Serial);
                // Success always returns 0, whatever earlier calls left in ret.
                ret = 0;
                goto END;

            FAILED:
                Cursor.Current = Cursors.Default;
                StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(ret));
                StaticGlobals.PWGIII.WriteLogMessage(MainDevId, "DBDiff Ko PWG error" + Serial);

            END:
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
                // Any exception is logged and turned into 1; no message box is shown on this path.
                ret = 1;
            }
            finally
            {
                 m.EnableCheckDevicesConnection(true);
            }
        
            return ret;
        }
        private void SendProgressMessage(CommonResources.PROGRESS_MESSAGE Code, int Value)
        {
            // Passes the code and the value as the two message parameters to the progress form's
            // handle, with 0x8001 as the message number.
            StaticGlobals.Common.SendMessage(StaticGlobals.progressForm.Handle, 0x8001u, (IntPtr)(int)Code, (IntPtr)Value);
        }

        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // Interval is 1000 ms, so this runs about once a second, but only while the UI thread
            // is free to process messages.
            TIMER_bar++;
        }

     }



}
