/*
 * Provides a borderless panel for copying a device backup to a file and writing a chosen file back
 * to the device, through StaticGlobals.PWGIII. The backup handler reads a status byte first, and
 * only some values lead to a download whose bytes are saved through a save dialog. The restore
 * handler passes a picked file path to Upload_Backup. Both handlers disable the two buttons and
 * the tree menu while they work, and re-enable them on both the normal and exception paths. While
 * the form is visible, its window handle is registered with StaticGlobals, and WndProc feeds
 * message 0x8001 to the progress bar.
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

    public class BackupRestoreForm : Form
    {
        /// <summary>
        /// Designer container released in Dispose. InitializeComponent never assigns it, so it
        /// stays null unless other code sets it.
        /// </summary>
        private IContainer components = null;
        private Label textBoxInstrRestore;
        private Label textBoxInstrBackup;
        private Button buttonRestore;
        private Button buttonBackup;
        private Label labelTitle;
        private ProgressBar progressBar;

        public BackupRestoreForm()
        {
            this.InitializeComponent();
        }

        private void BackupRestoreForm_Shown(object sender, EventArgs e)
        {
            // Docking and theming wait until Shown, so they act on the form once it sits in its
            // parent. The title label is passed so the theme can style it along with the form.
            this.Dock = DockStyle.Fill;
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
        }

        protected override void WndProc(ref Message m)
        {
            // Message 0x8001 goes to ProgressMessage, which updates progressBar. base.WndProc
            // still runs for every message, including this one, so normal window handling is kept.
            if (m.Msg == 0x8001)
            {
                StaticGlobals.Common.ProgressMessage(m, this.progressBar);
            }
            base.WndProc(ref m);
        }

        private void BackupRestoreForm_VisibleChanged(object sender, EventArgs e)
        {
            // The handle is registered only while the form is visible, and hiding the form resets
            // it.
            if (this.Visible)
            {
                StaticGlobals.SetMessageHandle(base.Handle);
            }
            else
            {
                StaticGlobals.ResetMessageHandle();
            }
        }

        private void buttonBackup_Click(object sender, EventArgs e)
        {
            int err;
            byte[] buffer = null;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.buttonBackup.Enabled = false;
                this.buttonRestore.Enabled = false;
                StaticGlobals.DisableTreeMenu();
                StaticGlobals.DisplayStatus("IDS_BACKING_UP");
                // status starts at 0 and is filled by reference. If Get_Status returns a nonzero
                // code, the text for that code is shown and the switch is skipped.
                byte status = 0;
                if ((err = StaticGlobals.PWGIII.Get_Status(0, ref status)) != 0)
                {
                    StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(err));
                }
                else
                {
                    string msg = "";
                    // The device status byte decides the action. Only 0x55 and 0xA0 through 0xA5
                    // start a download. The other listed values only show a warning.
                    switch (status)
                    {
                        case 0:
                        case 0x33:
                            msg = "IDS_NEW";
                            StaticGlobals.LOC.WarningMessage(msg);
                            break;

                        case 0xf0:
                            msg = "IDS_DO_WRITE";
                            StaticGlobals.LOC.WarningMessage(msg);
                            break;

                        case 0xf5:
                            msg = "IDS_NOTHING_TO_BACKUP";
                            StaticGlobals.LOC.WarningMessage(msg);
                            break;

                        case 0x55:
                        case 0xa0:
                        case 0xa1:
                        case 0xa2:
                        case 0xa3:
                        case 0xa4:
                        case 0xa5:
                            // A failed download shows the fixed USB_ERROR_BACKUP text, not
                            // ErrorText(err).
                            if ((err = StaticGlobals.PWGIII.Download_Backup(0, ref buffer)) != 0)
                            {
                                StaticGlobals.LOC.ErrorMessage("USB_ERROR_BACKUP");
                            }
                            else
                            {
                                // The success message comes before the save dialog. If the user
                                // cancels the dialog, the downloaded buffer is dropped without
                                // being written.
                                StaticGlobals.LOC.WaitMessage("IDS_BACKUP_OK");
                                if (err == 0)
                                {
                                    SaveFileDialog dialog = new SaveFileDialog();
                                    if (dialog.ShowDialog().Equals(DialogResult.OK))
                                    {
                                        // Writes the downloaded bytes unchanged and replaces any
                                        // existing file of that name.
                                        File.WriteAllBytes(dialog.FileName, buffer);
                                    }
                                }
                            }
                            break;

                        default:
                            StaticGlobals.LOC.WarningMessage(msg);
                            break;
                    }
                }
                // Restores the UI on the normal path. There is no finally block, so the catch
                // block below repeats these steps for exceptions, such as a failed
                // File.WriteAllBytes.
                Cursor.Current = Cursors.Default;
                this.buttonBackup.Enabled = true;
                this.buttonRestore.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
                Cursor.Current = Cursors.Default;
                StaticGlobals.LOC.ErrorMessage("USB_ERROR_BACKUP");
                this.buttonBackup.Enabled = true;
                this.buttonRestore.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
        }

        private void buttonRestore_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                // The file dialog opens before the UI is locked. Cancelling it leaves the buttons,
                // menu and status unchanged and skips the upload.
                if (dialog.ShowDialog().Equals(DialogResult.OK))
                {
                    Cursor.Current = Cursors.WaitCursor;
                    this.buttonBackup.Enabled = false;
                    this.buttonRestore.Enabled = false;
                    StaticGlobals.DisableTreeMenu();
                    StaticGlobals.DisplayStatus("IDS_RESTORING");
                    // Only the file path is handed over, so reading the file is left to
                    // Upload_Backup. A nonzero return shows the fixed USB_ERROR_RESTORE text.
                    int err = StaticGlobals.PWGIII.Upload_Backup(0, dialog.FileName);
                    Cursor.Current = Cursors.Default;
                    if (err != 0)
                    {
                        StaticGlobals.LOC.ErrorMessage("USB_ERROR_RESTORE");
                    }
                    else
                    {
                        StaticGlobals.LOC.WaitMessage("IDS_RESTORE_OK");
                    }
                    Cursor.Current = Cursors.Default;
                    this.buttonBackup.Enabled = true;
                    this.buttonRestore.Enabled = true;
                    StaticGlobals.ResetTreeMenu();
                    StaticGlobals.DisplayStatus("IDS_READY");
                }
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
                Cursor.Current = Cursors.Default;
                StaticGlobals.LOC.ErrorMessage("USB_ERROR_RESTORE");
                this.buttonBackup.Enabled = true;
                this.buttonRestore.Enabled = true;
                StaticGlobals.ResetTreeMenu();
                StaticGlobals.DisplayStatus("IDS_READY");
            }
        }

        private void buttonBackup_EnabledChanged(object sender, EventArgs e)
        {
            // Disabled buttons turn gray. Enabled buttons go back to LightSkyBlue, the same colour
            // InitializeComponent sets, so a disable and re-enable cycle ends where it started.
            if (!this.buttonBackup.Enabled)
            {
                this.buttonBackup.BackColor = Color.Gainsboro;
                this.buttonBackup.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonBackup.BackColor = Color.LightSkyBlue;
                this.buttonBackup.ForeColor = Color.Black;
            }
        }

        private void buttonRestore_EnabledChanged(object sender, EventArgs e)
        {
            if (!this.buttonRestore.Enabled)
            {
                this.buttonRestore.BackColor = Color.Gainsboro;
                this.buttonRestore.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonRestore.BackColor = Color.LightSkyBlue;
                this.buttonRestore.ForeColor = Color.Black;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, which is the managed-cleanup
            // path. The base form is disposed in every case.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ApplyResources loads each control's resource-defined properties, such as layout and
        /// text, from the form's resources. Colours and border styles are set in code, and the
        /// click and enabled-change handlers are wired here. UseVisualStyleBackColor is false so
        /// the buttons' BackColor is shown.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupRestoreForm));
            this.textBoxInstrRestore = new Label();
            this.textBoxInstrBackup = new Label();
            this.buttonRestore = new Button();
            this.buttonBackup = new Button();
            this.labelTitle = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxInstrRestore, "textBoxInstrRestore");
            this.textBoxInstrRestore.BackColor = SystemColors.Info;
            this.textBoxInstrRestore.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxInstrRestore.Name = "textBoxInstrRestore";
            resources.ApplyResources(this.textBoxInstrBackup, "textBoxInstrBackup");
            this.textBoxInstrBackup.BackColor = SystemColors.Info;
            this.textBoxInstrBackup.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxInstrBackup.Name = "textBoxInstrBackup";
            resources.ApplyResources(this.buttonRestore, "buttonRestore");
            this.buttonRestore.BackColor = Color.LightSkyBlue;
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.UseVisualStyleBackColor = false;
            this.buttonRestore.EnabledChanged += new EventHandler(this.buttonRestore_EnabledChanged);
            this.buttonRestore.Click += new EventHandler(this.buttonRestore_Click);
            resources.ApplyResources(this.buttonBackup, "buttonBackup");
            this.buttonBackup.BackColor = Color.LightSkyBlue;
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.UseVisualStyleBackColor = false;
            this.buttonBackup.EnabledChanged += new EventHandler(this.buttonBackup_EnabledChanged);
            this.buttonBackup.Click += new EventHandler(this.buttonBackup_Click);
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
            this.Controls.Add(this.textBoxInstrRestore);
            this.Controls.Add(this.textBoxInstrBackup);
            this.Controls.Add(this.buttonRestore);
            this.Controls.Add(this.buttonBackup);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupRestoreForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Shown += new EventHandler(this.BackupRestoreForm_Shown);
            this.VisibleChanged += new EventHandler(this.BackupRestoreForm_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
