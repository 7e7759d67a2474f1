/*
 * Exercises the memory screens (backup and restore, erase, log download and recovery) against a
 * device folder prepared by StoredDevice, each screen opened as an MDI child of a started
 * MainForm. Tests click named buttons, feed file dialogs through the Harness.Files queue, and
 * compare the texts collected in Harness.Messages with localized strings. Device state stays on
 * disk between steps, so within one test each screen sees what the previous one left: the erase
 * sees the backed-up device and the restore sees the erased one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PWGCOMMAND;
using PWGGlobals;
using Xunit;

namespace RalriTec.Tests
{
    /// <summary>Backup/Restore, Erase, Download log and Recovery screens, each opened inside a MainForm</summary>
    public class MemoryTests
    {
        /// <summary>
        /// Raw bytes of section 0; the restore and recovery checks compare the device file against
        /// exactly these bytes.
        /// </summary>
        private static readonly byte[] Section = { 1, 2, 3, 4, 5 };

        /// <summary>A device that stores section 0, a database file and its settings; status.txt as given</summary>
        private static string StoredDevice(string status = null)
        {
            // Folders and files are created inside the folder UseDevice returns; status.txt is
            // written only when a value is passed.
            string dir = Harness.UseDevice();
            Directory.CreateDirectory(Path.Combine(dir, "unique"));
            Directory.CreateDirectory(Path.Combine(dir, "files", "DATABASE"));
            File.WriteAllBytes(Path.Combine(dir, "unique", "0.bin"), Section);
            File.WriteAllText(Path.Combine(dir, "files", "DATABASE", "a.dbd"), "db");
            File.WriteAllText(Path.Combine(dir, "settings.txt"), "BRIGHTNESS=5");
            if (status != null)
                File.WriteAllText(Path.Combine(dir, "status.txt"), status);
            // Offline is set before any Harness.Start, so the start takes the offline path, which
            // writes "No Internet" into the device log that the log download test reads back.
            Harness.Offline();
            return dir;
        }

        /// <summary>
        /// Returns only once the child is visible, so its Load work has run before any button is
        /// clicked.
        /// </summary>
        private static T Open<T>(MainForm main) where T : Form, new()
        {
            T f = new T { MdiParent = main };
            f.Show();
            Harness.Pump(() => f.Visible);
            return f;
        }

        /// <summary>
        /// Find searches nested controls as well; indexing [0] throws when the name is missing, so
        /// the test fails at once.
        /// </summary>
        private static void Click(Form f, string button)
        {
            ((Button)f.Controls.Find(button, true)[0]).PerformClick();
        }

        private static string Text(string id)
        {
            // Expected texts come from the localizer the program uses, so the asserts hold in
            // whichever language is active.
            return StaticGlobals.LOC.GetString(id);
        }

        [Fact]
        public void BackupThenEraseThenRestoreBringsBackWhatWasStored()
        {
            string dir = StoredDevice();
            // The same path is queued twice: first as the save target of the backup and later as
            // the file picked for restore.
            string backup = Path.Combine(Harness.Temp("backup"), "device.bak");
            MainForm main = Harness.Start();
            try
            {
                Form br = Open<BackupRestoreForm>(main);
                Harness.Files.Enqueue(backup);
                Click(br, "buttonBackup");
                Assert.Contains(Text("IDS_BACKUP_OK"), Harness.Messages);
                Assert.True(File.Exists(backup));
                ProgressBar bar = Harness.Field<ProgressBar>(br, "progressBar");
                // A Maximum above 1 with Value equal to it shows the progress ran to the end over
                // more than one step.
                Assert.True(bar.Maximum > 1 && bar.Value == bar.Maximum);

                Click(Open<EraseForm>(main), "buttonErase");
                // Settings change after the erase, so the check further down can pass only if the
                // restore writes settings.txt back from the backup.
                File.WriteAllText(Path.Combine(dir, "settings.txt"), "BRIGHTNESS=1");
                // GetFiles lists files only, so the unique folder may remain after the erase but
                // must hold nothing.
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "unique")));

                // A new screen instance is opened for the restore after the erase.
                br = Open<BackupRestoreForm>(main);
                Harness.Files.Enqueue(backup);
                Click(br, "buttonRestore");
                Assert.Contains(Text("IDS_RESTORE_OK"), Harness.Messages);
                Assert.Equal(Section, File.ReadAllBytes(Path.Combine(dir, "unique", "0.bin")));
                Assert.Equal("db", File.ReadAllText(Path.Combine(dir, "files", "DATABASE", "a.dbd")));
                Assert.Equal("BRIGHTNESS=5", File.ReadAllText(Path.Combine(dir, "settings.txt")));

                // a backup that cannot be written where it was saved is reported and gives the screen back
                Harness.Messages.Clear();
                // Reading the device succeeds and only writing the image fails, so the expected
                // messages are the OK text followed by the backup error, in that order.
                Harness.Files.Enqueue("/proc/device.bak");
                Click(br, "buttonBackup");
                Assert.Equal(new[] { Text("IDS_BACKUP_OK"), Text("USB_ERROR_BACKUP") }, Harness.Messages);
                // The enabled restore button and the ready status show the failure did not leave
                // the screen or the main window busy.
                Assert.True(Harness.Field<Button>(br, "buttonRestore").Enabled);
                Assert.Equal(Text("IDS_READY"), Harness.Status(main));
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void BackupOnlyWarnsWhenTheStatusHasNothingToSave()
        {
            string dir = StoredDevice();
            MainForm main = Harness.Start();
            try
            {
                Form br = Open<BackupRestoreForm>(main);
                // Each pair is a status.txt value and the single message it must produce; no file
                // is queued, so only that message may appear.
                foreach (var c in new[] { Tuple.Create("F0", "IDS_DO_WRITE"), Tuple.Create("F5", "IDS_NOTHING_TO_BACKUP"), Tuple.Create("33", "IDS_NEW") })
                {
                    // The value is rewritten on disk for each case, and the same screen instance
                    // reads it again at every click.
                    File.WriteAllText(Path.Combine(dir, "status.txt"), c.Item1);
                    Harness.Messages.Clear();
                    Click(br, "buttonBackup");
                    Assert.Equal(new[] { Text(c.Item2) }, Harness.Messages);
                }
                // a file that is no backup image leaves the device as it was
                Harness.Files.Enqueue(Path.Combine(dir, "settings.txt"));
                Click(br, "buttonRestore");
                Assert.Contains(Text("USB_ERROR_RESTORE"), Harness.Messages);
                // The section file is still there, so the refused restore changed nothing on the
                // device.
                Assert.True(File.Exists(Path.Combine(dir, "unique", "0.bin")));
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void EraseAsksThenErasesAndASecondEraseIsRefused()
        {
            // The first erase in this test runs with status.txt holding "A2".
            string dir = StoredDevice("A2");
            MainForm main = Harness.Start();
            // Static switch that makes EraseForm show its credit panel; it is reset in finally so
            // other tests see the screen without it.
            TheApp.EraseFormCreditPanel = true;
            try
            {
                // TotCredits is set in the initializer, before Show, so the credits label already
                // holds 7 once the form is loaded.
                EraseForm erase = new EraseForm { MdiParent = main, TotCredits = 7 };
                erase.Show();
                Harness.Pump(() => erase.Visible);
                Assert.True(Harness.Field<Panel>(erase, "panelCredits").Visible);
                Assert.Contains("7", Harness.Field<Label>(erase, "labelCredits").Text);

                // With the answer No the confirmation is declined, and section 0 must survive.
                Harness.Answer = DialogResult.No;
                Click(erase, "buttonErase");
                Assert.True(File.Exists(Path.Combine(dir, "unique", "0.bin")));

                Harness.Answer = DialogResult.Yes;
                Harness.Messages.Clear();
                Click(erase, "buttonErase");
                Assert.Equal(new[] { Text("IDS_CONFIRM_ERASE"), Text("IDS_ERASE_OK") }, Harness.Messages);
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "unique")));

                Harness.Messages.Clear();
                Click(erase, "buttonErase");
                // After a successful erase the confirmation is still asked, but the device then
                // refuses with the not-erasable text.
                Assert.Equal(new[] { Text("IDS_CONFIRM_ERASE"), Text("IDS_NOT_ERASABLE") }, Harness.Messages);
            }
            finally
            {
                // The dialog answer and the credit flag are shared static state; putting them back
                // keeps later tests on the Yes default.
                Harness.Answer = DialogResult.Yes;
                TheApp.EraseFormCreditPanel = false;
                Harness.Close(main);
            }
        }

        [Fact]
        public void DownloadLogSavesTheLinesWrittenAtStart()
        {
            string dir = StoredDevice();
            string saved = Path.Combine(Harness.Temp("log"), "device.log");
            MainForm main = Harness.Start();
            try
            {
                Form log = Open<DownloadLogForm>(main);
                Assert.Equal(Text("IDS_DOWNLOAD_LOG"), Harness.Field<Label>(log, "labelTitle").Text);
                Harness.Files.Enqueue(saved);
                Click(log, "buttonDownload");
                // The saved log holds the line written during the offline start.
                Assert.Contains("No Internet", File.ReadAllText(saved));

                // Without log.txt the download has nothing to read and reports the log error.
                File.Delete(Path.Combine(dir, "log.txt"));
                Click(log, "buttonDownload");
                Assert.Contains(Text("USB_ERROR_LOG"), Harness.Messages);
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void RecoveryBacksUpAndWritesTheMemoryBack()
        {
            string dir = StoredDevice();
            MainForm main = Harness.Start();
            try
            {
                Click(Open<RecoveryDeviceForm>(main), "buttonRecovery");
                Assert.Contains(Text("IDS_RECOVERY_OK"), Harness.Messages);
                Assert.Equal(Section, File.ReadAllBytes(Path.Combine(dir, "unique", "0.bin")));
                // Besides leaving section 0 byte-identical, the recovery leaves Recovery.bak in
                // the program's working folder.
                Assert.True(File.Exists(Path.Combine(StaticGlobals.WorkingDir, "Recovery.bak")));
            }
            finally
            {
                Harness.Close(main);
            }
        }
    }
}
