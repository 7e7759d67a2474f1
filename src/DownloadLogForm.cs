/*
 * Reads the device log into a byte buffer through StaticGlobals.PWGIII.Download_Log and writes it
 * to a file chosen in a save dialog. During the read the button and the tree menu are disabled and
 * a status text is shown, then all three are restored. Each change of Enabled recolours the button
 * through its EnabledChanged handler. On Shown the form fills its parent and gets the shared
 * theme.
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
    /// Pagina per leggere il log del dispositivo e salvarlo in un file
    /// </summary>
    public class DownloadLogForm : Form
    {
        /// <summary>
        /// Stays null, so Dispose only passes on to the base class.
        /// </summary>
        private IContainer components = null;
        private Label textBoxInstrLog;
        private Button buttonDownload;
        private Label labelTitle;

        public DownloadLogForm()
        {
            this.InitializeComponent();
        }

        private void DownloadLogForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            // Stesso testo del nodo del menu
            this.labelTitle.Text = TheApp.UseCustomTranslation ? "IDS_DOWNLOAD_DEBUG_FILE" : "IDS_DOWNLOAD_LOG";
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
        }

        private void buttonDownload_Click(object sender, EventArgs e)
        {
            // Download_Log fills this through ref, and it is written to disk only when that call
            // returns 0.
            byte[] buffer = null;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.buttonDownload.Enabled = false;
                StaticGlobals.DisableTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READING");
                if (StaticGlobals.PWGIII.Download_Log(0, ref buffer) != 0)
                {
                    StaticGlobals.LOC.ErrorMessage("USB_ERROR_LOG");
                }
                else
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    // Cancelling the dialog discards the buffer and goes straight to the restore
                    // steps.
                    if (dialog.ShowDialog().Equals(DialogResult.OK))
                    {
                        File.WriteAllBytes(dialog.FileName, buffer);
                    }
                }
                // Reached after a success, a device error or a cancel alike, so the UI is
                // re-enabled in each of those cases.
                Cursor.Current = Cursors.Default;
                this.buttonDownload.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
            catch (Exception ex)
            {
                // Exceptions from the device call, the dialog or the file write are written to the
                // software log.
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void buttonDownload_EnabledChanged(object sender, EventArgs e)
        {
            if (!this.buttonDownload.Enabled)
            {
                this.buttonDownload.BackColor = Color.Gainsboro;
                this.buttonDownload.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonDownload.BackColor = Color.LightSkyBlue;
                this.buttonDownload.ForeColor = Color.Black;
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

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DownloadLogForm));
            this.textBoxInstrLog = new Label();
            this.buttonDownload = new Button();
            this.labelTitle = new Label();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxInstrLog, "textBoxInstrLog");
            this.textBoxInstrLog.BackColor = SystemColors.Info;
            this.textBoxInstrLog.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxInstrLog.Name = "textBoxInstrLog";
            resources.ApplyResources(this.buttonDownload, "buttonDownload");
            this.buttonDownload.BackColor = Color.LightSkyBlue;
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.UseVisualStyleBackColor = false;
            this.buttonDownload.EnabledChanged += new EventHandler(this.buttonDownload_EnabledChanged);
            this.buttonDownload.Click += new EventHandler(this.buttonDownload_Click);
            this.labelTitle.BackColor = Color.LightGray;
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.textBoxInstrLog);
            this.Controls.Add(this.buttonDownload);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadLogForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Shown += new EventHandler(this.DownloadLogForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
