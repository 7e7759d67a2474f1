/*
 * Tests the Upload and Download screens on the device's unique sections, which are stored as
 * compressed .bin files under the device folder. Section and Store decompress and compress through
 * one shared PWGSTRUCTURE, Mod makes a modified copy whose checksum CKS corrects, and Open waits
 * for the screen's unique-reading timer to start and then stop. Uploads pick files through the
 * Harness.Files queue and are written by EncodeButton; the checks then look at which section files
 * exist and at what Download saves back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PWGBACKUPDEFS;
using PWGCHECKSUM;
using PWGGlobals;
using Xunit;

namespace RalriTec.Tests
{
    /// <summary>The Upload and Download screens on the device's unique, opened inside a MainForm.</summary>
    public class UniqueTests
    {
        /// <summary>
        /// One shared instance for compressing, decompressing and checking file ids.
        /// </summary>
        private static readonly PWGSTRUCTURE S = new PWGSTRUCTURE();

        private static T C<T>(Form f, string name)
        {
            return Harness.Field<T>(f, name);
        }

        private static void Click(Form f, string button)
        {
            C<Button>(f, button).PerformClick();
            // Waits up to 5000 until the file queue is empty, meaning the dialog took the queued
            // path.
            Harness.Pump(() => Harness.Files.Count == 0, 5000);
        }

        private static string Msg(string id, params object[] args)
        {
            // Formats the localized text with the arguments, for expected texts that have
            // placeholders.
            return StaticGlobals.LOC.GetString(id, args);
        }

        /// <summary>Opens the screen in the main window and waits for the unique to be read.</summary>
        private static T Open<T>(MainForm main) where T : Form, new()
        {
            // Cleared before Show, so only the screen's opening messages, such as the empty-device
            // warning, remain afterwards.
            Harness.Messages.Clear();
            T f = new T { MdiParent = main };
            f.Show();
            Timer t = C<Timer>(f, "timerGetUniqueInfo");
            // First waits for the reading timer to start, then for it to stop with the default
            // cursor back; waiting only for a stopped timer could pass before reading ever began.
            Harness.Pump(() => t.Enabled, 3000);
            Harness.Pump(() => !t.Enabled && f.Cursor == Cursors.Default);
            return f;
        }

        private static string Unique(int id)
        {
            // A section id gives the file name, e.g. id 17 gives unique/17.bin.
            return Path.Combine(PWGCOMMAND.PWGIII.DeviceFolder, "unique", id + ".bin");
        }

        private static byte[] Section(int id)
        {
            byte[] b = File.ReadAllBytes(Unique(id));
            // Stored files are compressed; callers work on the raw bytes.
            S.GenericDecompress(ref b);
            return b;
        }

        private static void Store(int id, byte[] b)
        {
            S.GenericCompress(ref b);
            File.WriteAllBytes(Unique(id), b);
        }

        /// <summary>The original with bytes changed from start, its checksum corrected as the engine does.</summary>
        private static byte[] Mod(byte[] ori, int start)
        {
            byte[] m = (byte[])ori.Clone();
            // XORs 16 bytes with 0x3C, so a start of 0x300 changes bytes 0x300 to 0x30F; the
            // checksum call then corrects m against ori so it passes as a valid modified file.
            for (int i = start; i < start + 16; i++) m[i] ^= 0x3C;
            new CKS("").CalcolaChecksum(1, m, ori, m.Length, true);
            return m;
        }

        private static string Write(string dir, string name, byte[] b)
        {
            string p = Path.Combine(dir, name);
            File.WriteAllBytes(p, b);
            return p;
        }

        /// <summary>The device has read both units but holds no original and no mod yet.</summary>
        private static void WithoutOriginals()
        {
            // Empty sections 1 and 17 keep both units present with nothing in them, and the 0x40
            // section file is deleted.
            Store(1, new byte[0]);
            Store(17, new byte[0]);
            File.Delete(Unique(0x40));
        }

        [Fact]
        public void UploadWritesOriginalsAndModsThatDownloadSavesByteIdentical()
        {
            Harness.UseDevice();
            Harness.Offline();
            // The originals are read before WithoutOriginals empties the sections, so they can be
            // uploaded back.
            byte[] ecu = Section(1), tcm = Section(17);
            // Both mods change the same 16 bytes from 0x300 of their own original.
            byte[] ecuMod = Mod(ecu, 0x300), tcmMod = Mod(tcm, 0x300);
            WithoutOriginals();
            string dir = Harness.Temp("files");
            MainForm main = Harness.Start();
            try
            {
                UploadForm up = Open<UploadForm>(main);
                Assert.Equal("03L906018PA", C<TextBox>(up, "textBoxCAL").Text);
                Harness.Files.Enqueue(Write(dir, "ecu.ori", ecu));
                Click(up, "buttonBrowseORI");
                Harness.Files.Enqueue(Write(dir, "ecu-stage2.bin", ecuMod));
                Click(up, "buttonBrowseMOD2");
                Harness.Files.Enqueue(Write(dir, "tcm.ori", tcm));
                Click(up, "buttonBrowseORI2");
                Harness.Files.Enqueue(Write(dir, "tcm-stage2.bin", tcmMod));
                Click(up, "buttonBrowseMOD1_2");
                // After the TCM mod is picked, the association combo names it.
                Assert.Equal("tcm-stage2.bin", C<ComboBox>(up, "comboBoxAssociaFile2").Text);
                Click(up, "EncodeButton");
                // The write yields the OK message and nothing else.
                Assert.Equal(new[] { Msg("IDS_WRITE_OK") }, Harness.Messages);
                // the ECU mod differs outside the diff area: stored whole; the TCM mod as a diff
                Assert.True(File.Exists(Unique((int)SECTION_ID.ECM_MOD2)));
                Assert.True(File.Exists(Unique((int)SECTION_ID.TCM_DIFF1)));
                Assert.False(File.Exists(Unique((int)SECTION_ID.TCM_MOD1)));
                up.Close();

                DownloadForm down = Open<DownloadForm>(main);
                Assert.Empty(Harness.Messages);
                // The ECU original shows as present rather than by a file name.
                Assert.Equal(Msg("IDS_PRESENT"), C<TextBox>(down, "textBoxDescORI2").Text);
                Assert.Equal("ecu-stage2.bin", C<TextBox>(down, "textBoxDescMOD2").Text);
                Assert.Equal("tcm-stage2.bin", C<TextBox>(down, "textBoxDescMOD1_2").Text);
                foreach (var saved in new[] { Tuple.Create("buttonSaveORI", ecu), Tuple.Create("buttonSaveMOD2", ecuMod),
                                               Tuple.Create("buttonSaveORI2", tcm), Tuple.Create("buttonSaveMOD1_2", tcmMod) })
                {
                    // ORI buttons save to .ori and the others to .bin; each saved file must equal
                    // what was uploaded, including the TCM mod rebuilt from its diff.
                    string file = Path.Combine(dir, saved.Item1 + (saved.Item1.Contains("ORI") ? ".ori" : ".bin"));
                    Harness.Files.Enqueue(file);
                    Click(down, saved.Item1);
                    Assert.Equal(saved.Item2, File.ReadAllBytes(file));
                }
                Assert.Empty(Harness.Messages);
                down.Close();

                // with the ECU unit alone, its modified file keeps the statistics (and their signature) back
                foreach (string name in Enum.GetNames(typeof(SECTION_ID)).Where(n => n.StartsWith("TCM_") || n == "ASSOCIATE"))
                    File.Delete(Unique(Convert.ToInt32(Enum.Parse(typeof(SECTION_ID), name))));
                down = Open<DownloadForm>(main);
                Assert.Empty(Harness.Messages);
                // The screen opens with no message and the ECU mod save button still enabled.
                Assert.True(C<Button>(down, "buttonSaveMOD2").Enabled);
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void DeletingAModAndWritingRemovesItFromTheDevice()
        {
            Harness.UseDevice();
            Harness.Offline();
            // The mod file is made before the start, from section 17 as the device holds it then.
            string tcmMod = Write(Harness.Temp("files"), "tcm-stage2.bin", Mod(Section(17), 0x300));
            MainForm main = Harness.Start();
            try
            {
                // a TCM mod stored as a diff beside Stage 1, then deleted again
                UploadForm up = Open<UploadForm>(main);
                Harness.Files.Enqueue(tcmMod);
                Click(up, "buttonBrowseMOD1_2");
                Click(up, "EncodeButton");
                Assert.Equal(Msg("IDS_WRITE_OK"), Harness.Messages.Last());
                Assert.True(File.Exists(Unique((int)SECTION_ID.TCM_DIFF1)));
                up.Close();
                up = Open<UploadForm>(main);
                // Annulling the TCM mod and writing again removes its diff, while the ECU Stage 1
                // diff already on the device stays.
                Click(up, "buttonAnnullaMOD1_2");
                Click(up, "EncodeButton");
                Assert.Equal(Msg("IDS_WRITE_OK"), Harness.Messages.Last());
                Assert.False(File.Exists(Unique((int)SECTION_ID.TCM_DIFF1)));
                Assert.True(File.Exists(Unique((int)SECTION_ID.ECM_DIFF1)));
                up.Close();

                up = Open<UploadForm>(main);
                Assert.Equal("Stage 1", C<TextBox>(up, "textBoxDescMOD1").Text);
                // Annulling the stored Stage 1 removes its diff but keeps the ECU original.
                Click(up, "buttonAnnullaMOD1");
                Click(up, "EncodeButton");
                Assert.Equal(Msg("IDS_WRITE_OK"), Harness.Messages.Last());
                Assert.False(File.Exists(Unique((int)SECTION_ID.ECM_DIFF1)));
                Assert.True(File.Exists(Unique((int)SECTION_ID.ECM_ORI)));
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void WriteIsRefusedForAModWithoutDescriptionOrWithoutOriginal()
        {
            Harness.UseDevice();
            Harness.Offline();
            MainForm main = Harness.Start();
            try
            {
                UploadForm up = Open<UploadForm>(main);
                // With the description of the stored mod cleared, the write is refused and the
                // diff stays.
                C<TextBox>(up, "textBoxDescMOD1").Text = "";
                Click(up, "EncodeButton");
                Assert.Equal(Msg("IDS_MOD_DESC_REQUIRED"), Harness.Messages.Last());
                Assert.True(File.Exists(Unique((int)SECTION_ID.ECM_DIFF1)));
                up.Close();

                // With the originals emptied, the stored mod has no original, so the write is
                // refused and ECM_DATA is left in place.
                WithoutOriginals();
                up = Open<UploadForm>(main);
                Click(up, "EncodeButton");
                Assert.Equal(Msg("IDS_ORI_FILE_REQUIRED"), Harness.Messages.Last());
                Assert.True(File.Exists(Unique((int)SECTION_ID.ECM_DATA)));
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void EmptyDeviceIsReportedByBothScreens()
        {
            Harness.UseDevice();
            Harness.Offline();
            // Every file in the unique folder is deleted, so the device holds no section at all.
            foreach (string f in Directory.GetFiles(Path.GetDirectoryName(Unique(0))))
                File.Delete(f);
            MainForm main = Harness.Start();
            try
            {
                // Upload reports the empty device when it opens; it is closed so that Download can
                // be checked on its own.
                Open<UploadForm>(main).Close();
                Assert.Equal(Msg("IDS_DEVICE_EMPTY"), Harness.Messages.Last());
                Harness.Messages.Clear();
                Open<DownloadForm>(main);
                Assert.Equal(new[] { Msg("IDS_DEVICE_EMPTY") }, Harness.Messages);
                // The status bar then shows the file-not-found text.
                Assert.Equal(Msg("U_FILE_NOTFOUND"), Harness.Status(main));
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void ModIsCheckedByFileIdAndChecksum()
        {
            Harness.UseDevice();
            Harness.Offline();
            byte[] ori = Section(1);
            MainForm main = Harness.Start();
            try
            {
                UploadForm up = Open<UploadForm>(main);
                MethodInfo verify = typeof(UploadForm).GetMethod("VerifyModForUpload", BindingFlags.NonPublic | BindingFlags.Instance);
                // Clears the messages, then calls the private check with the bytes, the name "mod"
                // and true, and returns its result code.
                Func<byte[], int> check = b => { Harness.Messages.Clear(); return (int)verify.Invoke(up, new object[] { b, "mod", true }); };

                byte[] right = Mod(ori, 0x500);
                // A mod changed from 0x500, with its checksum corrected, passes with no message.
                Assert.Equal(0, check(right));
                Assert.Empty(Harness.Messages);

                // Changing bytes from 0x100 instead makes the file-id check fail, with a negative
                // result and the file-id message.
                byte[] otherSw = Mod(ori, 0x100);
                Assert.True(check(otherSw) < 0);
                Assert.Equal(new[] { Msg("IDS_FILEID_ERROR") }, Harness.Messages);

                // A one-bit change at 0x600 with no checksum correction still returns 0, along
                // with the checksum-corrected message.
                byte[] unfixed = (byte[])ori.Clone();
                unfixed[0x600] ^= 1;
                Assert.Equal(0, check(unfixed));
                Assert.Equal(new[] { Msg("IDS_FILE_CKS_CORRECTED") }, Harness.Messages);
                // CalcolaChecksum then returns 0 on the same array, showing the check corrected
                // the very array passed to it.
                Assert.Equal(0, new CKS("").CalcolaChecksum(1, unfixed, ori, ori.Length, false));

                // Flipping the last byte of a corrected mod is refused with -1 and the
                // wrong-checksum message naming "mod".
                byte[] wrong = (byte[])right.Clone();
                wrong[wrong.Length - 1] ^= 1;
                Assert.Equal(-1, check(wrong));
                Assert.Equal(new[] { Msg("IDS_FILE_CKS_WRONG", "mod") }, Harness.Messages);

                s_DATA unknown = new s_DATA();
                unknown.CarData.ECUDesc.SW.Description = "NOT-IN-ORIGINAL";
                // VerifyFileID returns 1 for a data record whose software description is not found
                // in the original.
                Assert.Equal(1, S.VerifyFileID(otherSw, ori, unknown));
            }
            finally
            {
                Harness.Close(main);
            }
        }
    }
}
