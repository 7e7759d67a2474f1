/*
 * Shows a title, a message and a progress bar, which other code updates either through the public
 * setters or by sending message 0x8001 to the window. The setters move onto the form's thread when
 * needed. WndProc passes progress codes to the shared ProgressMessage helper and reads any other
 * WParam as a pointer to text. When the user closes the form it is only hidden, so the same
 * instance can be shown again.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PWGGlobals;

namespace CommonResources
{
    /// <summary>
    /// Finestra di avanzamento: titolo, messaggio e barra, aggiornati anche con il messaggio 0x8001
    /// </summary>
    public class ProgressForm : Form
    {
        private const int WM_DISPLAYMESSAGE = 0x8001;

        public ProgressForm()
        {
            InitializeComponent();
        }

        public void SetTitle(string title)
        {
            RunOnForm(() => labelTitle.Text = title);
        }

        public void SetMessage(string message)
        {
            RunOnForm(() => labelMessage.Text = message);
        }

        public void ClearMessage()
        {
            RunOnForm(() => { labelMessage.Text = string.Empty; progressBar.Value = 0; });
        }

        /// <summary>
        /// Chiede se saltare l'aggiornamento: true = saltare
        /// </summary>
        public bool SkipUpdateDialog(string question)
        {
            return MessageBox.Show(this, question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void RunOnForm(Action action)
        {
            // From another thread, the action runs synchronously on the UI thread through Invoke.
            // On the UI thread it runs directly, and DoEvents then handles pending paint messages
            // before returning.
            if (InvokeRequired)
                Invoke(action);
            else
            {
                action();
                Application.DoEvents();
            }
        }

        protected override void WndProc(ref Message m)
        {
            // WParam con un codice di avanzamento muove la barra, altrimenti LParam punta a un testo
            if (m.Msg == WM_DISPLAYMESSAGE)
            {
                // WParam 1, 2 or 3 is a PROGRESS_MESSAGE code. Any other value, including 0, makes
                // LParam be read as a string pointer.
                if (Enum.IsDefined(typeof(PROGRESS_MESSAGE), (int)m.WParam))
                    StaticGlobals.Common.ProgressMessage(m, progressBar);
                else
                    SetMessage(Marshal.PtrToStringAuto(m.LParam));
            }
            else
                base.WndProc(ref m);
        }

        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Resta disponibile per tutta la vita dell'applicazione
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelMessage = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            this.labelTitle.BackColor = System.Drawing.Color.LightSteelBlue;
            this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.Name = "labelMessage";
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
            this.ResumeLayout(false);
        }

        private Label labelTitle;
        private Label labelMessage;
        private ProgressBar progressBar;
    }
}
