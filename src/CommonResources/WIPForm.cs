/*
 * Shows a borderless page that holds only a title label, which is themed when the form is first
 * shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PWGGlobals;

namespace CommonResources
{
    /// <summary>
    /// Pagina delle funzioni non ancora disponibili
    /// </summary>
    public class WIPForm : Form
    {
        private Label labelTitle;

        public WIPForm()
        {
            InitializeComponent();
        }

        private void WIPForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            // SetTheme receives this form together with its title label as a single panel.
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WIPForm));
            this.labelTitle = new Label();
            this.SuspendLayout();
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelTitle);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "WIPForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.WIPForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
