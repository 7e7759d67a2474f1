/*
 * Shows one flag button per interface language, and each button's Tag holds a culture name. A
 * click stores that name in the settings, applies it through StaticGlobals.SetLanguage and reloads
 * the title text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using PWGGlobals;

namespace RalriTec
{
    /// <summary>
    /// Scelta della lingua dell'interfaccia: una bandiera per lingua, la scelta resta per l'avvio successivo
    /// </summary>
    public class LanguagesForm : Form
    {
        private Label labelTitle;
        private Button buttonIta;
        private Button buttonDeu;
        private Button buttonEnu;

        public LanguagesForm()
        {
            InitializeComponent();
            // Images and texts are set after InitializeComponent, which creates the buttons and
            // sets their Tag. The text is the parent culture's native name, so for "de-DE" the
            // parent is "de" and the button reads "Deutsch".
            buttonIta.Image = Properties.Resources.bandiera_ita;
            buttonDeu.Image = Properties.Resources.bandiera_deu;
            buttonEnu.Image = Properties.Resources.bandiera_enu;
            // Ogni lingua e' mostrata col suo nome nella lingua stessa
            foreach (Button b in new Button[] { buttonIta, buttonDeu, buttonEnu })
                b.Text = new CultureInfo((string)b.Tag).Parent.NativeName;
        }

        private void LanguagesForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
        }

        private void buttonLanguage_Click(object sender, EventArgs e)
        {
            try
            {
                // All three buttons share this handler, so the culture comes from the sender's
                // Tag.
                string culture = (string)((Button)sender).Tag;
                Properties.Settings.Default.LastLanguage = culture;
                Properties.Settings.Default.Save();
                StaticGlobals.SetLanguage(culture);
                // Only the title is reloaded here, in the language just set.
                labelTitle.Text = StaticGlobals.LOC.GetString("IDS_LANGUAGES");
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LanguagesForm));
            this.labelTitle = new Label();
            this.buttonIta = new Button();
            this.buttonDeu = new Button();
            this.buttonEnu = new Button();
            this.SuspendLayout();
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.buttonIta, "buttonIta");
            this.buttonIta.Name = "buttonIta";
            this.buttonIta.Tag = "it-IT";
            resources.ApplyResources(this.buttonDeu, "buttonDeu");
            this.buttonDeu.Name = "buttonDeu";
            this.buttonDeu.Tag = "de-DE";
            resources.ApplyResources(this.buttonEnu, "buttonEnu");
            this.buttonEnu.Name = "buttonEnu";
            this.buttonEnu.Tag = "en-US";
            foreach (Button b in new Button[] { buttonIta, buttonDeu, buttonEnu })
            {
                b.TextImageRelation = TextImageRelation.ImageAboveText;
                b.Click += new EventHandler(this.buttonLanguage_Click);
            }
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonEnu);
            this.Controls.Add(this.buttonDeu);
            this.Controls.Add(this.buttonIta);
            this.Controls.Add(this.labelTitle);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "LanguagesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.LanguagesForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
