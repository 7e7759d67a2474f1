/*
 * Lists the data logging files reported by the device in a check list and copies the checked ones
 * to a folder the user picks. The list is filled once, when the form is first shown. Save asks for
 * a folder, and SaveFiles then downloads each checked file in turn and writes it there. While
 * saving, the button and the tree menu are disabled and the status line shows the current step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using PWGCOMMAND;
using PWGGlobals;

namespace RalriTec
{
    /// <summary>
    /// Elenco dei file di data logging del dispositivo; quelli scelti vengono salvati sul PC
    /// </summary>
    public class DataLoggingForm : Form
    {
        private Label labelTitle;
        private CheckedListBox checkedListBoxFiles;
        private Button buttonSave;

        public DataLoggingForm()
        {
            InitializeComponent();
            buttonSave.Image = Properties.Resources.Save;
        }

        private void DataLoggingForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
            buttonSave.Text = StaticGlobals.LOC.GetString("IDS_SAVE");
            try
            {
                StaticGlobals.DisplayStatus("IDS_READING_FILES");
                List<s_REPORT> files = null;
                int err = StaticGlobals.PWGIII.Get_Datalog_List(0, ref files);
                // A non-zero code leaves the list empty and is shown as the text from ErrorText.
                // The status goes back to ready in both cases.
                if (err != 0)
                    StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                else
                    foreach (s_REPORT f in files)
                        checkedListBoxFiles.Items.Add(f.FileName);
                StaticGlobals.DisplayStatus("IDS_READY");
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // When no file is checked, nothing happens. The folder dialog opens only when at least
            // one file is checked.
            if (checkedListBoxFiles.CheckedItems.Count > 0 && dialog.ShowDialog().Equals(DialogResult.OK))
                SaveFiles(dialog.SelectedPath);
        }

        /// <summary>
        /// Legge dal dispositivo i file scelti e li scrive nella cartella indicata
        /// </summary>
        private void SaveFiles(string folder)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.buttonSave.Enabled = false;
                StaticGlobals.DisableTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READING");
                foreach (string name in checkedListBoxFiles.CheckedItems)
                {
                    string file = Path.Combine(folder, name);
                    // An existing file is overwritten only if the user answers Yes. Any other
                    // answer skips that file alone.
                    if (File.Exists(file) && StaticGlobals.LOC.QuestionMessage("IDS_OVERWRITE_FILE", name) != DialogResult.Yes)
                        continue;
                    byte[] data = null;
                    int err = StaticGlobals.PWGIII.Download_Datalog(0, name, ref data);
                    // The first download error ends the loop, so later checked files are not
                    // saved, while files already written stay on disk.
                    if (err != 0)
                    {
                        StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                        break;
                    }
                    File.WriteAllBytes(file, data);
                }
                // The cursor, button, menu and status are restored once the loop ends, whether it
                // finished or stopped at a break.
                Cursor.Current = Cursors.Default;
                this.buttonSave.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DataLoggingForm));
            this.labelTitle = new Label();
            this.checkedListBoxFiles = new CheckedListBox();
            this.buttonSave = new Button();
            this.SuspendLayout();
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.checkedListBoxFiles, "checkedListBoxFiles");
            this.checkedListBoxFiles.CheckOnClick = true;
            this.checkedListBoxFiles.Name = "checkedListBoxFiles";
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.checkedListBoxFiles);
            this.Controls.Add(this.labelTitle);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "DataLoggingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.DataLoggingForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
