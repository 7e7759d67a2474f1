/*
 * Drives the DBDiff screen inside a started MainForm against a device folder copied from the seed
 * and a server folder of the test's own. Each test puts .pck zips or loose .dev files in the
 * database folder, then opens the screen, because the screen reads both sides only when it opens.
 * Buttons are pressed and rows selected through the form's private fields. The tests then check
 * the files under the device's files/DATABASE, the grid rows, and the lines added to the server's
 * statistics.txt.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using PWGCOMMAND;
using PWGGlobals;
using PWGSERVICE;
using Xunit;

namespace RalriTec.Tests
{
    /// <summary>The DBDiff screen inside a MainForm: packs on the PC, their files on the device.</summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// The main window that Harness.Start started; the constructor makes it and Dispose closes
        /// it.
        /// </summary>
        private readonly MainForm main;
        private readonly string db;
        /// <summary>
        /// Stays null until Open runs, so Dispose has to check it.
        /// </summary>
        private DBDiffSync form;

        public DatabaseTests()
        {
            Harness.UseDevice();
            Harness.Offline();
            main = Harness.Start();
            // The server folder is set only after Start, so the start runs offline. Later calls
            // find a folder that exists and append to an empty statistics.txt.
            PWGService.ServerFolder = Harness.Temp("server");
            // The screen reads the database folder from this global; each test gets a new, empty
            // folder.
            db = StaticGlobals.DBDiffDir = Harness.Temp("database");
        }

        public void Dispose()
        {
            if (form != null)
                form.Dispose();
            Harness.Close(main);
        }

        /// <summary>A pack of .DEV entries NAME00.DEV, NAME01.DEV, ... with the given contents.</summary>
        private static string Pack(string dir, string name, params string[] contents)
        {
            // For example, Pack(db, "BOSCH1", "a", "b") writes BOSCH1.pck holding BOSCH100.DEV
            // with "a" and BOSCH101.DEV with "b".
            string file = Path.Combine(dir, name + ".pck");
            using (ZipFile zip = new ZipFile())
            {
                for (int i = 0; i < contents.Length; i++)
                    zip.AddEntry(name + i.ToString("00") + ".DEV", System.Text.Encoding.ASCII.GetBytes(contents[i]));
                zip.Save(file);
            }
            return file;
        }

        private void Open()
        {
            form = new DBDiffSync { MdiParent = main };
            form.Show();
            // The screen is ready once its private FilesOnDevices is set; if that takes longer
            // than Pump's 15 s, the assertion fails.
            Assert.True(Harness.Pump(() => Harness.Field<object>(form, "FilesOnDevices") != null));
        }

        private DataGridView Grid(string name)
        {
            return Harness.Field<DataGridView>(form, name);
        }

        private string[] Rows(string grid)
        {
            // Each row becomes "first cell=second cell", as in "BOSCH1=Yes".
            return Grid(grid).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
        }

        /// <summary>Selects the row as a click does, then presses the button.</summary>
        private void Click(string grid, string name, string button)
        {
            DataGridView g = Grid(grid);
            // First throws when the grid has no row of that name, which fails the test.
            DataGridViewRow row = g.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == name);
            row.Selected = true;
            // The grid's protected OnCellClick raises CellClick for column 0 of the row, so the
            // screen's handlers see the selection as after a real click.
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g, new object[] { new DataGridViewCellEventArgs(0, row.Index) });
            Harness.Field<Button>(form, button).PerformClick();
        }

        private static string OnDevice(string name)
        {
            return Path.Combine(PWGIII.DeviceFolder, "files", "DATABASE", name);
        }

        /// <summary>Import through the screen's file dialog, filled and accepted by the harness.</summary>
        private void Import(string file)
        {
            // The path is queued before the click; the harness's file-dialog timer types it into
            // the dialog that the click opens and accepts it.
            Harness.Files.Enqueue(file);
            Harness.Field<Button>(form, "ButtonImport").PerformClick();
        }

        [Fact]
        public void ImportedPacksAreListedWithTheirVehicles()
        {
            Open();
            string src = Harness.Temp("import");
            Import(Pack(src, "BOSCH1", "a", "b"));
            Import(Pack(src, "BOSCH2", "c"));
            // Importing copies the pack into the database folder.
            Assert.True(File.Exists(Path.Combine(db, "BOSCH2.pck")));
            DataGridView files = Grid("DataGridFiles");
            Assert.Equal(new[] { "BOSCH1", "BOSCH2" }, files.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).OrderBy(x => x));
            // The third column of a pack's row lists its vehicles.
            Assert.Contains("Fiat Punto", (string)files.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "BOSCH1").Cells[2].Value);
            Assert.Contains("Giulietta", (string)files.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "BOSCH2").Cells[2].Value);
            // The import sends UploadDbDiffStatistics, whose line carries the pack name as its
            // last field.
            Assert.Contains("DBDIFF;P0000;BOSCH2", File.ReadAllText(Path.Combine(PWGService.ServerFolder, "statistics.txt")));
        }

        [Fact]
        public void AddSendsThePackFilesAndTheDeviceRowIsYes()
        {
            Pack(db, "BOSCH1", "a", "b");
            Open();
            // Nothing of the pack is on the device yet, so the device grid has no rows.
            Assert.Empty(Rows("DataGridDevice"));
            Click("DataGridFiles", "BOSCH1", "ButtonAdd");
            // The second entry is checked as well, so the test fails if only the first file is
            // sent.
            Assert.Equal("b", File.ReadAllText(OnDevice("BOSCH101.DEV")));
            Assert.Equal(new[] { "BOSCH1=Yes" }, Rows("DataGridDevice"));
            // No mass storage folder appears, so this pack takes the ordinary path.
            Assert.False(Directory.Exists(Path.Combine(PWGIII.DeviceFolder, "mass")));
        }

        private static void OnDevice(string name, string content)
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(OnDevice(name)));
            File.WriteAllText(OnDevice(name), content);
        }

        [Fact]
        public void SyncSendsTheChangedFileAndTheRowTurnsYes()
        {
            Pack(db, "BOSCH1", "a", "b");
            OnDevice("BOSCH100.DEV", "a");
            // One file differs from the pack, so the device row reads No until a sync.
            OnDevice("BOSCH101.DEV", "old");
            Open();
            Assert.Equal(new[] { "BOSCH1=No" }, Rows("DataGridDevice"));
            Harness.Field<Button>(form, "ButtonSync").PerformClick();
            Assert.Equal("b", File.ReadAllText(OnDevice("BOSCH101.DEV")));
            Assert.Equal(new[] { "BOSCH1=Yes" }, Rows("DataGridDevice"));

            // a sync that fails (the database folder is gone) is reported and gives the screen back
            Directory.Delete(db, true);
            // Cleared so that the comparison below sees only the messages of the failing sync, in
            // their order.
            Harness.Messages.Clear();
            Harness.Field<Button>(form, "ButtonSync").PerformClick();
            Assert.Equal(new[] { StaticGlobals.LOC.GetString("IDS_SYNC"), StaticGlobals.LOC.GetString("IDS_SYNC_ERROR") }, Harness.Messages);
            Assert.True(Harness.Field<Button>(form, "ButtonSync").Enabled);
            // After the failure the progress form must be hidden again, or the screen stays
            // blocked.
            Assert.False(StaticGlobals.progressForm.Visible);
        }

        [Fact]
        public void RemoveDeletesThePackFilesOnTheDeviceAfterTheQuestion()
        {
            Pack(db, "BOSCH1", "a", "b");
            OnDevice("BOSCH100.DEV", "a");
            OnDevice("BOSCH101.DEV", "b");
            OnDevice("BOSCH200.DEV", "c");
            Open();
            // The question is answered No first; finally restores Yes even if Click throws, so
            // later message boxes in this and other tests get Yes.
            Harness.Answer = DialogResult.No;
            try
            {
                Click("DataGridDevice", "BOSCH1", "ButtonRemove");
            }
            finally
            {
                Harness.Answer = DialogResult.Yes;
            }
            // After the No answer, nothing may be deleted.
            Assert.True(File.Exists(OnDevice("BOSCH100.DEV")));
            Click("DataGridDevice", "BOSCH1", "ButtonRemove");
            Assert.Contains("Do you want to delete BOSCH1?", Harness.Messages);
            Assert.False(File.Exists(OnDevice("BOSCH100.DEV")) || File.Exists(OnDevice("BOSCH101.DEV")));
            // BOSCH200.DEV on the device has no pack, and its row stays with No.
            Assert.Equal(new[] { "BOSCH2=No" }, Rows("DataGridDevice"));
        }

        [Fact]
        public void PackOfAMassStorageProtocolReachesTheDeviceThroughMassStorage()
        {
            Pack(db, "VAG210", "x");
            Open();
            Click("DataGridFiles", "VAG210", "ButtonAdd");
            Assert.Equal("x", File.ReadAllText(OnDevice("VAG21000.DEV")));
            Assert.False(Directory.Exists(Path.Combine(PWGIII.DeviceFolder, "mass")));
            Assert.Equal("197", File.ReadAllText(Path.Combine(PWGIII.DeviceFolder, "protocol.bin")));
            // SendLOG writes "LOG;serial;source;text"; the copy reports success here.
            Assert.Contains("LOG;PWG3000123;DBDiff;DownloadFile Ok!", File.ReadAllText(Path.Combine(PWGService.ServerFolder, "statistics.txt")));
            Assert.Equal(new[] { "VAG210=Yes" }, Rows("DataGridDevice"));

            // a file left on the drive keeps the device in mass storage: the wait for it ends
            // with the error after some 180 s (the file goes after 260 s, so a wait with no end fails here)
            string mass = Path.Combine(PWGIII.DeviceFolder, "mass"), left = Path.Combine(mass, "notes.txt");
            // The thread acts as the drive: it waits for the mass folder, leaves a file there for
            // up to 260 s, then deletes it.
            ManualResetEvent done = new ManualResetEvent(false);
            Thread drive = new Thread(() =>
            {
                while (!Directory.Exists(mass))
                    Thread.Sleep(50);
                File.WriteAllText(left, "notes");
                done.WaitOne(260000);
                File.Delete(left);
            });
            drive.Start();
            Harness.Messages.Clear();
            Click("DataGridFiles", "VAG210", "ButtonAdd");
            // Wakes the thread as soon as the click returns, so the file is deleted without
            // waiting out the full 260 s.
            done.Set();
            drive.Join();
            // The wait ends with this message rather than hanging.
            Assert.Contains(StaticGlobals.LOC.GetString("IDS_RESTART_HID_KO_RESTART_APP"), Harness.Messages);
            Assert.Contains("LOG;PWG3000123;DBDiff;Errore: tout copy file", File.ReadAllText(Path.Combine(PWGService.ServerFolder, "statistics.txt")));
        }

        [Fact]
        public void LooseDevFilesBecomeAPackOnOpening()
        {
            // Loose lower-case .dev files whose names share a stem before the two-digit number are
            // to be gathered into one pack named by that stem.
            File.WriteAllText(Path.Combine(db, "BOSCH100.dev"), "a");
            File.WriteAllText(Path.Combine(db, "BOSCH101.dev"), "b");
            Open();
            // No loose .dev file may remain after the gathering.
            Assert.Empty(Directory.GetFiles(db, "*.dev"));
            using (ZipFile pck = ZipFile.Read(Path.Combine(db, "BOSCH1.pck")))
                Assert.Equal(new[] { "BOSCH100.DEV", "BOSCH101.DEV" }, pck.EntryFileNames.OrderBy(x => x));
            Assert.Equal(new[] { "BOSCH1" }, Grid("DataGridFiles").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
        }
    }
}
