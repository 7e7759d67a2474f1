/*
 * Shows the page at url in an embedded browser, with the address as a link label. Clicking the
 * link opens url through the system shell. url must be set before the form is shown, because the
 * Shown handler is the only place it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using PWGGlobals;

namespace CommonResources
{
    /// <summary>
    /// Mostra la pagina indicata da url; il link apre la pagina nel browser del sistema
    /// </summary>
    public class WebForm : Form
    {
        public string url;
        private Label labelTitle;
        private LinkLabel linkLabelUrl;
        private WebBrowser webBrowser;

        public WebForm()
        {
            InitializeComponent();
        }

        private void WebForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
            // Errors from setting the link or navigating are logged and are not shown to the user.
            try
            {
                linkLabelUrl.Text = url;
                webBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void linkLabelUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Process.Start hands the string to the shell, which opens it with the registered
                // handler.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WebForm));
            this.labelTitle = new Label();
            this.linkLabelUrl = new LinkLabel();
            this.webBrowser = new WebBrowser();
            this.SuspendLayout();
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.linkLabelUrl, "linkLabelUrl");
            this.linkLabelUrl.Name = "linkLabelUrl";
            this.linkLabelUrl.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelUrl_LinkClicked);
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.Name = "webBrowser";
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.linkLabelUrl);
            this.Controls.Add(this.labelTitle);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "WebForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.WebForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
