/*
 * Shows what a connected backup device holds and lets the user save parts of it to disk. When the
 * form is first shown, a one-second timer starts DownloadUniqueInfo. That method opens the device,
 * reads the header into the index U.INDEX and parses the DATA section of the first unit and the
 * DATA_2 section of a second unit. It then lays out one or two column sets and walks the index to
 * mark which original, modified and difference sections exist. The parsed structure U is shared
 * with the save handlers: SaveFile writes an image and then tests its checksum, SaveModFile
 * downloads or rebuilds a modified image, and SaveFileFromDataBank fetches a missing original from
 * the remote service. Failed reads are retried through the timer until maxRetry attempts have
 * failed.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Ionic.Zip;

namespace RalriTec
{
    public partial class DownloadForm : Form
    {
        /// <summary>
        /// Counts failed DownloadUniqueInfo attempts. With maxRetry at 3, failures 1 and 2
        /// re-enable the timer for another attempt, and failure 3 shows the error status instead.
        /// </summary>
        int retry = 0;
        const int maxRetry = 3;
        /// <summary>
        /// Parsed backup, filled by DownloadUniqueInfo (INDEX, DATA, DATA_TCM, SWPC, ORI and their
        /// second-unit fields). The save handlers read it later, so they work on whatever the last
        /// read left here.
        /// </summary>
        private PWGBACKUPDEFS.PWGSTRUCTURE U = new PWGBACKUPDEFS.PWGSTRUCTURE();
        /// <summary>
        /// Checksum engine used by SaveFile after an image is written. It is built with the DLL
        /// subfolder beside the executable, e.g. an executable in folder X gives X\DLL\.
        /// </summary>
        private PWGCHECKSUM.CKS PWGChecksum = new PWGCHECKSUM.CKS(Path.GetDirectoryName(Application.ExecutablePath) + "\\DLL\\");
        /// <summary>
        /// Compares a buffer against the MD5 data of a DATA section. Both DownloadUniqueInfo and
        /// SaveFileFromDataBank treat a true result as counting against the original.
        /// </summary>
        private MD5COMPUTE.MD5Comp MD5Comp = new MD5COMPUTE.MD5Comp();
        private CommonResources.ConvertValue CNV = new CommonResources.ConvertValue();
        /// <summary>
        /// Set from the header flag in DownloadUniqueInfo. Every later section download,
        /// SaveModFile's included, decompresses only while this is true.
        /// </summary>
        private bool Compressed = false;

        public DownloadForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the form is first displayed. It applies the theme, starts the info bar as a
        /// marquee, locks the tree menu and resets the layout to one centered column set. It then
        /// enables timerGetUniqueInfo, so the device read starts on the first tick, 1000 ms later.
        /// </summary>
        private void DownloadForm_Shown(object sender, EventArgs e)
        {

            this.Dock = DockStyle.Fill;
            // Each s_PANEL pairs a container with its header label for SetTheme: the form with
            // labelTitle, the info area with labelInfo and the download area with labelRead.
            List<PWGGlobals.StaticGlobals.s_PANEL> panels = new List<PWGGlobals.StaticGlobals.s_PANEL>();
            panels.Add(new PWGGlobals.StaticGlobals.s_PANEL(this, labelTitle));
            panels.Add(new PWGGlobals.StaticGlobals.s_PANEL(panelInfo, labelInfo));
            panels.Add(new PWGGlobals.StaticGlobals.s_PANEL(panelDownload, labelRead));
            PWGGlobals.StaticGlobals.SetTheme(panels);

            this.panelInfo.Focus();
            progressBarInfo.Style = ProgressBarStyle.Marquee;
            progressBarInfo.MarqueeAnimationSpeed = 50;

            // The tree menu stays disabled until DownloadUniqueInfo reaches its end and calls
            // ResetTreeMenu; a scheduled retry skips that call.
            PWGGlobals.StaticGlobals.DisableTreeMenu();

            // The second-unit panels and both pairs of column headers start hidden. Only the
            // two-unit branch of DownloadUniqueInfo shows them.
            panelFile2.Visible = false;
            panelData2.Visible = false;
            labelData.Visible = false;
            labelData2.Visible = false;
            labelFile.Visible = false;
            labelFile2.Visible = false;

            // Centers panelData in panelInfo. With panelInfo.Left 0, Width 800 and panelData.Width
            // 300: Left = 0 + 400 - 150 = 250. Integer division drops halves, so an odd width
            // lands one pixel further left.
            panelData.Left = (panelInfo.Left + panelInfo.Width / 2) - panelData.Width / 2;
            panelFile.Left = (panelDownload.Left + panelDownload.Width / 2) - panelFile.Width / 2;

            // From here on, each tick runs one read attempt.
            timerGetUniqueInfo.Enabled = true;
        }

        /// <summary>
        /// Window message 0x8001 is passed to Common.ProgressMessage, which drives
        /// progressBarDownload. base.WndProc still runs afterwards for that message as for any
        /// other.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // check if the message is one of our progress update messages
            if (m.Msg == 0x8001)
            {
                PWGGlobals.StaticGlobals.Common.ProgressMessage(m, progressBarDownload);
            }
            // process all other messages as usual
            base.WndProc(ref m);
        }

        /// <summary>
        /// While the form is visible its window handle is published through SetMessageHandle, and
        /// hiding clears it with ResetMessageHandle. WndProc only sees messages sent to this
        /// window, so the handle is registered exactly while the form is on screen.
        /// </summary>
        private void DownloadForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
                PWGGlobals.StaticGlobals.SetMessageHandle(this.Handle);
            else
                PWGGlobals.StaticGlobals.ResetMessageHandle();
        }

        /// <summary>
        /// One tick means one full attempt. DownloadUniqueInfo turns the timer off at its start and
        /// on again only to schedule a retry.
        /// </summary>
        private void timerGetUniqueInfo_Tick(object sender, EventArgs e)
        {
            DownloadUniqueInfo();
        }

        /// <summary>
        /// Reads the device and fills the form in one pass on the UI thread. Every description is
        /// first reset to IDS_NOT_PRESENT and every save button disabled, so a retry starts from a
        /// clean display. Any nonzero device result jumps to comm_error, where completed still
        /// false leads to a retry or to the final error. The closing cleanup of cursor, progress
        /// bar and tree menu runs only when no retry is scheduled.
        /// </summary>
        private void DownloadUniqueInfo()
        {
            // Latest device or service result code. comm_error picks its message from the value
            // left here.
            Int32 e = 0;
            // Buffer reused for every download. Each DownloadSection and GenericDecompress
            // replaces it through ref.
            byte[] M = null;

            // Set when the index lists a DATA section (first unit) or a DATA_2 section (second
            // unit). They choose the layout and decide which units the statistics upload and the
            // original checks consider.
            bool ECU = false;
            bool TCM = false;

            // Taken from byte 5 of each unit's DBDIFFID. When true, ORI presence is recomputed
            // from the MD5 check and SWPC FileLoaded, and a missing original may be fetched from
            // the service.
            bool ori1 = false;
            bool ori2 = false;

            // Copies of each unit's decompressed DATA bytes, kept for the byte-based lookup in
            // SaveFileFromDataBank.
            byte[] dataVR = null;
            byte[] dataVR_TCM = null;

            // Set only at the very end of a successful pass. Every goto comm_error leaves it
            // false.
            bool completed = false;

            // Receives each MOD or DIFF description from Read_Description before it is copied into
            // its slot's text box.
            string Description = "";

            // Both units' slots are reset before reading, so a section missing from the index
            // leaves its slot showing IDS_NOT_PRESENT with saving disabled.
            textBoxDescORI.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD1.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD2.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD3.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD4.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD5.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            buttonSaveORI.Enabled = false;
            buttonSaveMOD1.Enabled = false;
            buttonSaveMOD2.Enabled = false;
            buttonSaveMOD3.Enabled = false;
            buttonSaveMOD4.Enabled = false;
            buttonSaveMOD5.Enabled = false;
            textBoxDescORI2.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD1_2.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD2_2.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            buttonSaveORI2.Enabled = false;
            buttonSaveMOD1_2.Enabled = false;
            buttonSaveMOD2_2.Enabled = false;
            panelFile2.Visible = false;
            panelData2.Visible = false;
            labelData.Visible = false;
            labelData2.Visible = false;
            labelFile.Visible = false;
            labelFile2.Visible = false;

            // Same centering as DownloadForm_Shown, so a retry after a two-unit layout starts
            // again from one centered column.
            panelData.Left = (panelInfo.Left + panelInfo.Width / 2) - panelData.Width / 2;
            panelFile.Left = (panelDownload.Left + panelDownload.Width / 2) - panelFile.Width / 2;

            PWGGlobals.StaticGlobals.DisplayStatus("IDS_PLEASE_WAIT");
            // The wait cursor stays until the cleanup at the end, or across retries until an
            // attempt finishes or gives up.
            this.Cursor = Cursors.WaitCursor;

            // Stopped before any device call. The message boxes later in this method run their own
            // message loop, and a running timer could start a second pass in the middle of this
            // one.
            timerGetUniqueInfo.Enabled = false;
            // Open_Unique and Read_Header return 0 on success. Any other value goes straight to
            // comm_error with e carrying the code.
            e = PWGGlobals.StaticGlobals.PWGIII.Open_Unique(0);
            if (e == 0)
            {
                // The header in M gives two things: the compression flag (the UInt16 at offset 14,
                // after CNV.ReverseUInt16, at 512 or above) and the section index that
                // BufferToINDEX builds.
                e = PWGGlobals.StaticGlobals.PWGIII.Read_Header(0, ref M);
                if (e == 0)
                {
                    // determine if backup has been compressed
                    if (CNV.ReverseUInt16(BitConverter.ToUInt16(M, 14)) >= 512) Compressed = true;
                    // transform buffer to INDEX table
                    U.BufferToINDEX(M, 0, ref U.INDEX);
                    // verify wich sections are present
                    foreach (PWGBACKUPDEFS.s_INDEX_ENTRY tipo in U.INDEX.SectionList)
                    {
                        // Only the first DATA entry is handled. Its length comes from First(),
                        // which matches this same entry because the loop breaks right after it.
                        if (tipo.Type == (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DATA) // TYPE 0
                        {
                            ECU = true;
                            var TYPO_0_LENGTH = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DATA)).Length;
                            // buffer DATA
                            e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DATA, TYPO_0_LENGTH, ref M);
                            // A failed download jumps to comm_error with the device code in e, and
                            // a retry restarts the whole read from Open_Unique.
                            if (e != 0) goto comm_error;
                            // decompress buffer
                            if (Compressed) { e = U.GenericDecompress(ref M); if (e != 0) goto comm_error; }
                            // The copy is taken after decompression and before BufferToDATA, so
                            // dataVR holds exactly the bytes U.DATA was parsed from. A null M
                            // leaves dataVR null.
                            if (M != null) { dataVR = new byte[M.Length]; Array.Copy(M, dataVR, M.Length); }
                            // transform buffer
                            U.BufferToDATA(M, 0, ref U.DATA);
                            // show data
                            textBoxSN.Text = BitConverter.ToString(U.DATA.CarData.SerialNumber).Replace("-", string.Empty);
                            // SerialNumber above is shown as hex with the dashes removed, e.g.
                            // bytes 0x0A 0x1B become 0A1B. CustomCode is shown as stored.
                            textBoxCustomer.Text = U.DATA.CarData.CustomCode;

                            // PWG_Type is cast to DEV_TYPE and shown as that enum value's
                            // description text.
                            textBoxType.Text = PWGGlobals.StaticGlobals.Common.GetEnumDescriptionFromValue((PWGCOMMAND.DEV_TYPE)U.DATA.CarData.PWG_Type);
                            // Hardware, firmware and protocol version words all go through
                            // CNV.WordToVersionNumber.
                            textBoxHW.Text = CNV.WordToVersionNumber(U.DATA.CarData.PWG_HW);
                            textBoxFW.Text = CNV.WordToVersionNumber(U.DATA.CarData.PWG_SW);
                            textBoxProtocol.Text = Convert.ToString(U.DATA.CarData.PWG_Protocol) + " Ver." + CNV.WordToVersionNumber(U.DATA.CarData.PWG_PRT_SW);
                            // Convert.ToString with base 16 gives lowercase hex with no padding,
                            // e.g. EcuFam 26 and EcuModel 3 give fam. 0x1a - mod. 0x3.
                            textBoxEcuFamily.Text = "fam. 0x" + Convert.ToString(U.DATA.CarData.EcuFam, 16) + " - mod. 0x" + Convert.ToString(U.DATA.CarData.EcuModel, 16);
                            // The ECUDesc descriptions are shown unchanged. The CAL one later
                            // becomes SaveFile's default name and SaveFileFromDataBank's lookup
                            // name.
                            textBoxEcuType.Text = U.DATA.CarData.ECUDesc.Type.Description;
                            textBoxEcuHW.Text = U.DATA.CarData.ECUDesc.HW.Description;
                            textBoxEcuSW.Text = U.DATA.CarData.ECUDesc.SW.Description;
                            textBoxCAL.Text = U.DATA.CarData.ECUDesc.CAL.Description;
                            textBoxVinSN.Text = U.DATA.CarData.ECUDesc.VIN.Description;
                            textBoxECU1.Text = U.DATA.CarData.ECUDesc.ECU1.Description;
                            textBoxECU2.Text = U.DATA.CarData.ECUDesc.ECU2.Description;

                            // ori1 is read here because the ORI case in the section walk below
                            // depends on it.
                            ori1 = U.DATA.CarData.DBDIFFID[5] == 1;

                            // Only one DATA section is processed. Without the break, a second
                            // entry would overwrite U.DATA and dataVR.
                            break;
                        }
                    }
                    // Second pass over the index for the second unit. It mirrors the DATA handling
                    // but fills U.DATA_TCM, dataVR_TCM and the text boxes ending in 2.
                    foreach (PWGBACKUPDEFS.s_INDEX_ENTRY tipo in U.INDEX.SectionList)
                    {
                        if (tipo.Type == (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DATA_2) // TYPE 16
                        {
                            TCM = true;
                            // As above, First() finds this same entry because the loop stops after
                            // the first DATA_2 match.
                            var TYPO_16_LENGTH = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DATA_2)).Length;
                            // buffer DATA_2
                            e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DATA_2, TYPO_16_LENGTH, ref M);
                            if (e != 0) goto comm_error;
                            // decompress buffer
                            if (Compressed) { e = U.GenericDecompress(ref M); if (e != 0) goto comm_error; }
                            // dataVR_TCM is later passed to SaveFileFromDataBank when the second
                            // unit's original is fetched.
                            if (M != null) { dataVR_TCM = new byte[M.Length]; Array.Copy(M, dataVR_TCM, M.Length); }
                            // transform buffer
                            U.BufferToDATA(M, 0, ref U.DATA_TCM);
                            // show data
                            textBoxSN2.Text = BitConverter.ToString(U.DATA_TCM.CarData.SerialNumber).Replace("-", string.Empty);
                            textBoxCustomer2.Text = U.DATA_TCM.CarData.CustomCode;
                            textBoxType2.Text = PWGGlobals.StaticGlobals.Common.GetEnumDescriptionFromValue((PWGCOMMAND.DEV_TYPE)U.DATA_TCM.CarData.PWG_Type);
                            textBoxHW2.Text = CNV.WordToVersionNumber(U.DATA_TCM.CarData.PWG_HW);
                            textBoxFW2.Text = CNV.WordToVersionNumber(U.DATA_TCM.CarData.PWG_SW);
                            textBoxProtocol2.Text = Convert.ToString(U.DATA_TCM.CarData.PWG_Protocol) + " Ver." + CNV.WordToVersionNumber(U.DATA_TCM.CarData.PWG_PRT_SW);
                            textBoxEcuFamily2.Text = "fam. 0x" + Convert.ToString(U.DATA_TCM.CarData.EcuFam, 16) + " - mod. 0x" + Convert.ToString(U.DATA_TCM.CarData.EcuModel, 16);
                            textBoxEcuType2.Text = U.DATA_TCM.CarData.ECUDesc.Type.Description;
                            textBoxEcuHW2.Text = U.DATA_TCM.CarData.ECUDesc.HW.Description;
                            textBoxEcuSW2.Text = U.DATA_TCM.CarData.ECUDesc.SW.Description;
                            textBoxCAL2.Text = U.DATA_TCM.CarData.ECUDesc.CAL.Description;
                            textBoxVinSN2.Text = U.DATA_TCM.CarData.ECUDesc.VIN.Description;
                            textBoxECU1_2.Text = U.DATA_TCM.CarData.ECUDesc.ECU1.Description;
                            textBoxECU2_2.Text = U.DATA_TCM.CarData.ECUDesc.ECU2.Description;

                            // Read at this point for the same reason as ori1: the ORI_2 case in
                            // the section walk depends on it.
                            ori2 = U.DATA_TCM.CarData.DBDIFFID[5] == 1;

                            break;
                        }
                    }

                    // With neither DATA nor DATA_2 in the index, the section walk is skipped and
                    // completed stays false. The attempt then counts as failed even with e at 0,
                    // and the final message would be IDS_COMM_ERROR with 0.
                    if ((ECU) || (TCM))
                    {
                        // With both units, the two column sets sit side by side with a 10-pixel
                        // gap at the middle of each area. With panelInfo.Left 0, Width 800 and
                        // panelData.Width 300: panelData.Left = 400 - 300 - 5 = 95 (right edge
                        // 395), and panelData2.Left = 405.
                        if (ECU && TCM)
                        {
                            panelFile2.Visible = true;
                            panelData2.Visible = true;
                            labelData.Visible = true;
                            labelData2.Visible = true;
                            labelFile.Visible = true;
                            labelFile2.Visible = true;

                            panelData.Left = (panelInfo.Left + panelInfo.Width / 2) - panelData.Width - 5;
                            panelFile.Left = (panelDownload.Left + panelDownload.Width / 2) - panelFile.Width - 5;

                            // First-unit headers line up with their panel's left edge.
                            labelData.Left = panelData.Left;
                            labelFile.Left = panelFile.Left;

                            panelData2.Left = (panelInfo.Left + panelInfo.Width / 2) + 5;
                            panelFile2.Left = (panelDownload.Left + panelDownload.Width / 2) + 5;

                            // Second-unit headers line up with their panel's right edge.
                            labelData2.Left = panelData2.Right - labelData2.Width;
                            labelFile2.Left = panelFile2.Right - labelFile2.Width;
                        }

                        // First unit only: the second-unit panels are hidden and the first set is
                        // centered as in DownloadForm_Shown.
                        if (ECU && !TCM)
                        {
                            panelFile2.Visible = false;
                            panelData2.Visible = false;

                            // Shown again because an earlier pass that found only a second unit
                            // may have hidden them, and the reset at the top of this method does
                            // not touch these two panels.
                            panelFile.Visible = true;
                            panelData.Visible = true;

                            panelData.Left = (panelInfo.Left + panelInfo.Width / 2) - panelData.Width / 2;
                            panelFile.Left = (panelDownload.Left + panelDownload.Width / 2) - panelFile.Width / 2;
                        }

                        // Second unit only: the first-unit panels are hidden. panelData2 and
                        // panelFile2 get the Left that the single layout gives panelData and
                        // panelFile, because the computation uses those panels' widths.
                        if (!ECU && TCM)
                        {
                            panelFile2.Visible = true;
                            panelData2.Visible = true;

                            panelFile.Visible = false;
                            panelData.Visible = false;

                            panelData2.Left = (panelInfo.Left + panelInfo.Width / 2) - panelData.Width / 2;
                            panelFile2.Left = (panelDownload.Left + panelDownload.Width / 2) - panelFile.Width / 2;
                        }

                        #region "Cycle that reads all sections"
                        // Second walk over every index entry, in index order. DATA and DATA_2 have
                        // no case here and pass through. SWPC and ORI sections are downloaded in
                        // full, while MOD and DIFF sections only have their description read.
                        // Later entries overwrite the same slot, so the last MOD or DIFF entry for
                        // a slot decides its text and whether saving is enabled.
                        for (int i = 0; i < U.INDEX.SectionList.Count; i++)
                        {
                            Byte Type = U.INDEX.SectionList.ElementAt(i).Type;
                            switch (Type)
                            {
                                #region "SEC_ID_SWPC"
                                // The SWPC block is parsed at the fixed SWPC_SIZE. Its FileLoaded
                                // value feeds the ORI presence test below.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_SWPC:
                                    {
                                        int TYPO_LENGTH = (int)U.INDEX.SectionList.ElementAt(i).Length;
                                        // buffer
                                        e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_SWPC, TYPO_LENGTH, ref M);
                                        if (e != 0) goto comm_error;
                                        // decompress buffer
                                        if (Compressed) { e = U.GenericDecompress(ref M); if (e != 0) goto comm_error; }
                                        // convert buffer
                                        U.BufferToSWPC(M, 0, PWGBACKUPDEFS.PWGSTRUCTURE.SWPC_SIZE, ref U.SWPC);
                                    }
                                    break;
                                #endregion
                                #region "SEC_ID_SWPC_2"
                                // Same as SWPC, but for the second unit, into U.SWPC_TCM.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_SWPC_2:
                                    {
                                        int TYPO_LENGTH = (int)U.INDEX.SectionList.ElementAt(i).Length;
                                        // buffer
                                        e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_SWPC_2, TYPO_LENGTH, ref M);
                                        if (e != 0) goto comm_error;
                                        // decompress buffer
                                        if (Compressed) { e = U.GenericDecompress(ref M); if (e != 0) goto comm_error; }
                                        // convert buffer
                                        U.BufferToSWPC(M, 0, PWGBACKUPDEFS.PWGSTRUCTURE.SWPC_SIZE, ref U.SWPC_TCM);
                                    }
                                    break;
                                #endregion
                                #region "SEC_ID_ORI"
                                // A full image download, so the status switches to IDS_READING.
                                // BufferToORI receives the whole decompressed length.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_ORI:
                                    {
                                        PWGGlobals.StaticGlobals.DisplayStatus("IDS_READING");

                                        int TYPO_LENGTH = (int)U.INDEX.SectionList.ElementAt(i).Length;
                                        // buffer
                                        e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_ORI, TYPO_LENGTH, ref M);
                                        if (e != 0) goto comm_error;
                                        // decompress buffer
                                        if (Compressed) { e = U.GenericDecompress(ref M); if (e != 0) goto comm_error; }
                                        // convert buffer
                                        U.BufferToORI(M, 0, (uint)M.Length, ref U.ORI);

                                        // With ori1 set, the original counts as present if Compare
                                        // returns false or FileLoaded is anything but 0xFF, so
                                        // only Compare true together with FileLoaded 0xFF marks it
                                        // missing. Without ori1, Present keeps what BufferToORI
                                        // set. U.SWPC reflects this backup's SWPC section only if
                                        // that entry came earlier in the index.
                                        if (ori1)
                                        {
                                            U.ORI.Present = (MD5Comp.Compare(M, U.DATA.MD5Area, U.DATA.CarData.OriMd5) == false) || (U.SWPC.Data.FileLoaded != 0xFF);
                                        }

                                        // The Present flag alone decides the ORI slot's text and
                                        // button, and buttonSaveORI_Click saves U.ORI.M as loaded
                                        // here.
                                        if (!U.ORI.Present)
                                        {
                                            textBoxDescORI.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
                                            buttonSaveORI.Enabled = false;
                                        }
                                        else
                                        {
                                            textBoxDescORI.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_PRESENT");
                                            buttonSaveORI.Enabled = true;
                                        }
                                    }
                                    break;
                                #endregion
                                #region "SEC_ID_ORI_2"
                                // Same handling as SEC_ID_ORI for the second unit, using
                                // DATA_TCM's MD5 data, SWPC_TCM and ori2.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_ORI_2:
                                    {
                                        PWGGlobals.StaticGlobals.DisplayStatus("IDS_READING");

                                        int TYPO_LENGTH = (int)U.INDEX.SectionList.ElementAt(i).Length;
                                        // buffer
                                        e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_ORI_2, TYPO_LENGTH, ref M);
                                        if (e != 0) goto comm_error;
                                        // decompress buffer
                                        if (Compressed) { e = U.GenericDecompress(ref M); if (e != 0) goto comm_error; }
                                        // convert buffer
                                        U.BufferToORI(M, 0, (uint)M.Length, ref U.ORI_TCM);
                                        if (ori2)
                                        {
                                            U.ORI_TCM.Present = (MD5Comp.Compare(M, U.DATA_TCM.MD5Area, U.DATA_TCM.CarData.OriMd5) == false) || (U.SWPC_TCM.Data.FileLoaded != 0xFF);
                                        }
                                        if (!U.ORI_TCM.Present)
                                        {
                                            textBoxDescORI2.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
                                            buttonSaveORI2.Enabled = false;
                                        }
                                        else
                                        {
                                            textBoxDescORI2.Text = PWGGlobals.StaticGlobals.LOC.GetString("IDS_PRESENT");
                                            buttonSaveORI2.Enabled = true;
                                        }
                                    }
                                    break;
                                #endregion
                                #region "SEC_ID_MOD1"
                                // For MOD sections only the description is read. The section
                                // itself is downloaded later by SaveModFile when the button is
                                // clicked. The plain and _ECU1 variants of a slot share one text
                                // box and one button.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1.Text = Description;
                                    buttonSaveMOD1.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD1_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1.Text = Description;
                                    buttonSaveMOD1.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2.Text = Description;
                                    buttonSaveMOD2.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD2_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2.Text = Description;
                                    buttonSaveMOD2.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD1_2"
                                // Second-unit MOD slots fill the text boxes and buttons ending in
                                // _2.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1_2.Text = Description;
                                    buttonSaveMOD1_2.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD1_ECU1_2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1_2.Text = Description;
                                    buttonSaveMOD1_2.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD2_2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2_2.Text = Description;
                                    buttonSaveMOD2_2.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD2_ECU1_2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_ECU1_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_ECU1_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2_2.Text = Description;
                                    buttonSaveMOD2_2.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD3"
                                // Slots 3 to 5 exist for the first unit only.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD3.Text = Description;
                                    buttonSaveMOD3.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD3_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD3.Text = Description;
                                    buttonSaveMOD3.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD4"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD4.Text = Description;
                                    buttonSaveMOD4.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD4_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD4.Text = Description;
                                    buttonSaveMOD4.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD5"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD5.Text = Description;
                                    buttonSaveMOD5.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_MOD5_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD5.Text = Description;
                                    buttonSaveMOD5.Enabled = true;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF1"
                                // DIFF sections put their description in the same slot as the
                                // matching MOD but disable its button. With MOD1 then DIFF1 in the
                                // index, slot 1 ends with DIFF1's text and saving off; with DIFF1
                                // then MOD1, saving stays on.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1.Text = Description;
                                    buttonSaveMOD1.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF1_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1.Text = Description;
                                    buttonSaveMOD1.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2.Text = Description;
                                    buttonSaveMOD2.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF2_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2.Text = Description;
                                    buttonSaveMOD2.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF1_2"
                                // Same rule for the second unit's slots.
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1_2.Text = Description;
                                    buttonSaveMOD1_2.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF1_ECU1_2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1_ECU1_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF1_ECU1_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD1_2.Text = Description;
                                    buttonSaveMOD1_2.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF2_2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2_2.Text = Description;
                                    buttonSaveMOD2_2.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF2_ECU1_2"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2_ECU1_2:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF2_ECU1_2, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD2_2.Text = Description;
                                    buttonSaveMOD2_2.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF3"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF3:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF3, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD3.Text = Description;
                                    buttonSaveMOD3.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF3_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF3_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF3_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD3.Text = Description;
                                    buttonSaveMOD3.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF4"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF4:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF4, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD4.Text = Description;
                                    buttonSaveMOD4.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF4_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF4_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF4_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD4.Text = Description;
                                    buttonSaveMOD4.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF5"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF5:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF5, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD5.Text = Description;
                                    buttonSaveMOD5.Enabled = false;
                                    break;
                                #endregion
                                #region "SEC_ID_DIFF5_ECU1"
                                case (byte)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF5_ECU1:
                                    e = PWGGlobals.StaticGlobals.PWGIII.Read_Description(0, (int)PWGBACKUPDEFS.SECTION_ID.SEC_ID_DIFF5_ECU1, ref Description);
                                    if (e != 0) goto comm_error;
                                    textBoxDescMOD5.Text = Description;
                                    buttonSaveMOD5.Enabled = false;
                                    break;
                                    #endregion
                            }
                        }
                        #endregion

                        //Call PWGBackupService to Upload "Statistics" IF Modifieds DISABLED (of a unit that is present)
                        if ((ECU && buttonSaveMOD1.Enabled == false && buttonSaveMOD2.Enabled == false && buttonSaveMOD3.Enabled == false && buttonSaveMOD4.Enabled == false && buttonSaveMOD5.Enabled == false)
                            || (TCM && buttonSaveMOD1_2.Enabled == false && buttonSaveMOD2_2.Enabled == false))
                        {
                            // Reached when a unit that is present has every one of its MOD save
                            // buttons disabled, e.g. a first unit whose slots held only DIFF
                            // entries or nothing. A MakeSignature failure shows the signature text
                            // as an error and ends the attempt with e reset to 0.
                            string signature = string.Empty;
                            e = PWGGlobals.StaticGlobals.MakeSignature(0, ref signature);
                            if (e != 0)
                            {
                                PWGGlobals.StaticGlobals.LOC.ErrorMessage(signature);
                                e = 0;
                                goto comm_error;
                            }

                            string strEcuID = "";

                            // When a second unit exists its ID is uploaded, even if only the first
                            // unit met the condition.
                            if (TCM)
                            {
                                strEcuID = U.DATAToEcuID(U.DATA_TCM);
                            }
                            else
                            {
                                strEcuID = U.DATAToEcuID(U.DATA);
                            }

                            // The owner ID of masterDevice is sent along with the ID string. The
                            // returned code lands in e, and the pass still goes on to completion.
                            e = PWGGlobals.StaticGlobals.PWGService.UploadStatistics(PWGGlobals.StaticGlobals.masterDevice.Info.OwnerID, strEcuID);
                        }

                        byte[] originalBytes = null;

                        string nome = string.Empty;
                        // A fetch from the service is offered only while it is connected and a
                        // unit has its ori flag set with its original missing. The first unit
                        // takes precedence: when both qualify, only the first unit's original is
                        // offered in this pass.
                        if ((((ori1 && (U.ORI.Present == false)) && PWGGlobals.StaticGlobals.PWGService.IsConnected()) ||
                           ((ori2 && (U.ORI_TCM.Present == false)) && PWGGlobals.StaticGlobals.PWGService.IsConnected())))
                        {
                            if ((ori1 && (U.ORI.Present == false)))
                            {
                                // The warning always comes first, then the question. Answering No
                                // just sets the ready status.
                                PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_LOAD_MANUALLY_ORI");
                                if (PWGGlobals.StaticGlobals.LOC.QuestionMessage("IDS_DOWNLOAD_ORI") == DialogResult.Yes)
                                {
                                    // SaveFileFromDataBank codes: 1 signature failure (shown
                                    // through ErrorText(1)), 2 extraction failure, 3 MD5 rejection
                                    // or refusal (it has already shown its own message), 4
                                    // download failure or unusable file name, 0 done.
                                    // originalBytes and nome are filled but not read afterwards in
                                    // this method.
                                    e = SaveFileFromDataBank(U.DATA, dataVR, ref U.SWPC, ref originalBytes, ref nome);
                                    switch (e)
                                    {
                                        case 1:
                                            PWGGlobals.StaticGlobals.LOC.ErrorMessage(PWGGlobals.StaticGlobals.PWGService.ErrorText(e));
                                            break;
                                        case 2:
                                            PWGGlobals.StaticGlobals.LOC.ErrorMessage("U_FILE_ERROR_DECOMPRESS");
                                            break;
                                        case 3:
                                            break;
                                        case 4:
                                            PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_FILE_NOT_FOUND");
                                            break;
                                        default:
                                            PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY");
                                            break;
                                    }
                                }
                                else { PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY"); }
                            }
                            else
                            {
                                PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_LOAD_MANUALLY_ORI");
                                if (PWGGlobals.StaticGlobals.LOC.QuestionMessage("IDS_DOWNLOAD_ORI") == DialogResult.Yes)
                                {
                                    // Same fetch for the second unit, with its DATA copy and
                                    // SWPC_TCM passed by ref.
                                    e = SaveFileFromDataBank(U.DATA_TCM, dataVR_TCM, ref U.SWPC_TCM, ref originalBytes, ref nome);
                                    switch (e)
                                    {
                                        case 1:
                                            PWGGlobals.StaticGlobals.LOC.ErrorMessage(PWGGlobals.StaticGlobals.PWGService.ErrorText(e));
                                            break;
                                        case 2:
                                            PWGGlobals.StaticGlobals.LOC.ErrorMessage("U_FILE_ERROR_DECOMPRESS");
                                            break;
                                        case 3:
                                            break;
                                        case 4:
                                            PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_FILE_NOT_FOUND");
                                            break;
                                        default:
                                            PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY");
                                            break;
                                    }
                                }
                                else { PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY"); }
                            }
                        }
                        else { PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY"); }

                        // Reaching this point means the pass succeeded, so comm_error below
                        // neither retries nor reports.
                        completed = true;
                    }
                }
            }
        // Every failed step lands here with completed false. A successful pass falls through with
        // completed true.
        comm_error:
            if (!completed)
            {
                // The early return for a retry skips the cleanup below. The wait cursor, marquee
                // and locked tree menu stay until an attempt finishes or gives up.
                retry += 1;
                if (retry < maxRetry)
                {
                    timerGetUniqueInfo.Enabled = true;
                    return;
                }
                else
                {
                    string errMessage = "";
                    // PWGIII_ERROR_DEVICE_EMPTY shows an IDS_DEVICE_EMPTY error box as well as the
                    // status. The other codes only set the status line, and the default one
                    // includes the numeric code.
                    switch (e)
                    {
                        case (int)PWGCOMMAND.PWGIIIResult.PWGIII_ERROR_DEVICE_EMPTY:
                            errMessage = PWGGlobals.StaticGlobals.LOC.GetString("U_FILE_NOTFOUND");
                            PWGGlobals.StaticGlobals.LOC.ErrorMessage("IDS_DEVICE_EMPTY");
                            break;
                        case (int)PWGCOMMAND.PWGIIIResult.PWGIII_ERROR_DECOMPRESSING:
                            errMessage = PWGGlobals.StaticGlobals.LOC.GetString("U_FILE_ERROR_DECOMPRESS");
                            break;
                        default:
                            errMessage = PWGGlobals.StaticGlobals.LOC.GetString("IDS_COMM_ERROR", e);
                            break;
                    }
                    PWGGlobals.StaticGlobals.DisplayStatus(errMessage);
                }
            }
            this.Cursor = Cursors.Default;

            // Replaces the marquee started in DownloadForm_Shown with an empty continuous bar.
            progressBarInfo.Style = ProgressBarStyle.Continuous;
            progressBarInfo.Value = 0;

            // Unlocks the tree menu disabled in DownloadForm_Shown.
            PWGGlobals.StaticGlobals.ResetTreeMenu();
        }       

        /// <summary>
        /// Saves the first unit's original bytes from U.ORI.M as an .ori file named after that
        /// unit's CAL description.
        /// </summary>
        private void buttonSaveORI_Click(object sender, EventArgs e)
        {
            bool isECU = true;
            SaveFile(U.ORI.M.ToArray(), true, isECU);
            PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY");
        }

        /// <summary>
        /// Second-unit version, using U.ORI_TCM and DATA_TCM's CAL description.
        /// </summary>
        private void buttonSaveORI2_Click(object sender, EventArgs e)
        {
            bool isECU = false;
            SaveFile(U.ORI_TCM.M.ToArray(), true, isECU);
            PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY");
        }

        /// <summary>
        /// Writes Data first and checks the checksum afterwards. A checksum warning therefore never
        /// prevents or removes the saved file. DefaultName true means an original: it is named
        /// after the unit's CAL description and saved as .ori. Otherwise the default extension is
        /// .bin.
        /// </summary>
        private void SaveFile(byte[] Data, bool DefaultName, bool EcuMotore)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            string fileName = "";

            // EcuMotore picks which unit's CAL description and, after writing, which unit's
            // checksum data are used.
            if (DefaultName == true)
            {
                if (EcuMotore == true)
                {
                    fileName = U.DATA.CarData.ECUDesc.CAL.Description;
                }
                else
                {
                    fileName = U.DATA_TCM.CarData.ECUDesc.CAL.Description;
                }

                // "Sanitize" the name - remove forbidden characters
                Regex regex = new Regex("[\\\\/:*?\"<>|]");
                // Each of \ / : * ? " < > | becomes an underscore, e.g. a CAL description AB/12:3
                // gives AB_12_3.
                fileName = regex.Replace(fileName, "_");

                dlg.FileName = fileName;
                dlg.Filter = "Ori file (*.ori)| *.ori";
                dlg.DefaultExt = ".ori";

            }
            else
            {
                // Modified images from SaveModFile take this branch and get no suggested name.
                dlg.Filter = "Binary file (*.bin)| *.bin";
                dlg.DefaultExt = ".bin";
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // File.WriteAllBytes replaces any existing file. A cancelled dialog writes nothing
                // and skips the checksum test.
                File.WriteAllBytes(dlg.FileName, Data);

                if (EcuMotore == true)
                {
                    // A CksCode of 0 skips every check. With bit 27 of PrtFlags set, no checksum
                    // is computed, and IDS_FILE_CKS_NOT_TESTED appears only if bit 26 is clear.
                    // Otherwise CalcolaChecksum runs with the saved bytes and the unit's original
                    // buffer, and a negative result shows IDS_FILE_CKS_WRONG with the file name.
                    if (U.DATA.CarData.CksCode != 0)
                    {
                        if ((PWGGlobals.StaticGlobals.Common.BitValue(U.DATA.CarData.PrtFlags, 27)))
                        {
                            if ((PWGGlobals.StaticGlobals.Common.BitValue(U.DATA.CarData.PrtFlags, 26)) == false)
                            {
                                PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_NOT_TESTED");
                            }
                        }
                        else if (PWGChecksum.CalcolaChecksum((int)U.DATA.CarData.CksCode, Data, U.ORI.M.GetBuffer(), Data.Length, true) < 0)
                        {
                            PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_WRONG", Path.GetFileName(dlg.FileName));
                        }
                    }
                }
                else
                {
                    // Same test for the second unit, using DATA_TCM's flags and the ORI_TCM
                    // buffer.
                    if (U.DATA_TCM.CarData.CksCode != 0)
                    {

                        if ((PWGGlobals.StaticGlobals.Common.BitValue(U.DATA_TCM.CarData.PrtFlags, 27)))
                        {
                            if ((PWGGlobals.StaticGlobals.Common.BitValue(U.DATA_TCM.CarData.PrtFlags, 26)) == false)
                            {
                                PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_NOT_TESTED");
                            }
                        }
                        else if (PWGChecksum.CalcolaChecksum((int)U.DATA_TCM.CarData.CksCode, Data, U.ORI_TCM.M.GetBuffer(), Data.Length, true) < 0)
                        {
                            PWGGlobals.StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_WRONG", Path.GetFileName(dlg.FileName));
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// MOD1 to MOD5 belong to the first unit, MOD1_2 and MOD2_2 to the second. isECU picks
        /// which unit's original and DATA SaveModFile and SaveFile use.
        /// </summary>
        private void buttonSaveMOD1_Click(object sender, EventArgs e)
        {
            bool isECU = true;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1, isECU);
        }

        private void buttonSaveMOD2_Click(object sender, EventArgs e)
        {
            bool isECU = true;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2, isECU);
        }

        private void buttonSaveMOD1_2_Click(object sender, EventArgs e)
        {
            bool isECU = false;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_2, isECU);
        }

        private void buttonSaveMOD2_2_Click(object sender, EventArgs e)
        {
            bool isECU = false;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_2, isECU);
        }

        private void buttonSaveMOD3_Click(object sender, EventArgs e)
        {
            bool isECU = true;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3, isECU);
        }
        private void buttonSaveMOD4_Click(object sender, EventArgs e)
        {
            bool isECU = true;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4, isECU);
        }
        private void buttonSaveMOD5_Click(object sender, EventArgs e)
        {
            bool isECU = true;
            SaveModFile(PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5, isECU);
        }

        /// <summary>
        /// Produces a modified image and saves it as .bin. If the backup holds the plain MOD
        /// section, that section is downloaded. If its size is 0, the matching _ECU1 section is
        /// downloaded and applied to the unit's original, which must then have a nonzero size. The
        /// result is also kept in the matching MOD and DIFF fields of U. Download or decompression
        /// failures show IDS_COMM_ERROR with the code.
        /// </summary>
        private void SaveModFile(PWGBACKUPDEFS.SECTION_ID modSectionID, bool EcuMotore)
        {
            Int32 e = 0;
            Int32 TYPO_LENGTH;
            PWGBACKUPDEFS.SECTION_ID typo_MOD;
            byte[] M = null;
            PWGBACKUPDEFS.SECTION_ID typo_DIFF;

            // Default fallback for IDs the switch below does not list. All seven IDs the buttons
            // pass are listed there, so this value is always replaced for them.
            if (EcuMotore == true)
            {
                typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1;
            }
            else
            {
                typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1_2;
            }

            PWGBACKUPDEFS.s_MOD Mod = new PWGBACKUPDEFS.s_MOD();
            PWGBACKUPDEFS.s_DIFF Diff = new PWGBACKUPDEFS.s_DIFF();

            // Maps each MOD slot to its _ECU1 section, e.g. SEC_ID_MOD3 to SEC_ID_MOD3_ECU1 and
            // SEC_ID_MOD2_2 to SEC_ID_MOD2_ECU1_2.
            switch (modSectionID)
            {
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1;
                    break;
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_ECU1;
                    break;
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3_ECU1;
                    break;
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4_ECU1;
                    break;
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5_ECU1;
                    break;
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_2:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_ECU1_2;
                    break;
                case PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_2:
                    typo_DIFF = PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_ECU1_2;
                    break;
            }

            // section to download as backup modified
            typo_MOD = modSectionID;
            // length
            TYPO_LENGTH = U.SectionSize(modSectionID);
            // Size 0 means the slot has no plain MOD section. The _ECU1 section only becomes an
            // image together with the original, so the unit's ORI size is checked first.
            if (TYPO_LENGTH == 0)
            {
                if (EcuMotore == true)
                {
                    if (U.SectionSize(PWGBACKUPDEFS.SECTION_ID.SEC_ID_ORI) == 0)
                    {
                        PWGGlobals.StaticGlobals.LOC.ErrorMessage("DEBUG ERROR MESSAGE");
                        return;
                    }
                    else
                    {
                        // section to download as backup differences
                        typo_MOD = typo_DIFF;
                        // The fallback section's size is not checked again; it goes straight to
                        // DownloadSection.
                        TYPO_LENGTH = U.SectionSize(typo_MOD);
                    }
                }
                else
                {
                    if (U.SectionSize(PWGBACKUPDEFS.SECTION_ID.SEC_ID_ORI_2) == 0)
                    {
                        PWGGlobals.StaticGlobals.LOC.ErrorMessage("DEBUG ERROR MESSAGE");
                        return;
                    }
                    else
                    {
                        // section to download as backup differences
                        typo_MOD = typo_DIFF;
                        TYPO_LENGTH = U.SectionSize(typo_MOD);
                    }
                }
            }

            // Set before the download. Success ends with IDS_READY, while failure leaves this
            // status behind the error box.
            PWGGlobals.StaticGlobals.DisplayStatus("IDS_PLEASE_WAIT");

            // buffer MOD buffer
            e = PWGGlobals.StaticGlobals.PWGIII.DownloadSection(0, (int)typo_MOD, TYPO_LENGTH, ref M);
            if (e == 0)
            {
                // decompress buffer
                if (Compressed)
                {
                    // Compressed backups need DecompressDiff for the _ECU1 form and DecompressMod
                    // for the plain form. Uncompressed ones leave e at 0 and M as downloaded.
                    if (typo_MOD == typo_DIFF) e = U.DecompressDiff(ref M);
                    else e = U.DecompressMod(ref M);
                }

                // buffer diff checksum
                if (e == 0)
                {
                    // transform buffer
                    if (typo_MOD == typo_DIFF)
                    {
                        // The _ECU1 form is parsed as a DIFF and applied to the unit's original in
                        // U.ORI or U.ORI_TCM to fill Mod. The plain form is parsed straight into
                        // Mod, leaving Diff empty.
                        U.BufferToDIFF(M, 0, (uint)M.Length, ref Diff);

                        if (EcuMotore == true)
                        {
                            U.ApplyDiff(U.ORI, ref Mod, ref Diff);
                        }
                        else
                        {
                            U.ApplyDiff(U.ORI_TCM, ref Mod, ref Diff);
                        }
                    }
                    else
                    {
                        U.BufferToMOD(M, 0, (uint)M.Length, ref Mod);
                    }

                    // save file
                    SaveFile(Mod.M.ToArray(), false, EcuMotore);

                    // save mod file on backupdevice
                    if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1))
                    {
                        // Mod and Diff are stored after the file dialog has closed, whether or not
                        // the user saved a file.
                        U.MOD1 = Mod;
                        U.DIFF1 = Diff;
                    }
                    else if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2))
                    {
                        U.MOD2 = Mod;
                        U.DIFF2 = Diff;
                    }
                    else if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD3))
                    {
                        U.MOD3 = Mod;
                        U.DIFF3 = Diff;
                    }
                    else if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD4))
                    {
                        U.MOD4 = Mod;
                        U.DIFF4 = Diff;
                    }
                    else if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD5))
                    {
                        U.MOD5 = Mod;
                        U.DIFF5 = Diff;
                    }
                    else if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD1_2))
                    {
                        U.MOD1_TCM = Mod;
                        U.DIFF1_TCM = Diff;
                    }
                    else if ((modSectionID == PWGBACKUPDEFS.SECTION_ID.SEC_ID_MOD2_2))
                    {
                        U.MOD2_TCM = Mod;
                        U.DIFF2_TCM = Diff;
                    }
                    PWGGlobals.StaticGlobals.DisplayStatus("IDS_READY");
                    return;
                }
            }
            // Reached only when the download or the decompression returned nonzero; e holds that
            // code.
            PWGGlobals.StaticGlobals.LOC.ErrorMessage("IDS_COMM_ERROR", e);
        }

        /// <summary>
        /// Fetches a unit's missing original from the remote service, checks it against the unit's
        /// MD5 data, offers to save it and returns it through Original and FileName. Return codes:
        /// 0 done, 1 signature failure, 2 extraction failure, 3 rejected by the MD5 check or by the
        /// user, 4 download failure or a zip name outside the temporary folder. Work files go to a
        /// tmp folder under UpdateDir, which is deleted only on a 0 return.
        /// </summary>
        private int SaveFileFromDataBank(PWGBACKUPDEFS.s_DATA bufferData, byte[] DataVR, ref PWGBACKUPDEFS.s_SWPC bufferSwpc, ref byte[] Original, ref string FileName)
        {
            int e = 0;
            byte[] downloaded = null;

            string signature = string.Empty;
            // The signature value itself is not used below; only a nonzero result, which returns
            // 1, matters here.
            e = PWGGlobals.StaticGlobals.MakeSignature(0, ref signature);
            if (e != 0) return 1;

            // The name sent to the service is the CAL description, or the SW description when CAL
            // is null or empty.
            string nomeOri = (!string.IsNullOrEmpty(bufferData.CarData.ECUDesc.CAL.Description)) ? bufferData.CarData.ECUDesc.CAL.Description : bufferData.CarData.ECUDesc.SW.Description;
            string nomeZip = "";
            string nomeFinale = "";
            string nomeDialogSave = "";

            // Protocols in this list are looked up by the DATA bytes rather than by name.
            if ((bufferData.CarData.PWG_Protocol == 99)
                || (bufferData.CarData.PWG_Protocol == 268)
                || (bufferData.CarData.PWG_Protocol == 100)
                || (bufferData.CarData.PWG_Protocol == 103)
                || (bufferData.CarData.PWG_Protocol == 104)
                || (bufferData.CarData.PWG_Protocol == 105)
                || (bufferData.CarData.PWG_Protocol == 107)
                || (bufferData.CarData.PWG_Protocol == 140)
                || (bufferData.CarData.PWG_Protocol == 170)
                || (bufferData.CarData.PWG_Protocol == 187)
                || (bufferData.CarData.PWG_Protocol == 203)
                || (bufferData.CarData.PWG_Protocol == 108)
                || (bufferData.CarData.PWG_Protocol == 109)
                || (bufferData.CarData.PWG_Protocol == 110)
                || (bufferData.CarData.PWG_Protocol == 111)
                || (bufferData.CarData.PWG_Protocol == 112)
                || (bufferData.CarData.PWG_Protocol == 113)
                || (bufferData.CarData.PWG_Protocol == 114)
                || (bufferData.CarData.PWG_Protocol == 115)
                || (bufferData.CarData.PWG_Protocol == 151)
                || (bufferData.CarData.PWG_Protocol == 213)
                || (bufferData.CarData.PWG_Protocol == 220)
                || (bufferData.CarData.PWG_Protocol == 155)
                || (bufferData.CarData.PWG_Protocol == 231)
                || (bufferData.CarData.PWG_Protocol == 224)
                || (bufferData.CarData.PWG_Protocol == 173)
                || (bufferData.CarData.PWG_Protocol == 179)
                || (bufferData.CarData.PWG_Protocol == 195)
                || (bufferData.CarData.PWG_Protocol == 180)
                || (bufferData.CarData.PWG_Protocol == 182)
                || (bufferData.CarData.PWG_Protocol == 185)
                || (bufferData.CarData.PWG_Protocol == 199)
                || (bufferData.CarData.PWG_Protocol == 209)
                || (bufferData.CarData.PWG_Protocol == 217)
                || (bufferData.CarData.PWG_Protocol == 226)
                || (bufferData.CarData.PWG_Protocol == 202)
                || (bufferData.CarData.PWG_Protocol == 206)
                || (bufferData.CarData.PWG_Protocol == 201)
                || (bufferData.CarData.PWG_Protocol == 221)
                || (bufferData.CarData.PWG_Protocol == 139)
                || (bufferData.CarData.PWG_Protocol == 44)
                || (bufferData.CarData.PWG_Protocol == 259)
                || (bufferData.CarData.PWG_Protocol == 260)
                || (bufferData.CarData.PWG_Protocol == 119)
                || (bufferData.CarData.PWG_Protocol == 188)
                || (bufferData.CarData.PWG_Protocol == 6)
                || (bufferData.CarData.PWG_Protocol == 131)
                || (bufferData.CarData.PWG_Protocol == 236)
                || (bufferData.CarData.PWG_Protocol == 196)
                || (bufferData.CarData.PWG_Protocol == 256)
                || (bufferData.CarData.PWG_Protocol == 257)
                || (bufferData.CarData.PWG_Protocol == 258)
                || (bufferData.CarData.PWG_Protocol == 261)
                || (bufferData.CarData.PWG_Protocol == 269)
                || (bufferData.CarData.PWG_Protocol == 270)
                || (bufferData.CarData.PWG_Protocol == 272)
                || (bufferData.CarData.PWG_Protocol == 273)
                || (bufferData.CarData.PWG_Protocol == 275)
                || (bufferData.CarData.PWG_Protocol == 149))
            {
                // download the file by VR identification
                e = PWGGlobals.StaticGlobals.PWGService.DownloadOriFileVR(PWGGlobals.StaticGlobals.masterDevice.Info.OwnerID, DataVR, ref downloaded, ref nomeFinale);
                // DownloadOriFileVR reports success with 1 and gives the zip name in nomeFinale.
                // Here 1 becomes 0 and 0 becomes 2, so any result other than 1 returns 4 below.
                // nomeDialogSave stays empty on this path, so the suggested save name has no
                // extension.
                if (e == 1)
                {
                    nomeZip = nomeFinale;
                    e = 0;
                }
                else if (e == 0)
                {
                    e = 2;
                }
            }
            else
            {
                // By-name path: a CAL description ABC gives the zip name ABC.zip and the suggested
                // save name ABC.ori. Any nonzero result returns 4.
                e = PWGGlobals.StaticGlobals.PWGService.DownloadOriFile(nomeOri, PWGGlobals.StaticGlobals.masterDevice.Info.OwnerID, ref downloaded);
                nomeZip = nomeOri + ".zip";
                nomeDialogSave = nomeOri + ".ori";
            }

            if (e != 0) return 4;

            // Created when missing. The whole folder is deleted at the end of a successful run.
            string folder = Path.Combine(PWGGlobals.StaticGlobals.UpdateDir, "tmp");
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

            string fileZip = Path.Combine(folder, nomeZip);
            // The resolved zip path must lie inside the tmp folder. folderFull ends with a
            // separator, so a sibling such as tmpX does not pass as a prefix. A name like ..\x.zip
            // resolves outside and returns 4 before anything is written.
            string folderFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(fileZip).StartsWith(folderFull, StringComparison.OrdinalIgnoreCase)) return 4;
            // FileMode.Create overwrites a zip left by an earlier run with the same name.
            FileStream fs = new FileStream(fileZip, FileMode.Create, FileAccess.Write);
            fs.Write(downloaded, 0, downloaded.Length);
            fs.Close();

            SaveFileDialog dlg = new SaveFileDialog();
            MemoryStream outputStream = null;
            Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(fileZip);

            // Each entry is extracted into a fresh MemoryStream, so after the loop outputStream
            // holds the last entry only. A negative ExtractZipEntry result disposes the archive
            // and returns 2.
            foreach (ZipEntry zipEntry in zip)
            {
                outputStream = new MemoryStream();
                e = PWGGlobals.StaticGlobals.Common.ExtractZipEntry(zip, zipEntry.FileName, outputStream);
                // Returning here leaves the temporary folder in place.
                if (e < 0) { zip.Dispose(); return 2; }
            }
            zip.Dispose();

            // A true Compare rejects the file with code 3 unless every OriMd5 byte is 0xAF. In
            // that case the user is asked IDS_MD5_DISABLED, and Yes sets
            // bufferSwpc.Data.FileLoaded to 1 through the ref parameter (U.SWPC or U.SWPC_TCM for
            // the callers here) before continuing.
            if (MD5Comp.Compare(outputStream.ToArray(), bufferData.MD5Area, bufferData.CarData.OriMd5))
            {
                if ((bufferData.CarData.OriMd5.All(x => x.Equals(0xAF))))
                {
                    if (PWGGlobals.StaticGlobals.LOC.QuestionMessage("IDS_MD5_DISABLED") == DialogResult.No)
                    {
                        return 3;
                    }
                    else
                    {
                        bufferSwpc.Data.FileLoaded = 1;
                    }
                }
                else
                {
                    PWGGlobals.StaticGlobals.LOC.ErrorMessage("IDS_ORI_FILE_WRONG");
                    return 3;
                }
            }

            // Keeps the zip's base name and takes only the extension of nomeDialogSave, e.g.
            // ABC.zip with ABC.ori gives ABC.ori.
            dlg.FileName = Path.GetFileNameWithoutExtension(fileZip) + Path.GetExtension(nomeDialogSave);

            // Cancelling skips writing, but the bytes are still returned in Original and the
            // method still returns 0.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                FileStream fs2 = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write);
                fs2.Write(outputStream.ToArray(), 0, outputStream.ToArray().Length);
                fs2.Close();
            }

            // Original gets its own array of the extracted bytes, and FileName only the name part
            // of the dialog's path.
            Original = new byte[outputStream.ToArray().Length];
            Array.Copy(outputStream.ToArray(), 0, Original, 0, outputStream.ToArray().Length);
            FileName = Path.GetFileName(dlg.FileName);

            // Removing the tmp folder recursively also removes the zip written above.
            Directory.Delete(folder, true);
            return 0;
        }

        /// <summary>
        /// Disposes the designer components, then the parsed backup U, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            U.Dispose();
            base.Dispose(disposing);
        }
    }
}
