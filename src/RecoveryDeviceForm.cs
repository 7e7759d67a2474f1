/*
 * Recovery page that reads the whole device memory into Recovery.bak in the working folder and
 * then writes that same file back to the device. While visible, the page takes the libraries'
 * progress messages into its own WndProc to drive its progress bar and gives them back to the main
 * form when hidden. During the operation the button and the tree menu are disabled, and the status
 * line shows the current step.
 */
namespace RalriTec
{
    using PWGGlobals;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Collections.Generic;

    /// <summary>
    /// Pagina di recupero del dispositivo: la memoria viene salvata in un file (backup) e poi riscritta
    /// (restore). Il file resta nella cartella di lavoro.
    /// </summary>
    public class RecoveryDeviceForm : Form
    {
        private IContainer components = null;
        private Label textBoxInstrRecovery;
        private Button buttonRecovery;
        private Label labelTitle;
        private ProgressBar progressBar;

        public RecoveryDeviceForm()
        {
            this.InitializeComponent();
        }

        private void RecoveryDeviceForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
        }

        protected override void WndProc(ref Message m)
        {
            // Messages with this id are passed to Common.ProgressMessage to move the progress bar;
            // every message, including these, still goes on to the base handler.
            if (m.Msg == 0x8001)
            {
                StaticGlobals.Common.ProgressMessage(m, this.progressBar);
            }
            base.WndProc(ref m);
        }

        private void RecoveryDeviceForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // Progress from the device and service libraries is sent to this page only while
                // it is visible.
                StaticGlobals.SetMessageHandle(base.Handle);
            }
            else
            {
                StaticGlobals.ResetMessageHandle();
            }
        }

        private void buttonRecovery_Click(object sender, EventArgs e)
        {
            int err;
            byte[] buffer = null;
            // The backup file sits in the working folder and is overwritten by each recovery.
            string fileName = Path.Combine(StaticGlobals.WorkingDir, "Recovery.bak");
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.buttonRecovery.Enabled = false;
                StaticGlobals.DisableTreeMenu();
                StaticGlobals.DisplayStatus("IDS_RECOVERY_BACKUP_IN_PROGRESS");
                // The restore runs only after a successful backup; a failed backup keeps its error
                // code and skips the write.
                if ((err = StaticGlobals.PWGIII.Download_Backup(0, ref buffer)) == 0)
                {
                    File.WriteAllBytes(fileName, buffer);
                    StaticGlobals.DisplayStatus("IDS_RECOVERY_RESTORE_IN_PROGRESS");
                    // The device is rewritten from the file just saved, not from the buffer in
                    // memory.
                    err = StaticGlobals.PWGIII.Upload_Backup(0, fileName);
                }
                Cursor.Current = Cursors.Default;
                // A single error message covers a failure in either step.
                if (err != 0)
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_RECOVERY_ERROR");
                }
                else
                {
                    StaticGlobals.LOC.WaitMessage("IDS_RECOVERY_OK");
                }
                this.buttonRecovery.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Gives the button grey colours while disabled and the normal ones when enabled again.
        /// </summary>
        private void buttonRecovery_EnabledChanged(object sender, EventArgs e)
        {
            if (!this.buttonRecovery.Enabled)
            {
                this.buttonRecovery.BackColor = Color.Gainsboro;
                this.buttonRecovery.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonRecovery.BackColor = Color.LightSkyBlue;
                this.buttonRecovery.ForeColor = Color.Black;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: texts and positions come from the form's resources, and the click,
        /// enabled, shown and visibility handlers are wired here.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RecoveryDeviceForm));
            this.textBoxInstrRecovery = new Label();
            this.buttonRecovery = new Button();
            this.labelTitle = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxInstrRecovery, "textBoxInstrRecovery");
            this.textBoxInstrRecovery.BackColor = SystemColors.Info;
            this.textBoxInstrRecovery.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxInstrRecovery.Name = "textBoxInstrRecovery";
            resources.ApplyResources(this.buttonRecovery, "buttonRecovery");
            this.buttonRecovery.BackColor = Color.LightSkyBlue;
            this.buttonRecovery.Name = "buttonRecovery";
            this.buttonRecovery.UseVisualStyleBackColor = false;
            this.buttonRecovery.EnabledChanged += new EventHandler(this.buttonRecovery_EnabledChanged);
            this.buttonRecovery.Click += new EventHandler(this.buttonRecovery_Click);
            this.labelTitle.BackColor = Color.LightGray;
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.textBoxInstrRecovery);
            this.Controls.Add(this.buttonRecovery);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RecoveryDeviceForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Shown += new EventHandler(this.RecoveryDeviceForm_Shown);
            this.VisibleChanged += new EventHandler(this.RecoveryDeviceForm_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
