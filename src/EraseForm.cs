/*
 * Erases the data stored in the device after the user confirms, but only when the status read
 * first is one that holds stored data. While the form is visible, its window handle is registered
 * with StaticGlobals. Messages with id 0x8001 sent to that handle reach WndProc and move the
 * progress bar, and hiding the form resets the handle. The credits panel is shown only when
 * TheApp.EraseFormCreditPanel is set, and it displays TotCredits.
 */
namespace RalriTec
{
    using PWGGlobals;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;

    /// <summary>
    /// Pagina di cancellazione dei dati memorizzati nel dispositivo; il pannello crediti e' visibile
    /// solo se il cliente lo prevede (TheApp.EraseFormCreditPanel).
    /// </summary>
    public class EraseForm : Form
    {
        /// <summary>
        /// Read once in EraseForm_Shown, so it must be set before the form is shown; later changes
        /// do not update the label.
        /// </summary>
        public int TotCredits;
        private IContainer components = null;
        private Label textBoxInstrErase;
        private Button buttonErase;
        private Label labelTitle;
        private ProgressBar progressBar;
        private Panel panelCredits;
        private Label labelCredits;

        public EraseForm()
        {
            this.InitializeComponent();
        }

        private void EraseForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            this.panelCredits.Visible = TheApp.EraseFormCreditPanel;
            this.labelCredits.Text = StaticGlobals.LOC.GetString("IDS_CREDITS_REMAINING", this.TotCredits);
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle), new StaticGlobals.s_PANEL(this.panelCredits, null) });
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x8001)
            {
                StaticGlobals.Common.ProgressMessage(m, this.progressBar);
            }
            // Every message, including the progress ones, still goes to the base handler.
            base.WndProc(ref m);
        }

        private void EraseForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                StaticGlobals.SetMessageHandle(base.Handle);
            }
            else
            {
                StaticGlobals.ResetMessageHandle();
            }
        }

        private void buttonErase_Click(object sender, EventArgs e)
        {
            int err;
            try
            {
                // Any answer but Yes returns before the UI is disabled, so there is nothing to
                // restore.
                if (StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_ERASE") != DialogResult.Yes)
                    return;
                Cursor.Current = Cursors.WaitCursor;
                this.buttonErase.Enabled = false;
                StaticGlobals.DisableTreeMenu();
                StaticGlobals.DisplayStatus("IDS_ERASING");
                byte status = 0;
                // A nonzero code from Get_Status is turned into text by ErrorText, and the status
                // checks below run only when the status byte was read. For example, status 0xA3 or
                // 0x55 goes on to Erase_Unique, while 0xA6 or 0x00 only shows IDS_NOT_ERASABLE.
                if ((err = StaticGlobals.PWGIII.Get_Status(0, ref status)) != 0)
                {
                    StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                }
                else if (status != 0x55 && (status < 0xa0 || status > 0xa5))
                {
                    // Solo gli stati che permettono il backup hanno dati memorizzati
                    StaticGlobals.LOC.WarningMessage("IDS_NOT_ERASABLE");
                }
                else if ((err = StaticGlobals.PWGIII.Erase_Unique(0)) != 0)
                {
                    StaticGlobals.LOC.ErrorMessage("USB_ERASE_ERR");
                }
                else
                {
                    StaticGlobals.LOC.WaitMessage("IDS_ERASE_OK");
                }
                // Reached after every outcome of the checks above, so the button, the menu and the
                // status are restored.
                Cursor.Current = Cursors.Default;
                this.buttonErase.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        /// <summary>
        /// Greys the button when it is disabled and restores the blue set in InitializeComponent
        /// when it is enabled.
        /// </summary>
        private void buttonErase_EnabledChanged(object sender, EventArgs e)
        {
            if (!this.buttonErase.Enabled)
            {
                this.buttonErase.BackColor = Color.Gainsboro;
                this.buttonErase.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonErase.BackColor = Color.LightSkyBlue;
                this.buttonErase.ForeColor = Color.Black;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EraseForm));
            this.textBoxInstrErase = new Label();
            this.buttonErase = new Button();
            this.labelTitle = new Label();
            this.progressBar = new ProgressBar();
            this.panelCredits = new Panel();
            this.labelCredits = new Label();
            this.panelCredits.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxInstrErase, "textBoxInstrErase");
            this.textBoxInstrErase.BackColor = SystemColors.Info;
            this.textBoxInstrErase.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxInstrErase.Name = "textBoxInstrErase";
            resources.ApplyResources(this.buttonErase, "buttonErase");
            this.buttonErase.BackColor = Color.LightSkyBlue;
            this.buttonErase.Name = "buttonErase";
            this.buttonErase.UseVisualStyleBackColor = false;
            this.buttonErase.EnabledChanged += new EventHandler(this.buttonErase_EnabledChanged);
            this.buttonErase.Click += new EventHandler(this.buttonErase_Click);
            this.labelTitle.BackColor = Color.LightGray;
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            resources.ApplyResources(this.labelCredits, "labelCredits");
            this.labelCredits.Name = "labelCredits";
            resources.ApplyResources(this.panelCredits, "panelCredits");
            this.panelCredits.BorderStyle = BorderStyle.FixedSingle;
            this.panelCredits.Controls.Add(this.labelCredits);
            this.panelCredits.Name = "panelCredits";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.panelCredits);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.textBoxInstrErase);
            this.Controls.Add(this.buttonErase);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EraseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Shown += new EventHandler(this.EraseForm_Shown);
            this.VisibleChanged += new EventHandler(this.EraseForm_VisibleChanged);
            this.panelCredits.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
