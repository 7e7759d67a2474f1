/*
 * Lets the user inspect the car data stored in a PWGiii unit and rebuild what the unit holds: an
 * original (ORI) image and up to five modified files for the ECM unit, and an ORI and two modified
 * files for an optional TCM unit, linked by an ECM-to-TCM association table. Showing the form arms
 * a one-shot timer whose tick runs DownloadUniqueInfo. That method opens a session, reads the
 * header index and fills the shared PWGSTRUCTURE in U, and the text boxes, from each section
 * found. The browse and delete handlers then edit U and the per-slot FromDb and IsDiff flags,
 * checking each new file's size, file ID and checksum. EncodeButton_Click validates the form,
 * clears the stored sections apart from the data, reserved and description ones, and writes U back
 * section by section, compressing when the header marked the unit as compressed.
 */
using PWGGlobals;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using PWGCOMMAND;
using PWGBACKUPDEFS;
using PWGCHECKSUM;
using MD5COMPUTE;
using CommonResources;
using Ionic.Zip;


namespace RalriTec
{
	/**
	* \ingroup GUI
	* \defgroup GUI_PWGiii PWGiii
	* \{
	* \class UploadForm
	* \brief Upload form for PWGiii.
	*/
	public partial class UploadForm : Form
	{
		#region Private members
		private MODSECTION[] AllModSection = new MODSECTION[5];
		/// <summary>
		/// Counts the DownloadUniqueInfo attempts that ended at MY_EXIT; nothing in this form
		/// resets it, so it counts across the whole life of the form instance.
		/// </summary>
		private int retry = 0;
		/// <summary>
		/// Attempt limit checked by the pre-increment at MY_EXIT: failures one and two re-arm the
		/// timer, and the third reports the error.
		/// </summary>
		private const int maxRetry = 3;
        /// <summary>
        /// Set by DownloadUniqueInfo from the header word. When true, each section read is
        /// decompressed and each section written in EncodeButton_Click is compressed with the
        /// matching routine (Generic, Mod or Diff), so reads and writes rely on the same flag.
        /// </summary>
        private bool Compressed = false;
        /// <summary>
        /// Per-slot flags for the five ECM slots and the two TCM slots. FromDb is set when the unit
        /// holds only a description section for the slot (read with Read_Description), and IsDiff
        /// when that description is of the DIFFDESC kind. The delete handlers use the pair to
        /// choose which description section to clear on the unit, and set both back to false after
        /// a successful clear.
        /// </summary>
        private bool MOD1FromDb = false;
        private bool MOD1IsDiff = false;
        private bool MOD2FromDb = false;
        private bool MOD2IsDiff = false;
        private bool MOD3FromDb = false;
        private bool MOD3IsDiff = false;
        private bool MOD4FromDb = false;
        private bool MOD4IsDiff = false;
        private bool MOD5FromDb = false;
        private bool MOD5IsDiff = false;
        private bool MOD1_2FromDb = false;
        private bool MOD1_2IsDiff = false;
        private bool MOD2_2FromDb = false;
        private bool MOD2_2IsDiff = false;

        /// <summary>
        /// Values written to U.ASSOCIATE.TipoGestione in EncodeButton_Click: TcmManual when
        /// checkBoxAssocia is checked, TcmAutomatic otherwise. Only the automatic case fills
        /// association entries.
        /// </summary>
        byte TcmAutomatic = 0x80;
        byte TcmManual = 0xC0;

        /// <summary>
        /// Shared working copy of the sections (INDEX, DATA, SWPC, ORI, MODn, DIFFn, their TCM
        /// twins and ASSOCIATE). The read, browse, delete and upload code all change it in place,
        /// and the designer's Dispose disposes it together with the form.
        /// </summary>
        PWGBACKUPDEFS.PWGSTRUCTURE U = new PWGBACKUPDEFS.PWGSTRUCTURE();
        /// <summary>
        /// Checksum engine built with the DLL subfolder of the executable's directory.
        /// CalcolaChecksum is called with a final false for ORI files and with a final true for mod
        /// files.
        /// </summary>
        PWGCHECKSUM.CKS SYRIMEXChecksum = new PWGCHECKSUM.CKS(Path.GetDirectoryName(Application.ExecutablePath) + @"\DLL\");
        /// <summary>
        /// Compare matches a buffer's MD5 areas against the OriMd5 stored in a DATA section.
        /// Calculate fills the ECM and TCM hashes of association entries.
        /// </summary>
        MD5Comp MD5Comp = new MD5Comp();
        /// <summary>
        /// Supplies the byte-order step for the header word test and the version strings shown for
        /// HW, FW and protocol.
        /// </summary>
        ConvertValue CNV = new ConvertValue();
		#endregion

		public UploadForm()
		{
			InitializeComponent();
		}

		private void UploadForm_Shown(object sender, EventArgs e)
		{
			// Runs when the form first appears. It fills the host, themes the four panel and title
			// pairs, and disables the tree menu and the upload button. It hides the second-unit,
			// association and caption controls, then arms the timer so the unit is read after the
			// form has painted. DownloadUniqueInfo repeats the same hide-and-center block on each
			// attempt.
			Dock = DockStyle.Fill;

			PWGGlobals.StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>
            {
                { new StaticGlobals.s_PANEL(this, labelTitle) },
                { new StaticGlobals.s_PANEL(panelInfo, labelInfo) },
                { new StaticGlobals.s_PANEL(panelComponents, labelComponents) },
                { new StaticGlobals.s_PANEL(panelCompress, labelCompress) }
            });

			panelInfo.Focus();

			// prepare status bar
			progressBarInfo.MarqueeAnimationSpeed = 50;
			// The marquee keeps moving while the unit is read; the MY_EXIT4 cleanup in
			// DownloadUniqueInfo switches the bar back to Continuous with value 0.
			progressBarInfo.Style = ProgressBarStyle.Marquee;

			// deactivate compress button
			EncodeButton.Enabled = false;

			// disable the menu 
			PWGGlobals.StaticGlobals.DisableTreeMenu();

			// hide the second unit panels
			panelFile2.Visible = false;
            panelFile2.Enabled = false;
            panelAssocia.Visible = false;
            panelAssocia.Enabled = false;
            panelData2.Visible = false;
			panelData2.Enabled = false;
			
			labelData.Enabled   = false;
			labelData.Visible   = false;

			labelData2.Enabled  = false;
			labelData2.Visible  = false;

			labelFile.Enabled   = false;
			labelFile.Visible   = false;

            labelFile2.Enabled  = false;
            labelFile2.Visible  = false;

			
			// The association combos start disabled and empty. During the read, ComboBoxAddItem
			// fills them from the TCM mod descriptions once an ASSOCIATE section has been loaded.
			comboBoxAssociaFile1.Enabled = false;
			comboBoxAssociaFile2.Enabled = false;
			comboBoxAssociaFile3.Enabled = false;
			comboBoxAssociaFile4.Enabled = false;
			comboBoxAssociaFile5.Enabled = false;

			comboBoxAssociaFile1.Items.Clear();
			comboBoxAssociaFile2.Items.Clear();
			comboBoxAssociaFile3.Items.Clear();
			comboBoxAssociaFile4.Items.Clear();
			comboBoxAssociaFile5.Items.Clear();

			panelAssocia.Enabled = false;

			// Centers panelData in panelInfo and panelFile in panelComponents. Example:
			// panelInfo.Left 0, Width 800 and panelData.Width 300 give 0 + 400 - 150 = 250.
			panelData.Left  = panelInfo.Left  + panelInfo.Width/2  - panelData.Width/2;
			panelFile.Left  = panelComponents.Left + panelComponents.Width/2 - panelFile.Width/2;

			//
			// ===> Load the original car data
			// Call this function in the application idle time.
			//
			timerGetUniqueInfo.Enabled = true; // DownloadUniqueInfo()
		}

		// Windows message: special managment for USB vendor command
		protected override void WndProc(ref Message m)
		{
			// Message 0x8001 is passed, together with progressBarUpload, to
			// StaticGlobals.Common.ProgressMessage. Every message, this one included, still goes
			// on to base.WndProc.
			if (m.Msg == 0x8001)
			{
				StaticGlobals.Common.ProgressMessage(m, progressBarUpload);
			}

			base.WndProc(ref m);
		}

		// ================= Download Car info ===========================
		private void timerGetUniqueInfo_Tick(object sender, EventArgs e)
		{
			// Disabling the timer first makes each tick a single call. The retry path at MY_EXIT
			// re-enables it, so the next attempt runs one interval later (1000 ms, as set in the
			// designer).
			timerGetUniqueInfo.Enabled = false;
			DownloadUniqueInfo();
		}

		/// <summary>
		/// Reads the unit and rebuilds U and the form from it, and the order of steps matters. The
		/// header decides Compressed. The ECM DATA, SWPC and ORI sections are read before the
		/// section loop, and so are the TCM DATA, SWPC, ASSOCIATE and ORI, so that DIFF sections in
		/// the loop can be expanded against U.ORI or U.ORI_TCM. Control leaves through the labels
		/// at the bottom. Every path except the retry return ends in MY_EXIT4, which restores the
		/// cursor, the progress bar and the tree menu.
		/// </summary>
		private void DownloadUniqueInfo()
		{
            int		r;

			// mBuffer carries ECM sections and mBuffer2 carries TCM sections. Each DownloadSection
			// call replaces the buffer, so the DATA bytes are copied into PrtData and PrtDataTcm
			// before the next read; those copies feed SaveFileFromDataBank at the end.
			byte[]	mBuffer   = null;
            byte[]  mBuffer2  = null;
            bool _dataPresence_ECU = false;
            // The _IsSetDiff flags come from DBDIFFID[5] of each DATA section. They decide whether
            // ORI presence is recomputed from the MD5 check and whether the service download of a
            // missing ORI is offered at the end.
            bool _IsSetDiff_ECU = false;
            bool _IsSetDiff_TCM = false;
            bool _dataPresence_TCM = false;
            byte[] PrtData = null, PrtDataTcm = null;
			

			// Repeats the initial hide-and-clear so that a retried attempt starts from the same
			// empty layout, with no combo items left from the failed one.
			panelFile2.Visible = false;
            panelFile2.Enabled = false;
            panelAssocia.Visible = false;
            panelAssocia.Enabled = false;
            panelData2.Visible = false;
			panelData2.Enabled = false;

			labelData.Enabled   = false;
			labelData.Visible   = false;

			labelData2.Enabled  = false;
			labelData2.Visible	= false;

			labelFile.Enabled   = false;
			labelFile.Visible   = false;

            labelFile2.Enabled  = false;
            labelFile2.Visible  = false;
		
			comboBoxAssociaFile1.Enabled = false;
			comboBoxAssociaFile2.Enabled = false;
			comboBoxAssociaFile3.Enabled = false;
			comboBoxAssociaFile4.Enabled = false;
			comboBoxAssociaFile5.Enabled = false;

			comboBoxAssociaFile1.Items.Clear();
			comboBoxAssociaFile2.Items.Clear();
			comboBoxAssociaFile3.Items.Clear();
			comboBoxAssociaFile4.Items.Clear();
			comboBoxAssociaFile5.Items.Clear();

			panelAssocia.Enabled = false;

			panelData.Left  = panelInfo.Left  + panelInfo.Width/2  - panelData.Width/2;
			panelFile.Left  = panelComponents.Left + panelComponents.Width/2 - panelFile.Width/2;

			// Status text and wait cursor stay up until the MY_EXIT4 cleanup restores the default
			// cursor.
			StaticGlobals.DisplayStatus("IDS_PLEASE_WAIT");
			Cursor = Cursors.WaitCursor;

			string strDesc = "";

			// textbox description
			textBoxDescORI.Text	= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			// Every slot starts as "not present" with its delete button off. The ORI checks and
			// the section loop below overwrite the slots the unit actually holds.
			textBoxDescMOD1.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD3.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD4.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD5.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			// delete button
			buttonAnnullaMOD1.Enabled	= false;
			buttonAnnullaMOD2.Enabled	= false;
			buttonAnnullaMOD3.Enabled	= false;
			buttonAnnullaMOD4.Enabled	= false;
			buttonAnnullaMOD5.Enabled	= false;

            // textbox description TCM
            textBoxDescORI2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD1_2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            textBoxDescMOD2_2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            // delete button TCM
            buttonAnnullaMOD1_2.Enabled = false;
            buttonAnnullaMOD2_2.Enabled = false;

			// Show status
			Application.DoEvents();

			// open invisible session
			r = StaticGlobals.PWGIII.Open_Unique(0);

			// Application.DoEvents just above lets the reset text and the wait cursor paint before
			// the blocking calls. A non-zero result from Open_Unique skips all reading and lands
			// at MY_EXIT, where it counts as one attempt.
			if(r == 0)
			{
                // ==== DownloadUniqueInfo, Header ====
                r = StaticGlobals.PWGIII.Read_Header(0, ref mBuffer);
                // A failed header read also falls to MY_EXIT and is retried like a failed open.
                if(r == 0)
                {
                    // The 16-bit word at byte offset 14 of the header is passed through
                    // CNV.ReverseUInt16 and compared with 0x200. A result of 0x0200 or 0x0301 sets
                    // Compressed for every later read and write; 0x01FF leaves the flag as it was.
                    if (CNV.ReverseUInt16(BitConverter.ToUInt16(mBuffer, 14)) >= 0x200)
                        Compressed = true;

                    // Buffer to Header
                    U.BufferToINDEX(mBuffer, 0, ref U.INDEX);

                    // Looks for an ECM_DATA entry in the index. Without one, the whole ECM block
                    // is skipped and the ECM panels keep their "not present" state.
                    foreach (s_INDEX_ENTRY tmpEntry in U.INDEX.SectionList)
                    {
                        if (tmpEntry.Type == (byte)SECTION_ID.ECM_DATA)//ECM
                        {
                            _dataPresence_ECU = true;
                            break;
                        }
                    }

                    if (_dataPresence_ECU)
                    {
                        // The Length of the ECM_DATA index entry is the byte count requested from
                        // DownloadSection; the scan above ensures First finds the entry.
                        int DataSize = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.ECM_DATA)).Length;

                        // ==== DownloadUniqueInfo, CarData ====
                        r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.ECM_DATA, DataSize, ref mBuffer);
                        // An ECM read failure jumps to MY_EXIT, which re-arms the timer until
                        // maxRetry attempts have failed.
                        if (r != 0) goto MY_EXIT;

                        if (Compressed)
                        {
                            r = U.GenericDecompress(ref mBuffer); if (r != 0) goto MY_EXIT;
                        }

                        // Copies the decompressed DATA bytes before mBuffer is reused for SWPC and
                        // ORI; the copy is what SaveFileFromDataBank sends to DownloadOriFileVR.
                        if (mBuffer != null)
                        {
                            PrtData = new byte[mBuffer.Length];
                            Array.Copy(mBuffer, PrtData, mBuffer.Length);
                        }

                        // buffer to data
                        U.BufferToDATA(mBuffer, 0, ref U.DATA);

                        // Serial number as unbroken hex: bytes 12 AB 03 become "12-AB-03" from
                        // BitConverter and then "12AB03" once the dashes are removed.
                        textBoxSN.Text = BitConverter.ToString(U.DATA.CarData.SerialNumber).Replace("-", String.Empty);
                        textBoxCustomer.Text = U.DATA.CarData.CustomCode;
                        textBoxType.Text = StaticGlobals.Common.GetEnumDescriptionFromValue((DEV_TYPE)U.DATA.CarData.PWG_Type);
                        textBoxHW.Text = CNV.WordToVersionNumber(U.DATA.CarData.PWG_HW);
                        textBoxFW.Text = CNV.WordToVersionNumber(U.DATA.CarData.PWG_SW);
                        textBoxProtocol.Text = Convert.ToString(U.DATA.CarData.PWG_Protocol) + " Ver." + CNV.WordToVersionNumber(U.DATA.CarData.PWG_PRT_SW);
                        // Lower-case hex without padding: EcuFam 26 and EcuModel 3 display as
                        // "fam. 0x1a - mod. 0x3".
                        textBoxEcuFamily.Text = "fam. 0x" + Convert.ToString(U.DATA.CarData.EcuFam, 16) + " - mod. 0x" + Convert.ToString(U.DATA.CarData.EcuModel, 16);
                        textBoxEcuType.Text = U.DATA.CarData.ECUDesc.Type.Description;
                        textBoxEcuHW.Text = U.DATA.CarData.ECUDesc.HW.Description;
                        textBoxEcuSW.Text = U.DATA.CarData.ECUDesc.SW.Description;
                        textBoxCAL.Text = U.DATA.CarData.ECUDesc.CAL.Description;
                        textBoxVinSN.Text = U.DATA.CarData.ECUDesc.VIN.Description;
                        textBoxECU1.Text = U.DATA.CarData.ECUDesc.ECU1.Description;
                        textBoxECU2.Text = U.DATA.CarData.ECUDesc.ECU2.Description;

                        // OriSize is the exact byte length that buttonBrowseORI_Click and
                        // VerifyModForUpload require of each ORI and ECM mod file.
                        textBoxOriSize.Text = U.DATA.CarData.OriSize.ToString();

                        // SWPC Section
                        int SwpcSize = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.ECM_SWPC)).Length;

                        // ==== DownloadUniqueInfo, Conguration ====
                        r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.ECM_SWPC, SwpcSize, ref mBuffer);
                        if (r != 0) goto MY_EXIT;

                        if (Compressed)
                        {
                            r = U.GenericDecompress(ref mBuffer); if (r != 0) goto MY_EXIT;
                        }

                        // buffer to swpc
                        U.BufferToSWPC(mBuffer, 0, (uint)mBuffer.Length, ref U.SWPC);
                        // Byte 5 of DBDIFFID equal to 1 turns on the MD5-based presence test below
                        // and the end-of-read ORI download offer for the ECM unit.
                        _IsSetDiff_ECU = U.DATA.CarData.DBDIFFID[5] == 1;

                        // Ori Section
                        int OriSize = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.ECM_ORI)).Length;

                        // ==== DownloadUniqueInfo, ORI ====
                        r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.ECM_ORI, OriSize, ref mBuffer);
                        // Reads the stored ECM ORI. Its parsed form in U.ORI is the base that
                        // ApplyDiff uses for the ECM DIFF sections in the loop below.
                        if (r != 0) goto MY_EXIT;

                        if (Compressed)
                        {
                            r = U.GenericDecompress(ref mBuffer); if (r != 0) goto MY_EXIT;
                        }

                        // buffer ORI
                        U.BufferToORI(mBuffer, 0, (uint)mBuffer.Length, ref U.ORI);

                        // check present flag
                        if (_IsSetDiff_ECU)
                        {
                            // With the diff flag set, the ORI counts as present when
                            // MD5Comp.Compare returns false for the downloaded bytes, or when SWPC
                            // FileLoaded is anything other than 0xFF. Only a true Compare together
                            // with FileLoaded 0xFF marks it absent. Without the flag,
                            // U.ORI.Present keeps whatever BufferToORI left.
                            if ((!MD5Comp.Compare(mBuffer, U.DATA.MD5Area, U.DATA.CarData.OriMd5)) ||
                                (U.SWPC.Data.FileLoaded != 0xFF))
                                U.ORI.Present = true;
                            else
                                U.ORI.Present = false;
                        }
                        //ori not present
                        if (!U.ORI.Present)
                        {
                            // Without an ORI the five mod browse buttons stay off, because
                            // VerifyModForUpload and ApplyDiff both use U.ORI. The ORI must first
                            // come from the ORI browse button or from the service download offered
                            // at the end.
                            textBoxDescORI.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
                            textBoxDescORI.ReadOnly = false;
                            buttonBrowseORI.Enabled = true;
                            buttonAnnullaORI.Enabled = false;
                            // mod buttons
                            buttonBrowseMOD1.Enabled = false;
                            buttonBrowseMOD2.Enabled = false;
                            buttonBrowseMOD3.Enabled = false;
                            buttonBrowseMOD4.Enabled = false;
                            buttonBrowseMOD5.Enabled = false;
                        }
                        else //ori present
                        {
                            // With the ORI present its browse button is locked; removing it takes
                            // buttonAnnullaORI_Click, which also clears every ECM mod slot.
                            textBoxDescORI.Text = StaticGlobals.LOC.GetString("IDS_PRESENT");
                            buttonBrowseORI.Enabled = false;
                            textBoxDescORI.ReadOnly = true;
                            // mod buttons
                            buttonBrowseMOD1.Enabled = true;
                            buttonBrowseMOD2.Enabled = true;
                            buttonBrowseMOD3.Enabled = true;
                            buttonBrowseMOD4.Enabled = true;
                            buttonBrowseMOD5.Enabled = true;
                        }
                    }

                    // Same presence scan for TCM_DATA; the TCM block below runs only when the unit
                    // holds a second device.
                    foreach (s_INDEX_ENTRY tmpEntry in U.INDEX.SectionList)
                    {
                        if (tmpEntry.Type == (byte)SECTION_ID.TCM_DATA)//TCM
                        {
                            _dataPresence_TCM = true;
                            break;
                        }
                    }

                    if (_dataPresence_TCM)
                    {
                        // TCM reads use mBuffer2 so that mBuffer, and PrtData copied from it, are
                        // left untouched.
                        int DataSize = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.TCM_DATA)).Length;

                        // ==== DownloadUniqueInfo, CarData ====
                        r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.TCM_DATA, DataSize, ref mBuffer2);
                        // TCM failures go to MY_EXIT3, which shows the device error text at once
                        // without a retry.
                        if (r != 0) goto MY_EXIT3;
                        if (Compressed)
                        {
                            r = U.GenericDecompress(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                        }

                        // Keeps the TCM DATA bytes for a possible SaveFileFromDataBank call,
                        // before mBuffer2 is reused.
                        if (mBuffer2 != null)
                        {
                            PrtDataTcm = new byte[mBuffer2.Length];
                            Array.Copy(mBuffer2, PrtDataTcm, mBuffer2.Length);
                        }

                        // buffer to data_TCM
                        U.BufferToDATA(mBuffer2, 0, ref U.DATA_TCM);

                        // Conf TCM Section size
                        int SwpcSizeTCM = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.TCM_SWPC)).Length;

                        // ==== DownloadUniqueInfo, Configuration ====
                        r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.TCM_SWPC, SwpcSizeTCM, ref mBuffer2);
                        if (r != 0) goto MY_EXIT3;

                        if (Compressed)
                        {
                            r = U.GenericDecompress(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                        }

                        // buffer to swpc_TCM
                        U.BufferToSWPC(mBuffer2, 0, (uint)mBuffer2.Length, ref U.SWPC_TCM);

                        // association section
                        foreach (s_INDEX_ENTRY tmpEntry in U.INDEX.SectionList)
                        {
                            // ASSOCIATE is read only when the index lists it. U.ASSOCIATE.Present,
                            // tested later, decides whether TCM descriptions go into the combos
                            // and whether stored associations are shown after the loop.
                            if (tmpEntry.Type == (byte)SECTION_ID.ASSOCIATE)
                            {
                                int AssSize = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.ASSOCIATE)).Length;

                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.ASSOCIATE, AssSize, ref mBuffer2);
                                if (r != 0) goto MY_EXIT3;

                                // Decompress 
                                if (Compressed)
                                {
                                    r = U.GenericDecompress(ref mBuffer2);
                                    if (r != 0) goto MY_EXIT3;
                                }

                                U.BufferToAssociate(mBuffer2, 0, (uint)mBuffer2.Length, ref U.ASSOCIATE);
                            }
                        }

                        // Same DBDIFFID[5] test as the ECM one, using the TCM DATA section.
                        _IsSetDiff_TCM = U.DATA_TCM.CarData.DBDIFFID[5] == 1;

                        // Ori TCM section size
                        int OriSizeTCM = (int)U.INDEX.SectionList.First(x => x.Type.Equals((byte)SECTION_ID.TCM_ORI)).Length;

                        // ==== DownloadUniqueInfo, ORI ====
                        r = StaticGlobals.PWGIII.DownloadSection(0, (int)SECTION_ID.TCM_ORI, OriSizeTCM, ref mBuffer2);
                        if (r != 0) goto MY_EXIT3;

                        if (Compressed)
                        {
                            r = U.GenericDecompress(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                        }

                        // buffer ORI
                        U.BufferToORI(mBuffer2, 0, (uint)mBuffer2.Length, ref U.ORI_TCM);

                        //panel and label visible
                        panelFile2.Visible = true;
                        // With TCM data found, the TCM file and data panels are always shown; the
                        // association panel and the captions depend on ECM data below.
                        panelFile2.Enabled = true;
                        panelData2.Visible = true;
                        panelData2.Enabled = true;

                        // With both units, the association panel sits between them. Example:
                        // panelAssocia Left 400 and Right 600 with panelFile Width 300 put
                        // panelFile at 400 - 300 - 5 = 95 and panelFile2 at 605. ECM captions are
                        // left-aligned and TCM captions right-aligned to their panels.
                        if (U.DATA.Present)
                        {
                            panelAssocia.Visible = true;
                            panelAssocia.Enabled = true;

                            labelData2.Enabled = true;
                            labelData2.Visible = true;

                            labelFile2.Visible = true;
                            labelFile2.Enabled = true;

                            labelData.Enabled = true;
                            labelData.Visible = true;

                            labelFile.Enabled = true;
                            labelFile.Visible = true;

                            //First Panel position ( Upload files ECM (Left)
                            panelFile.Left = panelAssocia.Left - panelFile.Width - 5;
                            panelData.Left = panelFile.Left;

                            labelData.Left = panelData.Left;
                            labelFile.Left = panelFile.Left;

                            //Second Panel position ( Upload files TCM (Right)
                            panelFile2.Left = panelAssocia.Right + 5;
                            panelData2.Left = panelFile2.Left + panelFile2.Width - panelData2.Width;

                            labelData2.Left = panelData2.Right - labelData2.Width;
                            labelFile2.Left = panelFile2.Right - labelFile2.Width;
                        }
                        else
                        {
                            //hide first panel to center second panel
                            panelFile.Visible = false;
                            panelData.Visible = false;

                            panelAssocia.Visible       = false;
                            panelAssocia.Enabled       = false;
                            checkBoxAssocia.Enabled    = false;
                            checkBoxAssocia.Visible    = false;

                            panelData2.Left = panelInfo.Left + panelInfo.Width / 2 - panelData.Width / 2;
                            panelFile2.Left = panelComponents.Left + panelComponents.Width / 2 - panelFile.Width / 2;
                        }

                        // Fills the TCM data panel with the same formatting as the ECM fields
                        // above.
                        textBoxSN2.Text = BitConverter.ToString(U.DATA_TCM.CarData.SerialNumber).Replace("-", String.Empty);
                        textBoxCustomer2.Text = U.DATA_TCM.CarData.CustomCode;
                        textBoxType2.Text = StaticGlobals.Common.GetEnumDescriptionFromValue((DEV_TYPE)U.DATA_TCM.CarData.PWG_Type);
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

                        textBoxOriSize2.Text = U.DATA_TCM.CarData.OriSize.ToString();

                        // check present flag
                        if (_IsSetDiff_TCM)
                        {
                            // Same presence rule as the ECM ORI: a false MD5 Compare or a
                            // FileLoaded other than 0xFF marks the TCM ORI present.
                            if ((!MD5Comp.Compare(mBuffer2, U.DATA_TCM.MD5Area, U.DATA_TCM.CarData.OriMd5)) ||
                                (U.SWPC_TCM.Data.FileLoaded != 0xFF))
                                U.ORI_TCM.Present = true;
                            else
                                U.ORI_TCM.Present = false;
                        }
                        //ori not present
                        if (!U.ORI_TCM.Present)
                        {
                            // Without a TCM ORI the two TCM mod browse buttons stay off, since
                            // VerifyModForUpload checks TCM mods against U.ORI_TCM.
                            textBoxDescORI2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
                            textBoxDescORI2.ReadOnly = false;
                            buttonBrowseORI2.Enabled = true;
                            buttonAnnullaORI2.Enabled = false;
                            // mod buttons
                            buttonBrowseMOD1_2.Enabled = false;
                            buttonBrowseMOD2_2.Enabled = false;
                        }
                        else //ori present
                        {
                            // With the TCM ORI present, both TCM mod slots are reset to "not
                            // present" and made browsable. The section loop below fills them again
                            // from any TCM mod, diff or description sections.
                            textBoxDescORI2.Text = StaticGlobals.LOC.GetString("IDS_PRESENT");
                            textBoxDescORI2.ReadOnly = true;
                            buttonBrowseORI2.Enabled = false;
                            // mod buttons
                            buttonAnnullaORI2.Enabled = false;

                            textBoxDescMOD1_2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
                            buttonBrowseMOD1_2.Enabled = true;
                            buttonAnnullaMOD1_2.Enabled = false;


                            textBoxDescMOD2_2.Text = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
                            buttonBrowseMOD2_2.Enabled = true;
                            buttonAnnullaMOD2_2.Enabled = false;

                            // The association panel shows the TCM ORI state next to the combos.
                            textBoxAssociaOri.Text = textBoxDescORI2.Text;
                        }
                        
                    }//if TCM present


                    // The upload button is enabled once the header has been read, whichever units
                    // were found.
                    EncodeButton.Enabled = true;

					// enumerate
					foreach (s_INDEX_ENTRY tmpEntry in U.INDEX.SectionList)
					{
						// Each index entry is handled by its type. ECM MOD sections are
						// decompressed with DecompressMod and parsed into U.MODn. ECM DIFF
						// sections use DecompressDiff and are expanded into U.MODn by ApplyDiff
						// against U.ORI, so either kind ends with MODn.Present true. MODDESC and
						// DIFFDESC sections fetch only the text, lock the slot's browse button and
						// set the FromDb flags. Types without a case here, such as DATA, SWPC or
						// ORI, are skipped.
						switch(tmpEntry.Type)
						{
							case (byte)SECTION_ID.ECM_MOD1:
								// DownloadUniqueInfo, MOD_1
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if(r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer, 0, (uint)mBuffer.Length, ref U.MOD1);
								textBoxDescMOD1.Text     = U.MOD1.Desc.Description;
								textBoxDescMOD1.ReadOnly = false;
								buttonAnnullaMOD1.Enabled = true;
								U.MOD1.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_DIFF1:
								// DownloadUniqueInfo, DIFF_1
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if (r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer, 0, (uint)mBuffer.Length, ref U.DIFF1);
								textBoxDescMOD1.Text     = U.DIFF1.Data.Desc.Description;
								textBoxDescMOD1.ReadOnly = false;
								buttonAnnullaMOD1.Enabled = true;
								// ApplyDiff rebuilds the MOD1 image from U.ORI and DIFF1; this is
								// why the ECM ORI is parsed before the loop starts.
								U.ApplyDiff(U.ORI, ref U.MOD1, ref U.DIFF1);
								U.MOD1.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_MOD2:
								// DownloadUniqueInfo, MOD_2
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if (r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer, 0, (uint)mBuffer.Length, ref U.MOD2);
								textBoxDescMOD2.Text     = U.MOD2.Desc.Description;
								textBoxDescMOD2.ReadOnly = false;
								buttonAnnullaMOD2.Enabled = true;
								U.MOD2.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_DIFF2:
								// DownloadUniqueInfo, DIFF_2
								r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if(r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer, 0, (uint)mBuffer.Length, ref U.DIFF2);
								textBoxDescMOD2.Text     = U.DIFF2.Data.Desc.Description;
								textBoxDescMOD2.ReadOnly = false;
								buttonAnnullaMOD2.Enabled = true;
								U.ApplyDiff(U.ORI, ref U.MOD2, ref U.DIFF2);
								U.MOD2.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_MOD3:
								// DownloadUniqueInfo, MOD_3
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if (r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer, 0, (uint)mBuffer.Length, ref U.MOD3);
								textBoxDescMOD3.Text     = U.MOD3.Desc.Description;
								textBoxDescMOD3.ReadOnly = false;
								buttonAnnullaMOD3.Enabled = true;
								U.MOD3.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_DIFF3:
								// DownloadUniqueInfo, DIFF_3
								r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if(r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer, 0, (uint)mBuffer.Length, ref U.DIFF3);
								textBoxDescMOD3.Text     = U.DIFF3.Data.Desc.Description;
								textBoxDescMOD3.ReadOnly = false;
								buttonAnnullaMOD3.Enabled = true;
								U.ApplyDiff(U.ORI, ref U.MOD3, ref U.DIFF3);
								U.MOD3.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_MOD4:
								// DownloadUniqueInfo, MOD_4
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if (r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer, 0, (uint)mBuffer.Length, ref U.MOD4);
								textBoxDescMOD4.Text     = U.MOD4.Desc.Description;
								textBoxDescMOD4.ReadOnly = false;
								buttonAnnullaMOD4.Enabled = true;
								U.MOD4.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_DIFF4:
								// DownloadUniqueInfo, DIFF_4
								r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if(r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer, 0, (uint)mBuffer.Length, ref U.DIFF4);
								textBoxDescMOD4.Text     = U.DIFF4.Data.Desc.Description;
								textBoxDescMOD4.ReadOnly = false;
								buttonAnnullaMOD4.Enabled = true;
								U.ApplyDiff(U.ORI, ref U.MOD4, ref U.DIFF4);
								U.MOD4.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_MOD5:
								// DownloadUniqueInfo, MOD_5
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if (r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer, 0, (uint)mBuffer.Length, ref U.MOD5);
								textBoxDescMOD5.Text     = U.MOD5.Desc.Description;
								textBoxDescMOD5.ReadOnly = false;
								buttonAnnullaMOD5.Enabled = true;
								U.MOD5.Present			 = true;
								break;

							case (byte)SECTION_ID.ECM_DIFF5:
								// DownloadUniqueInfo, DIFF_5
								r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer); if(r != 0) goto MY_EXIT;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer); if (r != 0) goto MY_EXIT;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer, 0, (uint)mBuffer.Length, ref U.DIFF5);
								textBoxDescMOD5.Text     = U.DIFF5.Data.Desc.Description;
								textBoxDescMOD5.ReadOnly = false;
								buttonAnnullaMOD5.Enabled = true;
								U.ApplyDiff(U.ORI, ref U.MOD5, ref U.DIFF5);
								U.MOD5.Present			 = true;
								break;

                            case (byte)SECTION_ID.TCM_MOD1:
                                // DownloadUniqueInfo, MOD_TCM
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer2, 0, (uint)mBuffer2.Length, ref U.MOD1_TCM);
                                // When an ASSOCIATE section was loaded, each TCM mod description
                                // also goes into all five association combos through
                                // ComboBoxAddItem.
                                textBoxDescMOD1_2.Text = U.MOD1_TCM.Desc.Description;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(U.MOD1_TCM.Desc.Description);

                                buttonAnnullaMOD1_2.Enabled = true;
                                break;
							   
                            case (byte)SECTION_ID.TCM_DIFF1:
                                // DownloadUniqueInfo, DIFF_TCM
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer2, 0, (uint)mBuffer2.Length, ref U.DIFF1_TCM);

                                // TCM diffs are expanded against U.ORI_TCM, which was parsed in
                                // the TCM block above.
                                U.ApplyDiff(U.ORI_TCM, ref U.MOD1_TCM, ref U.DIFF1_TCM);

                                textBoxDescMOD1_2.Text = U.DIFF1_TCM.Data.Desc.Description;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(U.DIFF1_TCM.Data.Desc.Description);

                                buttonAnnullaMOD1_2.Enabled = true;
                                break;

                            case (byte)SECTION_ID.TCM_MOD2:
                                // DownloadUniqueInfo, MOD_TCM
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                if (Compressed)
                                {
                                    r = U.DecompressMod(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                }
                                // convert 
                                U.BufferToMOD(mBuffer2, 0, (uint)mBuffer2.Length, ref U.MOD2_TCM);
                                textBoxDescMOD2_2.Text = U.MOD2_TCM.Desc.Description;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(U.MOD2_TCM.Desc.Description);

                                buttonAnnullaMOD2_2.Enabled = true;
                                break;

                            case (byte)SECTION_ID.TCM_DIFF2:
                                // DownloadUniqueInfo, DIFF_TCM
                                r = StaticGlobals.PWGIII.DownloadSection(0, (int)tmpEntry.Type, (int)tmpEntry.Length, ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                if (Compressed)
                                {
                                    r = U.DecompressDiff(ref mBuffer2); if (r != 0) goto MY_EXIT3;
                                }
                                // convert 
                                U.BufferToDIFF(mBuffer2, 0, (uint)mBuffer2.Length, ref U.DIFF2_TCM);

                                U.ApplyDiff(U.ORI_TCM, ref U.MOD2_TCM, ref U.DIFF2_TCM);

                                textBoxDescMOD2_2.Text = U.DIFF2_TCM.Data.Desc.Description;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(U.DIFF2_TCM.Data.Desc.Description);

                                buttonAnnullaMOD2_2.Enabled = true;
                                break;

							// Only the description of this slot is stored on the unit. The text
							// box becomes read-only and browsing is locked until
							// buttonAnnullaMOD1_Click clears ECM_MODDESC1 on the unit.
							case (byte)SECTION_ID.ECM_MODDESC1:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD1.Text     = strDesc;
								textBoxDescMOD1.ReadOnly = true;
								buttonBrowseMOD1.Enabled = false;
								buttonAnnullaMOD1.Enabled = true;
								MOD1FromDb = true;
								break;

							// The DIFFDESC variant also sets MOD1IsDiff, which makes the delete
							// handler clear ECM_DIFFDESC1 instead of ECM_MODDESC1. Slots 2 to 5
							// below repeat this pattern.
							case (byte)SECTION_ID.ECM_DIFFDESC1:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD1.Text     = strDesc;
								textBoxDescMOD1.ReadOnly = true;
								buttonBrowseMOD1.Enabled = false;
								buttonAnnullaMOD1.Enabled = true;
								MOD1FromDb = true;
								MOD1IsDiff = true;
								break;
							   
							case (byte)SECTION_ID.ECM_MODDESC2:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD2.Text = strDesc;
								textBoxDescMOD2.ReadOnly = true;
								buttonBrowseMOD2.Enabled = false;
								buttonAnnullaMOD2.Enabled = true;
								MOD2FromDb = true;
								break;

							case (byte)SECTION_ID.ECM_DIFFDESC2:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD2.Text     = strDesc;
								textBoxDescMOD2.ReadOnly = true;
								buttonBrowseMOD2.Enabled = false;
								buttonAnnullaMOD2.Enabled = true;
								MOD2FromDb = true;
								MOD2IsDiff = true;
								break;
							   
							case (byte)SECTION_ID.ECM_MODDESC3:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD3.Text = strDesc;
								textBoxDescMOD3.ReadOnly = true;
								buttonBrowseMOD3.Enabled = false;
								buttonAnnullaMOD3.Enabled = true;
								MOD3FromDb = true;
								break;

							case (byte)SECTION_ID.ECM_DIFFDESC3:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD3.Text     = strDesc;
								textBoxDescMOD3.ReadOnly = true;
								buttonBrowseMOD3.Enabled = false;
								buttonAnnullaMOD3.Enabled = true;
								MOD3FromDb = true;
								MOD3IsDiff = true;
								break;
							   
							case (byte)SECTION_ID.ECM_MODDESC4:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD4.Text = strDesc;
								textBoxDescMOD4.ReadOnly = true;
								buttonBrowseMOD4.Enabled = false;
								buttonAnnullaMOD4.Enabled = true;
								MOD4FromDb = true;
								break;

							case (byte)SECTION_ID.ECM_DIFFDESC4:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD4.Text     = strDesc;
								textBoxDescMOD4.ReadOnly = true;
								buttonBrowseMOD4.Enabled = false;
								buttonAnnullaMOD4.Enabled = true;
								MOD4FromDb = true;
								MOD4IsDiff = true;
								break;
							   
							case (byte)SECTION_ID.ECM_MODDESC5:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD5.Text = strDesc;
								textBoxDescMOD5.ReadOnly = true;
								buttonBrowseMOD5.Enabled = false;
								buttonAnnullaMOD5.Enabled = true;
								MOD5FromDb = true;
								break;

							case (byte)SECTION_ID.ECM_DIFFDESC5:
								r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if(r != 0) goto MY_EXIT;
								
								textBoxDescMOD5.Text     = strDesc;
								textBoxDescMOD5.ReadOnly = true;
								buttonBrowseMOD5.Enabled = false;
								buttonAnnullaMOD5.Enabled = true;
								MOD5FromDb = true;
								MOD5IsDiff = true;
								break;

                            // TCM description sections report errors through MY_EXIT3. They add
                            // the text to the combos when an association was loaded and set
                            // MOD1_2FromDb (plus MOD1_2IsDiff for DIFFDESC) for
                            // buttonAnnullaMOD1_2_Click.
                            case (byte)SECTION_ID.TCM_MODDESC1:
                                r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if (r != 0) goto MY_EXIT3;

                                textBoxDescMOD1_2.Text = strDesc;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(strDesc);

                                buttonAnnullaMOD1_2.Enabled = true;
                                buttonBrowseMOD1_2.Enabled = false;

                                MOD1_2FromDb = true;
                                break;

                            case (byte)SECTION_ID.TCM_DIFFDESC1:
                                r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if (r != 0) goto MY_EXIT3;

                                textBoxDescMOD1_2.Text = strDesc;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(strDesc);

                                buttonAnnullaMOD1_2.Enabled = true;
                                buttonBrowseMOD1_2.Enabled = false;

                                MOD1_2FromDb = true;
                                MOD1_2IsDiff = true;
                                break;

                            case (byte)SECTION_ID.TCM_MODDESC2:
                                r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if (r != 0) goto MY_EXIT3;

                                textBoxDescMOD2_2.Text = strDesc;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(strDesc);

                                buttonAnnullaMOD2_2.Enabled = true;
                                buttonBrowseMOD2_2.Enabled = false;

                                MOD2_2FromDb = true;
                                break;

                            case (byte)SECTION_ID.TCM_DIFFDESC2:
                                r = StaticGlobals.PWGIII.Read_Description(0, (int)tmpEntry.Type, ref strDesc); if (r != 0) goto MY_EXIT3;

                                textBoxDescMOD2_2.Text = strDesc;

                                if (U.ASSOCIATE.Present)
                                    ComboBoxAddItem(strDesc);

                                buttonAnnullaMOD2_2.Enabled = true;
                                buttonBrowseMOD2_2.Enabled = false;

                                MOD2_2FromDb = true;
                                MOD2_2IsDiff = true;
                                break;
						}
					}//foreach

                    // Shows the stored associations. Entry n of EcmTcm fills
                    // comboBoxAssociaFile(n+1) with the TCM description that
                    // SearchModTcmFromSection finds for its SectionTCM, or an empty string for an
                    // unknown section. The entry's SectionECM is not consulted here.
                    if (U.ASSOCIATE.Present == true)//if TCM present
                    {
                        panelAssocia.Enabled = true;

                        string strModName = "";

                        SearchModTcmFromSection((int)U.ASSOCIATE.EcmTcm[0].SectionTCM, ref strModName);
                        comboBoxAssociaFile1.Text = strModName;

                        comboBoxAssociaFile1.Enabled = true;

                        SearchModTcmFromSection((int)U.ASSOCIATE.EcmTcm[1].SectionTCM, ref strModName);
                        comboBoxAssociaFile2.Text = strModName;

                        comboBoxAssociaFile2.Enabled = true;

                        SearchModTcmFromSection((int)U.ASSOCIATE.EcmTcm[2].SectionTCM, ref strModName);
                        comboBoxAssociaFile3.Text = strModName;

                        comboBoxAssociaFile3.Enabled = true;

                        SearchModTcmFromSection((int)U.ASSOCIATE.EcmTcm[3].SectionTCM, ref strModName);
                        comboBoxAssociaFile4.Text = strModName;

                        comboBoxAssociaFile4.Enabled = true;

                        SearchModTcmFromSection((int)U.ASSOCIATE.EcmTcm[4].SectionTCM, ref strModName);
                        comboBoxAssociaFile5.Text = strModName;

                        comboBoxAssociaFile5.Enabled = true;

                        // Setting Checked to false raises CheckedChanged only if the box was
                        // checked. In that case the handler re-enables the combos whose ECM slot
                        // and a TCM mod are both present.
                        checkBoxAssocia.Checked = false;
                    }
                    

                    // If ORI file is not present then download it from the server
                    byte[] original = null;
                    // Receives the saved file name from SaveFileFromDataBank; nothing in this
                    // method reads it afterwards.
                    string fileName = "";


                    // A download is offered only for a unit whose diff flag is set and whose ORI
                    // is still missing, and only while the service reports a connection.
                    if (((_IsSetDiff_ECU && (!U.ORI.Present)) && (StaticGlobals.PWGService.IsConnected())) ||
                        ((_IsSetDiff_TCM && (!U.ORI_TCM.Present)) && (StaticGlobals.PWGService.IsConnected())))
                    {
                        // The ECM check comes first and the TCM one is an else-if, so a single
                        // read offers at most one ORI download, and the ECM unit wins when both
                        // lack theirs.
                        if ((_IsSetDiff_ECU && !U.ORI.Present))
                        {
                            StaticGlobals.LOC.WarningMessage("IDS_LOAD_MANUALLY_ORI"); //Cannot create upload file. \nDo not find the correct original software in the device.
                            if(StaticGlobals.LOC.QuestionMessage("IDS_DOWNLOAD_ORI").Equals(DialogResult.Yes))
                            {
                                //save Ori from Data Bank
                                r = SaveFileFromDataBank(U.DATA, PrtData, ref U.SWPC, ref original, ref fileName);
                                // Maps SaveFileFromDataBank results: 1 (signature failed) shows
                                // the service error, 4 (download failed) a file-not-found warning,
                                // 2 a decompress error, 3 (MD5 refused) just ends. 0 takes the
                                // default branch and installs the downloaded ORI.
                                switch (r)
                                {
                                    case 1: goto MY_EXIT2;
                                    case 4: goto MY_EXIT5;
                                    case 2: StaticGlobals.LOC.ErrorMessage("U_FILE_ERROR_DECOMPRESS"); goto MY_EXIT4;
                                    case 3: goto MY_EXIT4;
                                    default:
                                        // Parses the downloaded image into U.ORI and unlocks the
                                        // ECM mod browse buttons and description boxes, as a
                                        // manual ORI browse would.
                                        U.BufferToORI(original, 0, (uint)original.Length, ref U.ORI);
                                        textBoxDescORI.Text = StaticGlobals.LOC.GetString("IDS_PRESENT");

                                        buttonAnnullaORI.Enabled = true;

                                        buttonBrowseMOD1.Enabled = true;
                                        buttonBrowseMOD2.Enabled = true;
                                        buttonBrowseMOD3.Enabled = true;
                                        buttonBrowseMOD4.Enabled = true;
                                        buttonBrowseMOD5.Enabled = true;

                                        textBoxDescMOD1.ReadOnly = false;
                                        textBoxDescMOD2.ReadOnly = false;
                                        textBoxDescMOD3.ReadOnly = false;
                                        textBoxDescMOD4.ReadOnly = false;
                                        textBoxDescMOD5.ReadOnly = false;

                                        StaticGlobals.DisplayStatus("IDS_READY");
                                        break;
                                }

                            }
                        }
                        else if ((_IsSetDiff_TCM && (!U.ORI_TCM.Present))) //a diff and no ORI -> request ori from external repository and copy it to ORI
                        {
                            StaticGlobals.LOC.WarningMessage("IDS_LOAD_MANUALLY_ORI"); //Cannot create upload file. \nDo not find the correct original software in the device.
                            if (StaticGlobals.LOC.QuestionMessage("IDS_DOWNLOAD_ORI").Equals(DialogResult.Yes))
                            {
                                //save Ori from Data Bank
                                r = SaveFileFromDataBank(U.DATA_TCM, PrtDataTcm, ref U.SWPC_TCM, ref original, ref fileName);
                                switch (r)
                                {
                                    case 1: goto MY_EXIT2;
                                    case 4: goto MY_EXIT5;
                                    case 2: StaticGlobals.LOC.ErrorMessage("U_FILE_ERROR_DECOMPRESS"); goto MY_EXIT4;
                                    case 3: goto MY_EXIT4;
                                    default:
                                        // Same install for the TCM unit. It also mirrors the ORI
                                        // state into textBoxAssociaOri, as buttonBrowseORI2_Click
                                        // does.
                                        U.BufferToORI(original, 0, (uint)original.Length, ref U.ORI_TCM);
                                        textBoxDescORI2.Text = StaticGlobals.LOC.GetString("IDS_PRESENT");

                                        buttonAnnullaORI2.Enabled = true;

                                        buttonBrowseMOD1_2.Enabled = true;
                                        buttonBrowseMOD2_2.Enabled = true;

                                        textBoxDescMOD1_2.ReadOnly = false;
                                        textBoxDescMOD2_2.ReadOnly = false;

                                        textBoxAssociaOri.Text = textBoxDescORI2.Text;

                                        StaticGlobals.DisplayStatus("IDS_READY");
                                        break;
                                }
                            }
                        }
                           
                    }

                    // upload button enabled
					EncodeButton.Enabled = true;
					// A completed read ends here and jumps over the error labels straight to the
					// MY_EXIT4 cleanup.
					StaticGlobals.DisplayStatus("IDS_READY");
					goto MY_EXIT4;
				}
			}//if PWGIII_Open()

			// Reached by any ECM-side failure, including a failed open or header read.
			// Pre-increment means attempts one and two (retry becomes 1 and 2, both below 3)
			// re-arm the timer and return without cleanup; the third failure falls through to the
			// error report.
			MY_EXIT:
            // increase retry
            if (++retry < maxRetry)
            {
                timerGetUniqueInfo.Enabled = true; // DownloadUniqueInfo()
                return;
            }

            // error message
            string statusMessage = "";
            // Picks the status text from the last result: an empty device also shows an error box,
            // a decompression failure has its own text, and any other code is shown through
            // IDS_COMM_ERROR with the numeric result.
            switch (r)
            {
                case (int)PWGIIIResult.PWGIII_ERROR_DEVICE_EMPTY:
                    statusMessage = StaticGlobals.LOC.GetString("U_FILE_NOTFOUND");
                    StaticGlobals.LOC.ErrorMessage("IDS_DEVICE_EMPTY");
                    break;
                case (int)PWGIIIResult.PWGIII_ERROR_DECOMPRESSING:
                    statusMessage = StaticGlobals.LOC.GetString("U_FILE_ERROR_DECOMPRESS");
                    break;
                default: // PWGCOM_ERROR
                    statusMessage = StaticGlobals.LOC.GetString("IDS_COMM_ERROR", r);
                    break;
            }
			
			StaticGlobals.DisplayStatus(statusMessage);
			goto MY_EXIT4;

			// Reached from the download switch with r equal to 1. The r == 0 test returns to
			// cleanup without a message; otherwise the service's text for r is shown.
			MY_EXIT2:
			if (r == 0)
			{
				goto MY_EXIT4;
			}
			StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGService.ErrorText(r));
			goto MY_EXIT4;

			// TCM-side device errors are shown once with PWGIII.ErrorText and are not retried.
			MY_EXIT3:
			StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(r));
			goto MY_EXIT4;

			// Has no jump of its own, so after the warning it falls through into MY_EXIT4.
			MY_EXIT5:
			StaticGlobals.LOC.WarningMessage("IDS_FILE_NOT_FOUND");

			// Shared cleanup reached by every path except the retry return: default cursor,
			// progress bar back to Continuous at 0, and the tree menu restored.
			MY_EXIT4:
		  Cursor = Cursors.Default;
          progressBarInfo.Style = ProgressBarStyle.Continuous;
			progressBarInfo.Value = 0;
            StaticGlobals.ResetTreeMenu();
        }

		

		// ================= Backup window ===========================
		private void buttonBrowseORI_Click(object sender, EventArgs e)
		{
			// Loads an ECM ORI chosen by the user after three checks: the byte count must equal
			// U.DATA.CarData.OriSize, the MD5 test must pass or be waived, and the checksum step
			// must not report an error. On success the file goes into U.ORI and the five ECM mod
			// slots become usable. Any failed check returns before U changes.
			byte[]			buffer = null;
			OpenFileDialog	dlg = new OpenFileDialog();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// open file
				buffer = File.ReadAllBytes(dlg.FileName);

				// check size
				if(buffer.Length != U.DATA.CarData.OriSize)
				{
					// Example: with OriSize 1048576, a 1048575-byte file is rejected here before
					// any MD5 or checksum work.
					StaticGlobals.LOC.ErrorMessage("IDS_FILESIZE_WRONG");
					return;
				}

				// check md5
				if(MD5Comp.Compare(buffer, U.DATA.MD5Area, U.DATA.CarData.OriMd5))
				{
					// When Compare returns true, the file is kept only if every byte of the stored
					// OriMd5 is 0xAF and the user answers Yes to IDS_MD5_DISABLED. That answer
					// also sets U.SWPC.Data.FileLoaded to 1. Once SWPC has been uploaded, a later
					// read with the diff flag set treats the ORI as present. A false Compare skips
					// this block.
					if(U.DATA.CarData.OriMd5.All(x => x.Equals(0xAF)) == true)
					{
						if(StaticGlobals.LOC.QuestionMessage("IDS_MD5_DISABLED") == DialogResult.No)
						{
							return;
						}
						U.SWPC.Data.FileLoaded = 1;
					}
					else
					{
						StaticGlobals.LOC.ErrorMessage("IDS_ORI_FILE_WRONG");
						return;
					}
				}

				//new controls
				if(U.DATA.CarData.CksCode != 0)
				{
					// A non-zero CksCode turns on checksum handling. If bit 25 of PrtFlags is set,
					// the calculation is skipped, with a warning when bit 24 is clear. Otherwise
					// CalcolaChecksum runs behind the progress form.
					if(StaticGlobals.Common.BitValue(U.DATA.CarData.PrtFlags, 25) == true) // bit index 25
					{
						if(StaticGlobals.Common.BitValue(U.DATA.CarData.PrtFlags, 24) == false) // bit index 24
						{
							StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_NOT_TESTED");
						}
					}
					else
					{
						StaticGlobals.progressForm.Show();
						Cursor.Current = Cursors.WaitCursor;
						StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_VERIFY_CKS"));
						StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_PLEASE_WAIT"));

						int     Checksum;
						// When an ORI is already loaded, its buffer is the target passed to
						// CalcolaChecksum; otherwise the new file itself is used as both source
						// and target.
						byte[]	TargetBuffer = (U.ORI.Present == true ? U.ORI.M.GetBuffer() : buffer);

						Checksum = SYRIMEXChecksum.CalcolaChecksum((int)U.DATA.CarData.CksCode, buffer, TargetBuffer, buffer.Length, false);

						StaticGlobals.progressForm.Hide();
						Cursor.Current = Cursors.Default;

						// A positive result accepts the file with a "corrected" message, a
						// negative one rejects it naming the file, and zero accepts it silently.
						if(Checksum > 0)
						{
							StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_CORRECTED");
						}
						else if(Checksum < 0)
						{
							StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_WRONG", Path.GetFileName(dlg.FileName));
							return;
						}
					}
				}

				// copy
				U.BufferToORI(buffer, 0, (uint)buffer.Length, ref U.ORI);
				// The description box shows the chosen file name; only the mod descriptions are
				// later written to the unit by EncodeButton_Click.
				textBoxDescORI.Text = Path.GetFileName(dlg.FileName);

				//abilita il pulsante di annullamento dei file
				buttonAnnullaORI.Enabled = true; //act button on file ORI

				//abilita i browse dei file
                buttonBrowseMOD1.Enabled = true;
                buttonBrowseMOD2.Enabled = true;
                buttonBrowseMOD3.Enabled = true;
                buttonBrowseMOD4.Enabled = true;
                buttonBrowseMOD5.Enabled = true;

				// allow description change
				textBoxDescMOD1.ReadOnly = false;
				// Unlocks the mod description boxes, whose text EncodeButton_Click stores as each
				// section's description.
				textBoxDescMOD2.ReadOnly = false;
				textBoxDescMOD3.ReadOnly = false;
				textBoxDescMOD4.ReadOnly = false;
				textBoxDescMOD5.ReadOnly = false;

				// enable button
				EncodeButton.Enabled = true;
			}
		}

		private void buttonBrowseORI2_Click(object sender, EventArgs e)
		{
			// TCM counterpart of buttonBrowseORI_Click, checked against U.DATA_TCM and stored in
			// U.ORI_TCM. It also brings the progress form to the front, unlocks only the two TCM
			// mod slots, and mirrors the file name into textBoxAssociaOri.
			byte[]			buffer = null;
			OpenFileDialog	dlg = new OpenFileDialog();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// open file
				buffer = File.ReadAllBytes(dlg.FileName);

				// check size
				if(buffer.Length != U.DATA_TCM.CarData.OriSize)
				{
					StaticGlobals.LOC.ErrorMessage("IDS_FILESIZE_WRONG");
					return;
				}

				// check md5
				if(MD5Comp.Compare(buffer, U.DATA_TCM.MD5Area, U.DATA_TCM.CarData.OriMd5))
				{
					if(U.DATA_TCM.CarData.OriMd5.All(x => x.Equals(0xAF)) == true)
					{
						if(StaticGlobals.LOC.QuestionMessage("IDS_MD5_DISABLED") == DialogResult.No)
						{
							return;
						}
						U.SWPC_TCM.Data.FileLoaded = 1;
					}
					else
					{
						StaticGlobals.LOC.ErrorMessage("IDS_ORI_FILE_WRONG");
						return;
					}
				}

				//new controls
				if(U.DATA_TCM.CarData.CksCode != 0)
				{
					if(StaticGlobals.Common.BitValue(U.DATA_TCM.CarData.PrtFlags, 25) == true) // bit index 25
					{
						if(StaticGlobals.Common.BitValue(U.DATA_TCM.CarData.PrtFlags, 24) == false) // bit index 24
						{
							StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_NOT_TESTED");
						}
					}
					else
					{
						StaticGlobals.progressForm.Show();
						// Brought to the front so it shows above this TopMost form while the
						// checksum runs.
						StaticGlobals.progressForm.BringToFront();
						Cursor.Current = Cursors.WaitCursor;
						StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_VERIFY_CKS"));
						StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_PLEASE_WAIT"));

						int     Checksum;
						byte[]	TargetBuffer = (U.ORI_TCM.Present == true ? U.ORI_TCM.M.GetBuffer() : buffer);

						Checksum = SYRIMEXChecksum.CalcolaChecksum((int)U.DATA_TCM.CarData.CksCode, buffer, TargetBuffer, buffer.Length, false);

						StaticGlobals.progressForm.Hide();
						Cursor.Current = Cursors.Default;

						if(Checksum > 0)
						{
							StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_CORRECTED");
						}
						else if(Checksum < 0)
						{
							StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_WRONG", Path.GetFileName(dlg.FileName));
							return;
						}
					}
				}

				// copy
				U.BufferToORI(buffer, 0, (uint)buffer.Length, ref U.ORI_TCM);
				textBoxDescORI2.Text = Path.GetFileName(dlg.FileName);

				buttonAnnullaORI2.Enabled = true; //act button on file ORI

				//act browse button MOD1 TCM
				buttonBrowseMOD1_2.Enabled = true;

				//act browse button MOD2 TCM
				buttonBrowseMOD2_2.Enabled = true;

				// enable button
				EncodeButton.Enabled = true;

				// Keeps the association panel's ORI field in step with the TCM ORI description.
				textBoxAssociaOri.Text = textBoxDescORI2.Text;
			}
		}

		//ECU MOD file
		private void buttonBrowseMOD1_Click(object sender, EventArgs e)
		{
            // Adds a full ECM mod file to slot 1. VerifyModForUpload with EcuMotore true checks
            // its size, file ID and checksum against the ECM ORI. AssignSection then stores it as
            // ECM_MOD1 under the file name, and the slot's association combo is unlocked if a TCM
            // mod is waiting to be linked.
            byte[] buffer = null;
            bool EcuMotore = true;
			OpenFileDialog dlg = new OpenFileDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                // open file
                buffer = File.ReadAllBytes(dlg.FileName);
                // verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName),EcuMotore) != 0)
                    return;
				// Assign data file ->
				U.AssignSection(SECTION_ID.ECM_MOD1, buffer, Path.GetFileName(dlg.FileName));

				// The file name becomes the editable description. EncodeButton_Click writes this
				// text into the section description and refuses to upload while it is empty.
				textBoxDescMOD1.Text = Path.GetFileName(dlg.FileName);
				textBoxDescMOD1.ReadOnly = false;
				buttonAnnullaMOD1.Enabled = true;

                // The combo is enabled only when it has no text yet, either TCM mod slot is
                // present and manual association is off. The two branches differ only in which TCM
                // mod they test, and have the same effect.
                if ((comboBoxAssociaFile1.Text == "") && (U.MOD1_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile1.Enabled = true;
                }
                else if ((comboBoxAssociaFile1.Text == "") && (U.MOD2_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile1.Enabled = true;
                }
			}
		}

		//ECU MOD file
		private void buttonBrowseMOD2_Click(object sender, EventArgs e)
		{
            // Same flow as buttonBrowseMOD1_Click for ECM slot 2, ECM_MOD2 and
            // comboBoxAssociaFile2.
            byte[] buffer = null;
            bool EcuMotore = true;
			OpenFileDialog dlg = new OpenFileDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                // open file
                buffer = File.ReadAllBytes(dlg.FileName);
                // verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName),EcuMotore) != 0)
                    return;

                U.AssignSection(SECTION_ID.ECM_MOD2, buffer, Path.GetFileName(dlg.FileName));
				
				textBoxDescMOD2.Text = Path.GetFileName(dlg.FileName);
				textBoxDescMOD2.ReadOnly = false;
				buttonAnnullaMOD2.Enabled = true;

                if ((comboBoxAssociaFile2.Text == "") && (U.MOD1_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile2.Enabled = true;
                }
                else if ((comboBoxAssociaFile2.Text == "") && (U.MOD2_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile2.Enabled = true;
                }
			}
		}

		//ECU MOD file
		private void buttonBrowseMOD3_Click(object sender, EventArgs e)
		{
            // Same flow as buttonBrowseMOD1_Click for ECM slot 3, ECM_MOD3 and
            // comboBoxAssociaFile3.
            bool EcuMotore = true;
			byte[]			buffer = null;
			OpenFileDialog	dlg = new OpenFileDialog();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// open file
				buffer = File.ReadAllBytes(dlg.FileName);

				// verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName), EcuMotore) != 0)
                    return;

				// Assign data file -> File: 
				U.AssignSection(SECTION_ID.ECM_MOD3, buffer, Path.GetFileName(dlg.FileName));

				textBoxDescMOD3.Text = Path.GetFileName(dlg.FileName);
				textBoxDescMOD3.ReadOnly = false;
				buttonAnnullaMOD3.Enabled = true;

                if ((comboBoxAssociaFile3.Text == "") && (U.MOD1_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile3.Enabled = true;
                }
                else if ((comboBoxAssociaFile3.Text == "") && (U.MOD2_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

				    comboBoxAssociaFile3.Enabled = true;
                }
			}
		}

		//ECU MOD file
		private void buttonBrowseMOD4_Click(object sender, EventArgs e)
		{
            // Same flow as buttonBrowseMOD1_Click for ECM slot 4, ECM_MOD4 and
            // comboBoxAssociaFile4.
            byte[]          buffer = null;
            bool            EcuMotore = true;
			OpenFileDialog	dlg = new OpenFileDialog();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// open file
				buffer = File.ReadAllBytes(dlg.FileName);

				// Verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName), EcuMotore) != 0)
                    return;

				// Assign data file -> File: 
				U.AssignSection(SECTION_ID.ECM_MOD4, buffer, Path.GetFileName(dlg.FileName));
				textBoxDescMOD4.Text = Path.GetFileName(dlg.FileName);
				textBoxDescMOD4.ReadOnly = false;
				buttonAnnullaMOD4.Enabled = true;

                if ((comboBoxAssociaFile4.Text == "") && (U.MOD1_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile4.Enabled = true;
                }
                else if ((comboBoxAssociaFile4.Text == "") && (U.MOD2_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

				    comboBoxAssociaFile4.Enabled = true;
                }
			}
		}

		//ECU MOD file
		private void buttonBrowseMOD5_Click(object sender, EventArgs e)
		{
            // Same flow as buttonBrowseMOD1_Click for ECM slot 5, ECM_MOD5 and
            // comboBoxAssociaFile5.
            byte[]          buffer = null;
            bool            EcuMotore = true;
			OpenFileDialog	dlg = new OpenFileDialog();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// open file
				buffer = File.ReadAllBytes(dlg.FileName);

				// Verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName), EcuMotore) != 0)
                    return;

				// Assign data file -> File: 
				U.AssignSection(SECTION_ID.ECM_MOD5, buffer, Path.GetFileName(dlg.FileName));
				textBoxDescMOD5.Text = Path.GetFileName(dlg.FileName);
				textBoxDescMOD5.ReadOnly = false;
				buttonAnnullaMOD5.Enabled = true;

                if ((comboBoxAssociaFile5.Text == "") && (U.MOD1_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

                    comboBoxAssociaFile5.Enabled = true;
                }
                else if ((comboBoxAssociaFile5.Text == "") && (U.MOD2_TCM.Present == true) && (checkBoxAssocia.Checked == false))
                {
                    if (!panelAssocia.Enabled)
                        panelAssocia.Enabled = true;

					comboBoxAssociaFile5.Enabled = true;
                }
			}
		}

		// TCM MOD file
		private void buttonBrowseMOD1_2_Click(object sender, EventArgs e)
		{
            // Adds a TCM mod to TCM slot 1. The size is checked here and again in
            // VerifyModForUpload (EcuMotore false). The previous description is removed from the
            // combos before AssignSection stores the new file as TCM_MOD1, and the new description
            // is added back at the end.
            byte[] buffer = null;
            bool EcuMotore = false;
			string NomeMod = "";

			OpenFileDialog dlg = new OpenFileDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                // open file
                buffer = File.ReadAllBytes(dlg.FileName);

                // check size
                if (buffer.Length != U.DATA_TCM.CarData.OriSize)
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_FILESIZE_WRONG");
                    return;
                }

                // verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName), EcuMotore) != 0)
                       return;

				// Reads the old description before it is overwritten, so ComboBoxRemoveItem can
				// drop the stale entry from all five combos.
				NomeMod = textBoxDescMOD1_2.Text;

				//if is present a file remove it
				if (NomeMod != "" && NomeMod != "NON PRESENTE")
				{
					ComboBoxRemoveItem(NomeMod);
				}

				// Assign data file 
				U.AssignSection(SECTION_ID.TCM_MOD1, buffer, Path.GetFileName(dlg.FileName));

				// The box shows U.MOD1_TCM.Desc.Description as set by AssignSection, which is the
				// same text ComboBoxAddItem adds below and SearchModTcmFromDesc later matches.
				textBoxDescMOD1_2.Text = U.MOD1_TCM.Desc.Description;

				buttonAnnullaMOD1_2.Enabled = true;

				// The association panel is enabled when manual association is off and any ECM mod
				// is present, or, by the next test, whenever the ECM ORI is present.
				if ((panelAssocia.Enabled == false) && (checkBoxAssocia.Checked == false))
				{
					if ((U.MOD1.Present) || (U.MOD2.Present) || (U.MOD3.Present) || (U.MOD4.Present) || (U.MOD5.Present))
						panelAssocia.Enabled = true;
				}   
				if (panelAssocia.Enabled == false && U.ORI.Present)
				{
					panelAssocia.Enabled = true;
				}
				   
				// Each ECM slot with a MOD present gets its combo enabled while manual association
				// is off; slots without a MOD are left as they are.
				if ((U.MOD1.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile1.Enabled = true;

				if ((U.MOD2.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile2.Enabled = true;

				if ((U.MOD3.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile3.Enabled = true;

				if ((U.MOD4.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile4.Enabled = true;

				if ((U.MOD5.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile5.Enabled = true;

				// Adds the new description to every combo and selects index 0 in the combos of
				// occupied ECM slots.
				ComboBoxAddItem(textBoxDescMOD1_2.Text);
			}
		   
		}

		// TCM MOD file
		private void buttonBrowseMOD2_2_Click(object sender, EventArgs e)
		{
            // Same flow as buttonBrowseMOD1_2_Click for TCM slot 2, TCM_MOD2 and
            // textBoxDescMOD2_2.
            byte[] buffer = null;
            bool EcuMotore = false;
			string NomeMod = "";

			OpenFileDialog dlg = new OpenFileDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                // open file
                buffer = File.ReadAllBytes(dlg.FileName);

                // check size
                if (buffer.Length != U.DATA_TCM.CarData.OriSize)
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_FILESIZE_WRONG");
                    return;
                }

                // verify new mod file
                if (VerifyModForUpload(buffer, Path.GetFileNameWithoutExtension(dlg.FileName), EcuMotore) != 0)
                    return;

				NomeMod = textBoxDescMOD2_2.Text;

				//if is present a file remove it
				if (NomeMod != "" && NomeMod != "NON PRESENTE")
				{
					ComboBoxRemoveItem(NomeMod);
				}

				// Assign data file 
				U.AssignSection(SECTION_ID.TCM_MOD2, buffer, Path.GetFileName(dlg.FileName));

				textBoxDescMOD2_2.Text = U.MOD2_TCM.Desc.Description;

				buttonAnnullaMOD2_2.Enabled = true;

				if ((panelAssocia.Enabled == false) && (checkBoxAssocia.Checked == false))
				{
					if ((U.MOD1.Present) || (U.MOD2.Present) || (U.MOD3.Present) || (U.MOD4.Present) || (U.MOD5.Present))
						panelAssocia.Enabled = true;
				}    
				if (panelAssocia.Enabled == false && U.ORI.Present)
				{
					panelAssocia.Enabled = true;
				}
				   
				if ((U.MOD1.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile1.Enabled = true;

				if ((U.MOD2.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile2.Enabled = true;

				if ((U.MOD3.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile3.Enabled = true;

				if ((U.MOD4.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile4.Enabled = true;

				if ((U.MOD5.Present) && (checkBoxAssocia.Checked == false))
					comboBoxAssociaFile5.Enabled = true;

				ComboBoxAddItem(textBoxDescMOD2_2.Text);
			  
			}
		}

        /// <summary>
        /// Checks a mod file against the ECM unit (EcuMotore true) or the TCM unit. It returns 0
        /// when the file may be used. It returns -1 for a wrong size or a checksum error, a
        /// negative VerifyFileID result as it is, and a positive VerifyFileID result when the user
        /// declines the warning. Callers treat any non-zero value as a refusal.
        /// </summary>
        private int VerifyModForUpload(byte[] Data, string fileName, bool EcuMotore)
        {
            int r;

            if (EcuMotore) //ENGINE ECU
            {
                // check size
                if (Data.Length != U.DATA.CarData.OriSize)
                {
                    // Size must equal the unit's OriSize exactly; the caller shows no further
                    // message.
                    StaticGlobals.LOC.ErrorMessage("IDS_FILESIZE_WRONG");
                    return -1;     // ==> error
                }

                // ORI verify
                r = U.VerifyFileID(Data, U.ORI.M.GetBuffer(), U.DATA);
                // A negative VerifyFileID result, comparing the file with the loaded ORI under the
                // unit's DATA, is a hard error.
                if (r < 0) // ==> error
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_FILEID_ERROR");
                    return r;
                }
            }
            else //TCM ECU
            {
                // check size
                if (Data.Length != U.DATA_TCM.CarData.OriSize)
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_FILESIZE_WRONG");
                    return -1;     // ==> error
                }

                // ORI verify
                r = U.VerifyFileID(Data, U.ORI_TCM.M.GetBuffer(), U.DATA_TCM);
                if (r < 0) // ==> error
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_FILEID_ERROR");
                    return r;
                }
            }

            // File MOD 1 info confirm
            if (r > 0)
            {
                // A positive VerifyFileID result is only a warning. Answering No returns that
                // positive value, which callers treat as a refusal; Yes continues to the checksum
                // step.
                if (StaticGlobals.LOC.QuestionMessage("IDS_FILEID_WARNING").Equals(DialogResult.No))
                    return r;
            }

            //new controls
            if (EcuMotore)//ECU MOD
            {
                // Same PrtFlags rule as for ORI files: bit 25 set skips the calculation (with a
                // warning when bit 24 is clear), otherwise CalcolaChecksum runs with a final true
                // against the loaded ORI.
                if (U.DATA.CarData.CksCode != 0)
                {
                    if (StaticGlobals.Common.BitValue(U.DATA.CarData.PrtFlags, 25) == true) // bit index 25
                    {
                        if (StaticGlobals.Common.BitValue(U.DATA.CarData.PrtFlags, 24) == false) // bit index 24
                        {
                            StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_NOT_TESTED");
                        }
                    }
                    else
                    {
                        // A positive result is accepted with a "corrected" message and a negative
                        // one rejects the file; r is not returned after this point.
                        r = SYRIMEXChecksum.CalcolaChecksum((int)U.DATA.CarData.CksCode, Data, U.ORI.M.GetBuffer(), Data.Length, true);

                        if (r > 0)
                        {
                            StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_CORRECTED");
                        }
                        else if (r < 0)
                        {
                            StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_WRONG", fileName);
                            return -1;
                        }
                    }
                }
            }
            //TCM MOD
            else
            {
                if (U.DATA_TCM.CarData.CksCode != 0)
                {
                    if (StaticGlobals.Common.BitValue(U.DATA_TCM.CarData.PrtFlags, 25) == true) // bit index 25
                    {
                        if (StaticGlobals.Common.BitValue(U.DATA_TCM.CarData.PrtFlags, 24) == false) // bit index 24
                        {
                            StaticGlobals.LOC.WarningMessage("IDS_FILE_CKS_NOT_TESTED");
                        }
                    }
                    else
                    {

                        r = SYRIMEXChecksum.CalcolaChecksum((int)U.DATA_TCM.CarData.CksCode, Data, U.ORI_TCM.M.GetBuffer(), Data.Length, true);

                        if (r > 0)
                        {
                            StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_CORRECTED");
                        }
                        else if (r < 0)
                        {
                            StaticGlobals.LOC.WaitMessage("IDS_FILE_CKS_WRONG", fileName);
                            return -1;
                        }
                    }
                }
               
            }
            // Reached when every check passed or was waived.
            return 0;
        }


		/// <summary>
		/// Removes the ECM ORI from U after confirmation, together with every ECM mod and diff slot
		/// that depends on it. It also empties all five association combos and disables the
		/// association panel. The upload button stays enabled while a TCM ORI is still present.
		/// Nothing is cleared on the unit here; that happens in EncodeButton_Click.
		/// </summary>
		private void buttonAnnullaORI_Click(object sender, EventArgs e)
		{
			// do you want to delete ori
			if(StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "ORI") == DialogResult.No)
			{
				return;
			}

			// confirm delete ori
			U.ORI.Present 					= false;
			textBoxDescORI.Text				= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");

			buttonAnnullaORI.Enabled		= false;

			//mod1
			U.MOD1.Present					= false;
			U.DIFF1.Present					= false;
			textBoxDescMOD1.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD1.ReadOnly		= true;
			
			//disable MOD1 browse button
			buttonBrowseMOD1.Enabled		= false;
			buttonAnnullaMOD1.Enabled		= false;

			
			//mod2
			U.MOD2.Present					= false;
			U.DIFF2.Present					= false;
			textBoxDescMOD2.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD2.ReadOnly		= true;
			//disable MOD2 browse button
			buttonBrowseMOD2.Enabled		= false;
			buttonAnnullaMOD2.Enabled		= false;
			
			
			//mod3
			U.MOD3.Present					= false;
			U.DIFF3.Present					= false;
			textBoxDescMOD3.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD3.ReadOnly		= true;
			buttonBrowseMOD3.Enabled		= false;
			buttonAnnullaMOD3.Enabled		= false;


			//mod4
			U.MOD4.Present					= false;
			U.DIFF4.Present					= false;
			textBoxDescMOD4.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD4.ReadOnly		= true;
			buttonBrowseMOD4.Enabled		= false;
			buttonAnnullaMOD4.Enabled		= false;


			//mod5
			U.MOD5.Present					= false;
			U.DIFF5.Present					= false;
			textBoxDescMOD5.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD5.ReadOnly		= true;
			buttonBrowseMOD5.Enabled		= false;
			buttonAnnullaMOD5.Enabled		= false;

			//combo box TCM
			comboBoxAssociaFile1.Items.Clear();
			comboBoxAssociaFile2.Items.Clear();
			comboBoxAssociaFile3.Items.Clear();
			comboBoxAssociaFile4.Items.Clear();
			comboBoxAssociaFile5.Items.Clear();

			//disabilita il pannello di associaizone
			panelAssocia.Enabled = false;

			//the upload button is disabled only if the ORI TCM file is not present
			if (U.ORI_TCM.Present == false)
				EncodeButton.Enabled = false;

		}

		/// <summary>
		/// TCM counterpart of buttonAnnullaORI_Click. It re-enables the TCM ORI browse button,
		/// clears both TCM mod slots and the combos, and disables uploading only when no ECM ORI
		/// remains.
		/// </summary>
		private void buttonAnnullaORI2_Click(object sender, EventArgs e)
		{

			// do you want to delete ori
			if (StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "ORI") == DialogResult.No)
			{
				return;
			}

			// confirm delete ori
			U.ORI_TCM.Present           = false;
			textBoxDescORI2.Text        = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			buttonBrowseORI2.Enabled    = true;
			buttonAnnullaORI2.Enabled   = false;

			//mod1
			U.MOD1_TCM.Present          = false;
			textBoxDescMOD1_2.Text      = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            buttonBrowseMOD1_2.Enabled  = false;
			buttonAnnullaMOD1_2.Enabled = false;


			//mod2
			U.MOD2_TCM.Present          = false;
			textBoxDescMOD2_2.Text      = StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
            buttonBrowseMOD2_2.Enabled  = false;
			buttonAnnullaMOD2_2.Enabled = false;
			
			//combo
			comboBoxAssociaFile1.Items.Clear();
			comboBoxAssociaFile2.Items.Clear();
			comboBoxAssociaFile3.Items.Clear();
			comboBoxAssociaFile4.Items.Clear();
			comboBoxAssociaFile5.Items.Clear();

			//disabilita il pannello di associaizone
			panelAssocia.Enabled = false;

			//the upload button is disabled only if the ORI ECU file is not present
			if (U.ORI.Present == false)
				EncodeButton.Enabled = false;

		}

		/// <summary>
		/// Deletes ECM mod slot 1 after confirmation. A slot loaded from a description section is
		/// cleared on the unit at once, and a failure there leaves the form unchanged. A slot
		/// loaded from a file or a MOD/DIFF section is only marked absent in U. Both paths then
		/// reset the text box and the slot's association combo.
		/// </summary>
		private void buttonAnnullaMOD1_Click(object sender, EventArgs e)
		{
			// confirm delete mod
			if(StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD1") == DialogResult.No)
			{
				return;
			}

			// perform delete
			if(MOD1FromDb)
			{
				int r;

				// MOD1IsDiff picks which description section was stored for this slot.
				if(!MOD1IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_MODDESC1);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_DIFFDESC1);

				// On a failed clear nothing local changes, so the user can try again.
				if(r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}
				MOD1FromDb		= false;
				MOD1IsDiff		= false;
				buttonBrowseMOD1.Enabled = true;
			}
			else
			{
				// The MOD1 and DIFF1 flags are both reset, so EncodeButton_Click neither validates
				// nor writes this slot.
				U.MOD1.Present	= false;
				U.DIFF1.Present = false;
			}
			textBoxDescMOD1.Text		= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD1.ReadOnly	= true;
			buttonAnnullaMOD1.Enabled	= false;
			// Emptying the combo text keeps EncodeButton_Click's missing-association check from
			// counting this slot.
			comboBoxAssociaFile1.Enabled = false;
			comboBoxAssociaFile1.Text	= "";
		}

		/// <summary>
		/// Same flow as buttonAnnullaMOD1_Click for ECM slot 2.
		/// </summary>
		private void buttonAnnullaMOD2_Click(object sender, EventArgs e)
		{
			// confirm delete mod
			if(StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD2") == DialogResult.No)
			{
				return;
			}

			// perform delete
			if(MOD2FromDb)
			{
				int r;

				if(!MOD2IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_MODDESC2);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_DIFFDESC2);

				if(r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}
				MOD2FromDb					= false;
				MOD2IsDiff					= false;
				buttonBrowseMOD2.Enabled	= true;

			}
			else
			{
				U.MOD2.Present			= false;
				U.DIFF2.Present			= false;
			}
			
			textBoxDescMOD2.Text		= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD2.ReadOnly	= true;
			buttonAnnullaMOD2.Enabled	= false;
			comboBoxAssociaFile2.Enabled = false;
			comboBoxAssociaFile2.Text	= "";

		}

		/// <summary>
		/// Same flow as buttonAnnullaMOD1_Click for ECM slot 3.
		/// </summary>
		private void buttonAnnullaMOD3_Click(object sender, EventArgs e)
		{
			// confirm delete mod
			if(StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD3") == DialogResult.No)
			{
				return;
			}

			// perform delete
			if(MOD3FromDb)
			{
				int r;

				if(!MOD3IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_MODDESC3);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_DIFFDESC3);
				

				if(r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}
				MOD3FromDb					= false;
				MOD3IsDiff					= false;
				buttonBrowseMOD3.Enabled	= true;
			}
			else
			{
				U.MOD3.Present			= false;
				U.DIFF3.Present			= false;
			}
			
			textBoxDescMOD3.Text		= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD3.ReadOnly	= true;
			buttonAnnullaMOD3.Enabled	= false;
			comboBoxAssociaFile3.Enabled = false;
			comboBoxAssociaFile3.Text   = "";

		}

		/// <summary>
		/// Same flow as buttonAnnullaMOD1_Click for ECM slot 4.
		/// </summary>
		private void buttonAnnullaMOD4_Click(object sender, EventArgs e)
		{
			// confirm delete mod
			if(StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD4") == DialogResult.No)
			{
				return;
			}

			// perform delete
			if(MOD4FromDb)
			{
				int r;

				if(!MOD4IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_MODDESC4);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_DIFFDESC4);

				if(r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}
				MOD4FromDb					= false;
				MOD4IsDiff					= false;
				buttonBrowseMOD4.Enabled	= true;
			}
			else
			{
				U.MOD4.Present			= false;
				U.DIFF4.Present			= false;
			}
			
			textBoxDescMOD4.Text		= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD4.ReadOnly	= true;
			buttonAnnullaMOD4.Enabled	= false;
			comboBoxAssociaFile4.Enabled = false;
			comboBoxAssociaFile4.Text   = "";
		}

		/// <summary>
		/// Same flow as buttonAnnullaMOD1_Click for ECM slot 5.
		/// </summary>
		private void buttonAnnullaMOD5_Click(object sender, EventArgs e)
		{
            // confirm delete mod
            if (StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD5") == DialogResult.No)
            {
                return;
            }

			// perform delete
			if(MOD5FromDb)
			{
				int r;

				if(!MOD5IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_MODDESC5);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.ECM_DIFFDESC5);

				if(r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}
				MOD5FromDb					= false;
				MOD5IsDiff					= false;
				buttonBrowseMOD5.Enabled	= true;
			}
			else
			{
				U.MOD5.Present			= false;
				U.DIFF5.Present			= false;
			}
			
			textBoxDescMOD5.Text		= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			textBoxDescMOD5.ReadOnly	= true;
			buttonAnnullaMOD5.Enabled	= false;
			comboBoxAssociaFile5.Enabled = false;
			comboBoxAssociaFile5.Text   = "";
		}

		/// <summary>
		/// Deletes TCM mod slot 1 after confirmation. A description-only slot is cleared on the
		/// unit as TCM_MODDESC1 or TCM_DIFFDESC1; otherwise U.MOD1_TCM and U.DIFF1_TCM are marked
		/// absent. Its description is then removed from the association combos.
		/// </summary>
		private void buttonAnnullaMOD1_2_Click(object sender, EventArgs e)
		{
			//delete
			if (StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD1") == DialogResult.No)
			{
				return;
			}

			// perform delete
			if (MOD1_2FromDb)
			{
				int r;

				if (!MOD1_2IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.TCM_MODDESC1);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.TCM_DIFFDESC1);

				if (r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}

				MOD1_2FromDb                = false;
				MOD1_2IsDiff                = false;
				buttonBrowseMOD1_2.Enabled  = true;
			}
			else
			{
				U.MOD1_TCM.Present          = false;
				U.DIFF1_TCM.Present         = false;
			}

			// Must run before the text is reset, since ComboBoxRemoveItem finds the entry by the
			// current description.
			ComboBoxRemoveItem(textBoxDescMOD1_2.Text);

			textBoxDescMOD1_2.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			buttonAnnullaMOD1_2.Enabled		= false;
		}

		/// <summary>
		/// Same flow as buttonAnnullaMOD1_2_Click for TCM slot 2.
		/// </summary>
		private void buttonAnnullaMOD2_2_Click(object sender, EventArgs e)
		{
			// confirm delete mod
			if (StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_DELETE_FILE", "MOD2") == DialogResult.No)
			{
				return;
			}

			// perform delete
			if (MOD2_2FromDb)
			{
				int r;

				if (!MOD2_2IsDiff)
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.TCM_MODDESC2);
				else
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)SECTION_ID.TCM_DIFFDESC2);

				if (r != 0)
				{
					StaticGlobals.LOC.ErrorMessage("USB_REMOVE_FILE_ERR");
					return;
				}
				MOD2_2FromDb                = false;
				MOD2_2IsDiff                = false;
				buttonBrowseMOD2_2.Enabled  = true;

			}
			else
			{
				U.MOD2_TCM.Present          = false;
				U.DIFF2_TCM.Present         = false;
			}
			ComboBoxRemoveItem(textBoxDescMOD2_2.Text);
			textBoxDescMOD2_2.Text			= StaticGlobals.LOC.GetString("IDS_NOT_PRESENT");
			buttonAnnullaMOD2_2.Enabled		= false;
		}


		// ================= Upload button ===========================
		private void EncodeButton_Click(object sender, EventArgs e)
		{
			// Writes U back to the unit in four steps: validate the form, clear the old sections,
			// upload ORIs, mods or diffs, SWPCs and the association table, then close the session.
			// Any non-zero result jumps to MY_EXIT, which closes the session and reports the code.
			// Success or failure, the upload button ends disabled.
			int   r;
			byte[]					buffer;
            #region Integrity data control
            // desc check
            if(((U.MOD1.Present || U.DIFF1.Present) && (textBoxDescMOD1.Text.Length == 0)) ||
					((U.MOD2.Present || U.DIFF2.Present) && (textBoxDescMOD2.Text.Length == 0)) ||
					((U.MOD3.Present || U.DIFF3.Present) && (textBoxDescMOD3.Text.Length == 0)) ||
					((U.MOD4.Present || U.DIFF4.Present) && (textBoxDescMOD4.Text.Length == 0)) ||
					((U.MOD5.Present || U.DIFF5.Present) && (textBoxDescMOD5.Text.Length == 0)) ||
                    ((U.MOD1_TCM.Present || U.DIFF1_TCM.Present) && (textBoxDescMOD1_2.Text.Length == 0)) ||
					((U.MOD2_TCM.Present || U.DIFF2_TCM.Present) && (textBoxDescMOD2_2.Text.Length == 0)))
			{
				// Refuses to upload any present MOD or DIFF slot, ECM or TCM, whose description
				// box is empty, since that text becomes the stored description.
				StaticGlobals.LOC.WarningMessage("IDS_MOD_DESC_REQUIRED");
				return;
			}

			// check on file ori ECM and TCM
			if ((!U.ORI.Present && U.DATA.Present) || (!U.ORI_TCM.Present && U.DATA_TCM.Present))
			{
				// Each unit that has DATA needs its ORI loaded, because diffs and checks are
				// computed against it.
				StaticGlobals.LOC.WarningMessage("IDS_ORI_FILE_REQUIRED");
				return;
			}

			// Any TCM mod or diff counts as something the ECM mods must be linked to.
			bool TCMpresent     = (U.MOD1_TCM.Present || U.MOD2_TCM.Present);
			bool TCMdiffpresent = (U.DIFF1_TCM.Present || U.DIFF2_TCM.Present);

			// Because && binds tighter than ||, each line is one case: ECM slot n holds a MOD or
			// DIFF, some TCM mod exists, and comboBoxAssociaFile n is empty. For example, MOD2
			// present, MOD1_TCM present and comboBoxAssociaFile2 blank stop the upload.
			if (((U.MOD1.Present) || (U.DIFF1.Present)) && (TCMpresent || TCMdiffpresent) && (comboBoxAssociaFile1.Text == "") ||
				((U.MOD2.Present) || (U.DIFF2.Present)) && (TCMpresent || TCMdiffpresent) && (comboBoxAssociaFile2.Text == "") ||
				((U.MOD3.Present) || (U.DIFF3.Present)) && (TCMpresent || TCMdiffpresent) && (comboBoxAssociaFile3.Text == "") ||
				((U.MOD4.Present) || (U.DIFF4.Present)) && (TCMpresent || TCMdiffpresent) && (comboBoxAssociaFile4.Text == "") ||
				((U.MOD5.Present) || (U.DIFF5.Present)) && (TCMpresent || TCMdiffpresent) && (comboBoxAssociaFile5.Text == ""))   
			{
				StaticGlobals.LOC.WarningMessage("IDS_ASSOCIATE_MISSING");
				return;
			} 
			#endregion
            #region Write files to Back Unit data bank

			// disable button
			EncodeButton.Enabled = false;
			// The button is disabled before writing starts and stays disabled at the end; a new
			// read or a new file selection enables it again.
			Cursor = Cursors.WaitCursor;
			StaticGlobals.DisplayStatus("IDS_WRITING");

			// start uploading
			r = StaticGlobals.PWGIII.Open_Unique(0);

			// A failed open skips all writing and goes to MY_EXIT with that result.
			if (r == 0)
			{
				// remove previous data
				foreach (SECTION_ID sectId in Enum.GetValues(typeof(SECTION_ID)))
				{
					// keep data and description sections
					switch (sectId)
					{
						// Data, reserved and description sections survive the rewrite, so
						// description-only slots kept on the unit (the FromDb slots) are not lost.
						case SECTION_ID.ECM_DATA:
						case SECTION_ID.ECM_RESERVED3:
						case SECTION_ID.ECM_RESERVED4:
						case SECTION_ID.ECM_RESERVED5:
						case SECTION_ID.TCM_DATA:
						case SECTION_ID.TCM_RESERVED18:
						case SECTION_ID.ECM_MODDESC1:
						case SECTION_ID.ECM_MODDESC2:
						case SECTION_ID.ECM_MODDESC3:
						case SECTION_ID.ECM_MODDESC4:
						case SECTION_ID.ECM_MODDESC5:
						case SECTION_ID.TCM_MODDESC1:
						case SECTION_ID.TCM_MODDESC2:
						case SECTION_ID.ECM_DIFFDESC1:
						case SECTION_ID.ECM_DIFFDESC2:
						case SECTION_ID.ECM_DIFFDESC3:
						case SECTION_ID.ECM_DIFFDESC4:
						case SECTION_ID.ECM_DIFFDESC5:
						case SECTION_ID.TCM_DIFFDESC1:
						case SECTION_ID.TCM_DIFFDESC2:
							continue;
					}

					// Every other SECTION_ID value is cleared, for example ECM_ORI, ECM_MOD1 and
					// ASSOCIATE; they are written again below only if U still holds them.
					r = StaticGlobals.PWGIII.Clear_Unique(0, (byte)sectId);
					if (r != 0) goto MY_EXIT;
				} //clear all the selected section

				//Check presence of data to upload
				bool CheckPresenceDataECM = CheckDataPresence(true);
				// Re-reads the header after clearing to see which DATA sections remain; each
				// unit's sections are written only when its DATA is still on the unit.
				bool CheckPresenceDataTCM = CheckDataPresence(false);

				// ORI file
				if (U.ORI.Present && (CheckPresenceDataECM == true))
				{
					// The ORI is written first, compressed with GenericCompress when the unit uses
					// compression.
					buffer = U.ORIToBuffer(U.ORI);

					// compress
					if (Compressed)
					{
						r = U.GenericCompress(ref buffer); if (r != 0) goto MY_EXIT;
					}

					r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_ORI, buffer, buffer.Length); if (r != 0) goto MY_EXIT;
				}

				//Check file available Ori TCM
				if (U.ORI_TCM.Present && (CheckPresenceDataTCM == true))
				{
					// Same for the TCM ORI, as TCM_ORI.
					buffer = U.ORIToBuffer(U.ORI_TCM);

					// compress
					if (Compressed)
					{
						r = U.GenericCompress(ref buffer); if (r != 0) goto MY_EXIT;
					}

					r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.TCM_ORI, buffer, buffer.Length); if (r != 0) goto MY_EXIT;
				}

				//This for ECM Motore


				// MOD 1 file
				if (U.MOD1.Present && (CheckPresenceDataECM == true))
				{
					// CreateDiff is given DATA.DiffArea, U.ORI and U.MOD1 and fills U.DIFF1. If
					// U.DIFF1.Present is then true, only the diff is written as ECM_DIFF1;
					// otherwise the full image goes up as ECM_MOD1.
					U.CreateDiff(U.DATA.DiffArea, U.ORI, ref U.MOD1, ref U.DIFF1);

					if (U.DIFF1.Present)
					{
						U.StringToDesc(textBoxDescMOD1.Text, ref U.DIFF1.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF1);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						// Both branches leave their result in r, which is tested once after the
						// if/else.
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_DIFF1, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD1.Text, ref U.MOD1.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD1);

						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_MOD1, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}

				// MOD 2 file
				if (U.MOD2.Present && (CheckPresenceDataECM == true))
				{
					// create diff
					U.CreateDiff(U.DATA.DiffArea, U.ORI, ref U.MOD2, ref U.DIFF2);

					// Same diff-or-full choice for slot 2, as ECM_DIFF2 or ECM_MOD2; slots 3 to 5
					// below follow the same pattern.
					if (U.DIFF2.Present)
					{
						U.StringToDesc(textBoxDescMOD2.Text, ref U.DIFF2.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF2);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_DIFF2, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD2.Text, ref U.MOD2.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD2);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_MOD2, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}

				// MOD 3 file
				if (U.MOD3.Present && (CheckPresenceDataECM == true))
				{
					// create diff
					U.CreateDiff(U.DATA.DiffArea, U.ORI, ref U.MOD3, ref U.DIFF3);
					if (U.DIFF3.Present)
					{
						U.StringToDesc(textBoxDescMOD3.Text, ref U.DIFF3.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF3);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_DIFF3, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD3.Text, ref U.MOD3.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD3);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_MOD3, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}

				// MOD 4 file
				if (U.MOD4.Present && (CheckPresenceDataECM == true))
				{
					// create diff
					U.CreateDiff(U.DATA.DiffArea, U.ORI, ref U.MOD4, ref U.DIFF4);
					if (U.DIFF4.Present)
					{
						U.StringToDesc(textBoxDescMOD4.Text, ref U.DIFF4.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF4);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_DIFF4, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD4.Text, ref U.MOD4.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD4);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_MOD4, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}

				// MOD 5 file
				if (U.MOD5.Present && (CheckPresenceDataECM == true))
				{
					// create diff
					U.CreateDiff(U.DATA.DiffArea, U.ORI, ref U.MOD5, ref U.DIFF5);
					if (U.DIFF5.Present)
					{
						U.StringToDesc(textBoxDescMOD5.Text, ref U.DIFF5.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF5);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_DIFF5, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD5.Text, ref U.MOD5.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD5);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_MOD5, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}


				//This for TCM
				// MOD 1 file
				if (U.MOD1_TCM.Present && (CheckPresenceDataTCM == true))
				{
					// TCM slots use DATA_TCM.DiffArea and U.ORI_TCM and are written as TCM_DIFF1
					// or TCM_MOD1.
					U.CreateDiff(U.DATA_TCM.DiffArea, U.ORI_TCM, ref U.MOD1_TCM, ref U.DIFF1_TCM);

					if (U.DIFF1_TCM.Present)
					{
						U.StringToDesc(textBoxDescMOD1_2.Text, ref U.DIFF1_TCM.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF1_TCM);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.TCM_DIFF1, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD1_2.Text, ref U.MOD1_TCM.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD1_TCM);

						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.TCM_MOD1, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}

				// MOD 2 file
				if (U.MOD2_TCM.Present && (CheckPresenceDataTCM == true))
				{
					// create diff
					U.CreateDiff(U.DATA_TCM.DiffArea, U.ORI_TCM, ref U.MOD2_TCM, ref U.DIFF2_TCM);

					if (U.DIFF2_TCM.Present)
					{
						U.StringToDesc(textBoxDescMOD2_2.Text, ref U.DIFF2_TCM.Data.Desc); // <- mod description
						buffer = U.DIFFToBuffer(U.DIFF2_TCM);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedDiff(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.TCM_DIFF2, buffer, buffer.Length); 
					}
					else
					{
						U.StringToDesc(textBoxDescMOD2_2.Text, ref U.MOD2_TCM.Desc); // <- mod description
						buffer = U.MODToBuffer(U.MOD2_TCM);
						// compress
						if (Compressed)
						{
							r = U.CreateCompressedMod(ref buffer); if (r != 0) goto MY_EXIT;
						}
						r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.TCM_MOD2, buffer, buffer.Length); 
					} if (r != 0) goto MY_EXIT;
				}


				//SWPC file for ECM
				if (U.SWPC.Present && (CheckPresenceDataECM == true))
				{
					// The SWPC is written back with any FileLoaded value set by the ORI checks or
					// download.
					buffer = U.SWPCToBuffer(U.SWPC);
					// compress
					if (Compressed)
					{
						r = U.GenericCompress(ref buffer); if (r != 0) goto MY_EXIT;
					}
					r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ECM_SWPC, buffer, buffer.Length); if (r != 0) goto MY_EXIT;
				}

				//SWPC file for TCM
				if (U.SWPC_TCM.Present && (CheckPresenceDataTCM == true))
				{
					// Same for the TCM SWPC.
					buffer = U.SWPCToBuffer(U.SWPC_TCM);
					// compress
					if (Compressed)
					{
						r = U.GenericCompress(ref buffer); if (r != 0) goto MY_EXIT;
					}
					r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.TCM_SWPC, buffer, buffer.Length); if (r != 0) goto MY_EXIT;

				}

				// Next free index in U.ASSOCIATE.EcmTcm; the entries are packed, and the final
				// count becomes Occorrenze.
				int i = 0;

				// The association table is written only when one was loaded from the unit and both
				// units still have their DATA.
				if (U.ASSOCIATE.Present && (CheckPresenceDataECM == true) && (CheckPresenceDataTCM == true))
				{
					// Manual mode skips the entry loop, so i stays 0 and the table goes up with
					// Occorrenze 0.
					if (checkBoxAssocia.Checked == true)
						U.ASSOCIATE.TipoGestione = TcmManual;
					else
						U.ASSOCIATE.TipoGestione = TcmAutomatic;

					if (U.ASSOCIATE.TipoGestione == TcmAutomatic)
					{
						// MOD 1 file
						if (U.MOD1.Present)
						{
							// A slot gets an entry only if it holds a MOD, some TCM mod is present
							// and its combo has text. Example: MOD1 and MOD3 linked, MOD2 unlinked
							// gives entries 0 and 1 and Occorrenze 2.
							if ((U.MOD1_TCM.Present == true) || (U.MOD2_TCM.Present == true))
							{
								if (comboBoxAssociaFile1.Text != "")
								{
									if (U.DIFF1.Present == true)
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_DIFF1;
									else
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_MOD1;

									// The ECM hash is taken over the full MOD1 image held in U,
									// whether the slot was written as a mod or as a diff.
									byte[] bufferToCompute = U.MOD1.M.ToArray();

									// Fills EcmTcm[i] with the ECM MD5, the TCM section matched
									// from the combo text, and that TCM mod's MD5.
									AddItemToAssociateSection(i, bufferToCompute, comboBoxAssociaFile1.Text, U.DATA.MD5Area, U.DATA_TCM.MD5Area);
								   
									
									i++;
								}
							}
						}

						// MOD 2 file
						if (U.MOD2.Present)
						{
							if ((U.MOD1_TCM.Present == true) || (U.MOD2_TCM.Present == true))
							{
								if (comboBoxAssociaFile2.Text != "")
								{
									if (U.DIFF2.Present == true)
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_DIFF2;
									else
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_MOD2;

									byte[] bufferToCompute = U.MOD2.M.ToArray();

									AddItemToAssociateSection(i, bufferToCompute, comboBoxAssociaFile2.Text, U.DATA.MD5Area, U.DATA_TCM.MD5Area);
								   
									
									i++;
								}
							}
						}

						// MOD 3 file
						if (U.MOD3.Present)
						{
							if ((U.MOD1_TCM.Present == true) || (U.MOD2_TCM.Present == true))
							{
								if (comboBoxAssociaFile3.Text != "")
								{
									if (U.DIFF3.Present == true)
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_DIFF3;
									else
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_MOD3;

									byte[] bufferToCompute = U.MOD3.M.ToArray();

									AddItemToAssociateSection(i, bufferToCompute, comboBoxAssociaFile3.Text, U.DATA.MD5Area, U.DATA_TCM.MD5Area);
								   
									i++;
								}
							}
						}

						// MOD 4 file
						if (U.MOD4.Present)
						{
							if ((U.MOD1_TCM.Present == true) || (U.MOD2_TCM.Present == true))
							{
								if (comboBoxAssociaFile4.Text != "")
								{
									if (U.DIFF4.Present == true)
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_DIFF4;
									else
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_MOD4;

									byte[] bufferToCompute = U.MOD4.M.ToArray();

									AddItemToAssociateSection(i, bufferToCompute, comboBoxAssociaFile4.Text, U.DATA.MD5Area, U.DATA_TCM.MD5Area);
								   
									i++;
								}
							}
						}

						// MOD 5 file
						if (U.MOD5.Present)
						{
							if ((U.MOD1_TCM.Present == true) || (U.MOD2_TCM.Present == true))
							{
								if (comboBoxAssociaFile5.Text != "")
								{
									if (U.DIFF5.Present == true)
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_DIFF5;
									else
										U.ASSOCIATE.EcmTcm[i].SectionECM = (byte)SECTION_ID.ECM_MOD5;

									byte[] bufferToCompute = U.MOD5.M.ToArray();

									AddItemToAssociateSection(i, bufferToCompute, comboBoxAssociaFile5.Text, U.DATA.MD5Area, U.DATA_TCM.MD5Area);
								   
									i++;
								}
							}
						}
					}

					// SET number valid elements READ!
					U.ASSOCIATE.Occorrenze = (byte)i;
					// Write Association section
					buffer = U.ASSOCIATEToBuffer(U.ASSOCIATE);
					// compress
					if (Compressed)
					{
						r = U.GenericCompress(ref buffer); if (r != 0) goto MY_EXIT;
					}
					r = StaticGlobals.PWGIII.UploadSection(0, (byte)SECTION_ID.ASSOCIATE, buffer, buffer.Length); if (r != 0) goto MY_EXIT;
			}

			// wait box
			StaticGlobals.DisplayStatus("IDS_PLEASE_WAIT");
			// Shown while Close_Unique runs; its result decides the final message at MY_EXIT.
			Cursor.Current = Cursors.WaitCursor;

			// close file
			r = StaticGlobals.PWGIII.Close_Unique(0);
			}
			#endregion
		   
			// Reached by every path, including the normal end; r still holds the last device
			// result.
			MY_EXIT:
			Cursor = Cursors.Default;

			// On any error the session is closed again here, so an early jump does not leave it
			// open.
			if(r != 0)
			{
				StaticGlobals.PWGIII.Close_Unique(0);
				StaticGlobals.LOC.ErrorMessage("IDS_COMM_ERROR", r);
			}
			else
				StaticGlobals.LOC.WaitMessage("IDS_WRITE_OK");

			StaticGlobals.DisplayStatus("IDS_READY");
			// Disabled whatever the outcome, so the same content cannot be uploaded twice without
			// a new change.
			EncodeButton.Enabled = false;
		}

		/// <summary>
		/// Reports whether the unit's index lists the ECM_DATA or TCM_DATA section. It reads the
		/// header afresh and overwrites U.INDEX. A failed header read gives false, which makes
		/// EncodeButton_Click skip that unit.
		/// </summary>
		private bool CheckDataPresence(bool isECM)
		{
			bool Data_Present = false;

			byte[] buffer = null;
			int SectionCheck = -1;

			if (isECM == true)
				SectionCheck = (byte)SECTION_ID.ECM_DATA;
			else
				SectionCheck = (byte)SECTION_ID.TCM_DATA;
			
			// Any non-zero result from Read_Header is treated as "no data".
			if (StaticGlobals.PWGIII.Read_Header(0, ref buffer) != 0)
				return Data_Present;                // ==> error

			// Buffer to Header
			U.BufferToINDEX(buffer, 0, ref U.INDEX);

			foreach (s_INDEX_ENTRY tmpEntry in U.INDEX.SectionList)
			{
				// Type is compared with the byte value of the chosen section ID, widened to int.
				if (tmpEntry.Type == SectionCheck)
				{
					Data_Present = true;
					break;
				}//if (tmpEntry.Type == SectionCheck)
			}//foreach (s_INDEX_ENTRY tmpEntry in U.INDEX.SectionList)
			
			return Data_Present;

		}

		// ================= Other event handlers ===========================

		// set message handle only if form is visible
		private void UploadForm_VisibleChanged(object sender, EventArgs e)
		{
			// The form's handle is registered with StaticGlobals only while the form is visible,
			// and the registration is removed when it hides.
			if (Visible == true)
			{
				StaticGlobals.SetMessageHandle(Handle);
			}
			else
			{
				StaticGlobals.ResetMessageHandle();
			}
		}

		private void EncodeButton_EnabledChanged(object sender, EventArgs e)
		{
			// Grey colors while disabled and sky blue while enabled, applied whenever any handler
			// toggles the button.
			if (EncodeButton.Enabled == false)
			{
				EncodeButton.BackColor = Color.Gainsboro;
				EncodeButton.ForeColor = Color.Silver;
			}
			else
			{
				EncodeButton.BackColor = Color.LightSkyBlue;
				EncodeButton.ForeColor = Color.Black;
			}
		}


		/// <summary>
		/// Adds a TCM description to each association combo that lacks it, so repeated calls create
		/// no duplicates. It then selects index 0 in the combos of ECM slots holding a MOD or DIFF.
		/// </summary>
		private void ComboBoxAddItem(string NameMod)
		{
			//add item to combobox
			if (comboBoxAssociaFile1.Items.Contains(NameMod) == false)
				comboBoxAssociaFile1.Items.Add(NameMod);

			if (comboBoxAssociaFile2.Items.Contains(NameMod) == false)
				comboBoxAssociaFile2.Items.Add(NameMod);

			if (comboBoxAssociaFile3.Items.Contains(NameMod) == false)
				comboBoxAssociaFile3.Items.Add(NameMod);

			if (comboBoxAssociaFile4.Items.Contains(NameMod) == false)
				comboBoxAssociaFile4.Items.Add(NameMod);

			if (comboBoxAssociaFile5.Items.Contains(NameMod) == false)
				comboBoxAssociaFile5.Items.Add(NameMod);

			//always get the first item
			if ((U.MOD1.Present) || (U.DIFF1.Present))
				comboBoxAssociaFile1.SelectedIndex = 0;

			// Index 0 is selected again on every call. Example: adding "A" and then "B" leaves the
			// combos of occupied slots showing "A", the first item added.
			if ((U.MOD2.Present) || (U.DIFF2.Present))
				comboBoxAssociaFile2.SelectedIndex = 0;

			if ((U.MOD3.Present) || (U.DIFF3.Present))
				comboBoxAssociaFile3.SelectedIndex = 0;

			if ((U.MOD4.Present) || (U.DIFF4.Present))
				comboBoxAssociaFile4.SelectedIndex = 0;

			if ((U.MOD5.Present) || (U.DIFF5.Present))
				comboBoxAssociaFile5.SelectedIndex = 0;
		}

		/// <summary>
		/// Removes a TCM description from every combo that holds it. A combo left with no items
		/// also has its Text cleared, so the missing-association check in EncodeButton_Click sees
		/// it as empty.
		/// </summary>
		private void ComboBoxRemoveItem(string NameMod)
		{
			//remove item from combobox
			if ( comboBoxAssociaFile1.Items.Contains(NameMod) == true)
			{
				comboBoxAssociaFile1.Items.Remove(NameMod);

				// A combo that still has other items keeps its Text as the control leaves it after
				// Remove.
				if (comboBoxAssociaFile1.Items.Count == 0)
				   comboBoxAssociaFile1.Text = "";
			}
				

			if (comboBoxAssociaFile2.Items.Contains(NameMod) == true)
			{
				comboBoxAssociaFile2.Items.Remove(NameMod);

				if (comboBoxAssociaFile2.Items.Count == 0)
				  comboBoxAssociaFile2.Text = "";
			}

			if (comboBoxAssociaFile3.Items.Contains(NameMod) == true)
			{
				comboBoxAssociaFile3.Items.Remove(NameMod);

				if (comboBoxAssociaFile3.Items.Count == 0)
				   comboBoxAssociaFile3.Text = "";
			}

			if (comboBoxAssociaFile4.Items.Contains(NameMod) == true)
			{
				comboBoxAssociaFile4.Items.Remove(NameMod);

				if (comboBoxAssociaFile4.Items.Count == 0)
				   comboBoxAssociaFile4.Text = "";
			}

			if (comboBoxAssociaFile5.Items.Contains(NameMod) == true)
			{
				comboBoxAssociaFile5.Items.Remove(NameMod);

				if (comboBoxAssociaFile5.Items.Count == 0)
				   comboBoxAssociaFile5.Text = "";
			}
		}

		/// <summary>
		/// Maps a combo's text to the TCM section that EncodeButton_Click records in an association
		/// entry. Slot 1 is checked before slot 2, so identical descriptions resolve to slot 1. A
		/// slot with DIFFn_TCM present yields its DIFF section ID, otherwise its MOD ID.
		/// </summary>
		private byte SearchModTcmFromDesc(string DescFile)
		{

			if (U.DIFF1_TCM.Present == true)
			{
				if (String.Compare(DescFile, textBoxDescMOD1_2.Text) == 0)
			 		return (byte)SECTION_ID.TCM_DIFF1;
			}
			else
			{
				if (String.Compare(DescFile, textBoxDescMOD1_2.Text) == 0)
					return (byte)SECTION_ID.TCM_MOD1;
			}

			if (U.DIFF2_TCM.Present == true)
			{
				if (String.Compare(DescFile, textBoxDescMOD2_2.Text) == 0)
					return (byte)SECTION_ID.TCM_DIFF2;
			}
			else
			{
				if (String.Compare(DescFile, textBoxDescMOD2_2.Text) == 0)
					return (byte)SECTION_ID.TCM_MOD2;
			}

			// 0 means no TCM description matched; AddItemToAssociateSection then leaves that
			// entry's TCM hash untouched.
			return 0;
		}

		/// <summary>
		/// Reverse of SearchModTcmFromDesc, used to show stored associations. The DIFF and MOD IDs
		/// of a slot both map to that slot's current description text, and any other value gives an
		/// empty string.
		/// </summary>
		private void SearchModTcmFromSection(int nSection, ref string DescFile)
		{
			DescFile = "";

			if (nSection == ((byte)SECTION_ID.TCM_DIFF1) || (nSection == ((byte)SECTION_ID.TCM_MOD1)))
			{
				DescFile = String.Copy(textBoxDescMOD1_2.Text);
			}

			// Checked after slot 1 but with disjoint section values, so at most one branch sets
			// the text.
			if (nSection == ((byte)SECTION_ID.TCM_DIFF2) || (nSection == ((byte)SECTION_ID.TCM_MOD2)))
			{
				DescFile = String.Copy(textBoxDescMOD2_2.Text);
			}
		}

		/// <summary>
		/// Fills association entry Index: the MD5 of the ECM image over the ECM areas, the TCM
		/// section found from the combo text, and the MD5 of that TCM mod's image over the TCM
		/// areas.
		/// </summary>
		private void AddItemToAssociateSection(int Index, byte[] buf, string comboText, MD5Area[] AreaMd5Ecm, MD5Area[] AreaMd5Tcm)
		{
			byte[] bufferToCompute = null;

			// MD5 Calculate (ECM)
			bufferToCompute = new byte[buf.Length];
			// MD5Comp.Calculate works on a copy of the caller's bytes.
			Array.Copy(buf, 0, bufferToCompute, 0, buf.Length);
			MD5Comp.Calculate(bufferToCompute, AreaMd5Ecm, ref U.ASSOCIATE.EcmTcm[Index].Md5_ECM);

			//set TCM
			U.ASSOCIATE.EcmTcm[Index].SectionTCM = SearchModTcmFromDesc(comboText);

			// The TCM hash comes from U.MOD1_TCM or U.MOD2_TCM for either the MOD or the DIFF
			// section ID, since U keeps the full TCM image for both.
			if (U.ASSOCIATE.EcmTcm[Index].SectionTCM == (byte)SECTION_ID.TCM_MOD1 || (U.ASSOCIATE.EcmTcm[Index].SectionTCM == (byte)SECTION_ID.TCM_DIFF1))
			{
				MD5Comp.Calculate(U.MOD1_TCM.M.ToArray(), AreaMd5Tcm, ref U.ASSOCIATE.EcmTcm[Index].Md5_TCM);
			}

			if (U.ASSOCIATE.EcmTcm[Index].SectionTCM == (byte)SECTION_ID.TCM_MOD2 || (U.ASSOCIATE.EcmTcm[Index].SectionTCM == (byte)SECTION_ID.TCM_DIFF2))
			{
				MD5Comp.Calculate(U.MOD2_TCM.M.ToArray(), AreaMd5Tcm, ref U.ASSOCIATE.EcmTcm[Index].Md5_TCM);
			}
		}

		/// <summary>
		/// Checking the box switches to manual association and locks all five combos. Unchecking
		/// re-enables only the combos whose ECM slot holds a MOD while some TCM mod is present; the
		/// others keep their state.
		/// </summary>
		private void checkBoxAssocia_CheckedChanged(object sender, EventArgs e)
		{
			// lock all mods
			if (checkBoxAssocia.Checked == true)
			{
				comboBoxAssociaFile1.Enabled = false;
				comboBoxAssociaFile2.Enabled = false;
				comboBoxAssociaFile3.Enabled = false;
				comboBoxAssociaFile4.Enabled = false;
				comboBoxAssociaFile5.Enabled = false;
				return;
			}

			// unlock the mods with a TCM mod to associate
			if (U.MOD1.Present && (U.MOD1_TCM.Present || U.MOD2_TCM.Present))
				comboBoxAssociaFile1.Enabled = true;

			// Same rule for slots 2 to 5: ECM MOD present and at least one TCM mod present.
			if (U.MOD2.Present && (U.MOD1_TCM.Present || U.MOD2_TCM.Present))
				comboBoxAssociaFile2.Enabled = true;

			if (U.MOD3.Present && (U.MOD1_TCM.Present || U.MOD2_TCM.Present))
				comboBoxAssociaFile3.Enabled = true;

			if (U.MOD4.Present && (U.MOD1_TCM.Present || U.MOD2_TCM.Present))
				comboBoxAssociaFile4.Enabled = true;

			if (U.MOD5.Present && (U.MOD1_TCM.Present || U.MOD2_TCM.Present))
				comboBoxAssociaFile5.Enabled = true;
		}


		/// <summary>
		/// Fetches an ORI for a unit from the service, saves it on request and returns its bytes in
		/// Original. Results: 0 success, 1 the device signature failed, 2 extraction failed, 3 the
		/// MD5 check was refused, 4 download failure or an archive name outside the temporary
		/// folder. On 0, bufferSwpc may carry FileLoaded set to 1.
		/// </summary>
		private int SaveFileFromDataBank(s_DATA bufferData, byte[] DataVR, ref s_SWPC bufferSwpc, ref byte[] Original, ref string FileName)
		{
			int r;
			string d = string.Empty;
			string tmp_Dir;
			byte[] downloaded = null;

			//Generate a signature to identify device
			r = StaticGlobals.MakeSignature(0, ref d); if (r != 0) 
				return 1;     // ==> error

			// The calibration description is the lookup ID, with the software description used
			// when the calibration one is empty.
			string data_id_to_check = (!String.IsNullOrEmpty(bufferData.CarData.ECUDesc.CAL.Description)) ? (bufferData.CarData.ECUDesc.CAL.Description) : (bufferData.CarData.ECUDesc.SW.Description);

            string nomeFinale = "";
            string nomeZip = "";
            string FileExt = "";
            // Protocols in this list download by device data through DownloadOriFileVR, and the
            // file name comes back in nomeFinale. All others download by calibration ID, or by software
            // ID when the calibration ID is empty, with a .ori extension on save.
            if (
                bufferData.CarData.PWG_Protocol == 99 || bufferData.CarData.PWG_Protocol == 268 || bufferData.CarData.PWG_Protocol == 100 ||
                bufferData.CarData.PWG_Protocol == 103 || bufferData.CarData.PWG_Protocol == 104 || bufferData.CarData.PWG_Protocol == 105 ||
                bufferData.CarData.PWG_Protocol == 107 || bufferData.CarData.PWG_Protocol == 140 || bufferData.CarData.PWG_Protocol == 170 ||
                bufferData.CarData.PWG_Protocol == 187 || bufferData.CarData.PWG_Protocol == 203 || bufferData.CarData.PWG_Protocol == 108 ||

                bufferData.CarData.PWG_Protocol == 109 || bufferData.CarData.PWG_Protocol == 110 || bufferData.CarData.PWG_Protocol == 111 ||
                bufferData.CarData.PWG_Protocol == 112 || bufferData.CarData.PWG_Protocol == 113 || bufferData.CarData.PWG_Protocol == 114 ||
                bufferData.CarData.PWG_Protocol == 115 || bufferData.CarData.PWG_Protocol == 151 || bufferData.CarData.PWG_Protocol == 213 ||
                bufferData.CarData.PWG_Protocol == 220 || bufferData.CarData.PWG_Protocol == 155 || bufferData.CarData.PWG_Protocol == 231 ||
                
                bufferData.CarData.PWG_Protocol == 224 || bufferData.CarData.PWG_Protocol == 173 || bufferData.CarData.PWG_Protocol == 179 ||
                bufferData.CarData.PWG_Protocol == 195 || bufferData.CarData.PWG_Protocol == 180 || bufferData.CarData.PWG_Protocol == 182 ||
                bufferData.CarData.PWG_Protocol == 185 || bufferData.CarData.PWG_Protocol == 199 ||
                bufferData.CarData.PWG_Protocol == 209 || bufferData.CarData.PWG_Protocol == 217 || bufferData.CarData.PWG_Protocol == 226 ||

                bufferData.CarData.PWG_Protocol == 202 || bufferData.CarData.PWG_Protocol == 206 || bufferData.CarData.PWG_Protocol == 201 ||
                bufferData.CarData.PWG_Protocol == 221 || bufferData.CarData.PWG_Protocol == 139 || bufferData.CarData.PWG_Protocol == 44 ||
                bufferData.CarData.PWG_Protocol == 259 || bufferData.CarData.PWG_Protocol == 260 || bufferData.CarData.PWG_Protocol == 119 ||
                bufferData.CarData.PWG_Protocol == 188 || bufferData.CarData.PWG_Protocol == 6 || bufferData.CarData.PWG_Protocol == 131 ||
                bufferData.CarData.PWG_Protocol == 236 || bufferData.CarData.PWG_Protocol == 196 || bufferData.CarData.PWG_Protocol == 256 ||

                bufferData.CarData.PWG_Protocol == 257 || bufferData.CarData.PWG_Protocol == 258 || bufferData.CarData.PWG_Protocol == 261 ||
                bufferData.CarData.PWG_Protocol == 269 || bufferData.CarData.PWG_Protocol == 270 || bufferData.CarData.PWG_Protocol == 272 ||
                bufferData.CarData.PWG_Protocol == 273 || bufferData.CarData.PWG_Protocol == 275 ||
                bufferData.CarData.PWG_Protocol == 149)
			{
				r = StaticGlobals.PWGService.DownloadOriFileVR(StaticGlobals.masterDevice.Info.OwnerID, DataVR, ref downloaded, ref nomeFinale);
                // For this call a return of 1 is success and gives the archive name; 0 is turned
                // into 2, so like any other non-zero value it ends as result 4 below.
                if (r == 1) // updated
                {
                    nomeZip = nomeFinale;
                    r = 0;
                }
                else if (r == 0)
                    r = 2;
            }
			else
			{
				// The ID-based path names the archive after the lookup ID and proposes a .ori
				// extension when saving, e.g. "ABC123" gives "ABC123.zip" and "ABC123.ori".
				r = StaticGlobals.PWGService.DownloadOriFile(data_id_to_check, StaticGlobals.masterDevice.Info.OwnerID, ref downloaded);

                nomeZip = data_id_to_check + ".zip";
				FileExt = ".ori";
			}
			
			// Any download failure returns 4, which the caller reports as a file-not-found
			// warning.
			if (r != 0) 
				return 4;  // ==> error

			// Downloads are staged in a tmp folder under StaticGlobals.UpdateDir, created when
			// missing and deleted at the end.
			tmp_Dir = Path.Combine(StaticGlobals.UpdateDir, "tmp");

			if (!Directory.Exists(tmp_Dir))
				Directory.CreateDirectory(tmp_Dir);

			string fileZip = Path.Combine(tmp_Dir, nomeZip);

			// The archive path must resolve inside the tmp folder, using a case-insensitive prefix
			// test on full paths with a trailing separator. A name such as "..\x.zip" resolves one
			// level up and returns 4 before anything is written.
			string tmpDirFull = Path.GetFullPath(tmp_Dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(fileZip).StartsWith(tmpDirFull, StringComparison.OrdinalIgnoreCase))
				return 4;  // ==> error

			// Writes the downloaded bytes as the archive file that ZipFile opens below.
			FileStream fs = new FileStream(fileZip, FileMode.Create, FileAccess.Write);
			fs.Write(downloaded, 0, downloaded.Length);
			fs.Close();

			SaveFileDialog saveFile = new SaveFileDialog();

			MemoryStream outputStream = null;
			// A failed entry extraction disposes the archive and returns 2, which the caller
			// reports as a decompress error.
			ZipFile zip = new ZipFile(fileZip);

			// Each entry is extracted into a fresh stream, so only the last entry in the archive
			// is kept. If the archive is empty, outputStream stays null.
			foreach (ZipEntry e in zip)
			{
				outputStream = new MemoryStream();
				r = StaticGlobals.Common.ExtractZipEntry(zip, e.FileName, outputStream);
				if (r < 0) { zip.Dispose(); return 2; }
			}

            zip.Dispose();

			// Same rule as a manual ORI browse: a true Compare is accepted only when every OriMd5
			// byte is 0xAF and the user agrees, which also sets FileLoaded to 1 in the SWPC passed
			// by ref. Otherwise it returns 3.
			if (MD5Comp.Compare(outputStream.ToArray(), bufferData.MD5Area, bufferData.CarData.OriMd5))
			{
				if (bufferData.CarData.OriMd5.All(x => x.Equals(0xAF)) == true)
				{
					if (StaticGlobals.LOC.QuestionMessage("IDS_MD5_DISABLED") == DialogResult.No)
					{
						return 3;   // ==> error
					}
				   bufferSwpc.Data.FileLoaded = 1;
				}
				else
				{
					StaticGlobals.LOC.ErrorMessage("IDS_ORI_FILE_WRONG");
					return 3;       // ==> error
				}
			}

			// Proposes the archive name without its extension plus FileExt; on the
			// DownloadOriFileVR path FileExt is empty.
			saveFile.FileName = Path.GetFileNameWithoutExtension(fileZip) + FileExt;

			if (saveFile.ShowDialog().Equals(DialogResult.OK))
			{
				// Saving is optional; cancelling the dialog still returns the image to the caller.
				FileStream fs2 = new FileStream(saveFile.FileName, FileMode.Create, FileAccess.Write);
				fs2.Write(outputStream.ToArray(), 0, outputStream.ToArray().Length);
				fs2.Close();
			}

			// Original receives a copy of the extracted bytes, which the caller parses into U.ORI
			// or U.ORI_TCM.
			Original = new byte[outputStream.ToArray().Length];
			Array.Copy(outputStream.ToArray(), 0, Original, 0, outputStream.ToArray().Length);

			// Holds the name chosen in the save dialog, or the dialog's initial name when saving
			// was cancelled.
			FileName = Path.GetFileName(saveFile.FileName);

			// Removes the whole tmp folder with the staged archive; a new download creates it
			// again.
			Directory.Delete(tmp_Dir, true);

			return 0;
		}

	}
}

/*! \} */
