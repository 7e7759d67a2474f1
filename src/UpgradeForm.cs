/*
 * A borderless form that applies a chosen .SLT template to the master device. Browsing stores the
 * template path and enables Start. Start asks for confirmation and locks the UI. It extracts the
 * archive into UpdateDir\tmp and requires exactly one .TPL file there. It checks the template's
 * vehicle group against the device's, then runs the upgrade steps in a fixed chain that stops at
 * the first nonzero code. Every exit after confirmation, including an exception, hides the
 * progress form and restores the buttons and tree menu.
 */
namespace RalriTec
{
    using PWGGlobals;
    using PWGTEMPLATE;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Ionic.Zip;

    public class UpgradeForm : Form
    {
        private IContainer components;
        private Label labelTitle;
        private Panel workingPanel;
        private Label textBoxInstrSelect;
        private Label textBoxInstrStart;
        private TextBox textBoxTemplateName;
        private Button buttonBrowseTemplate;
        private Button buttonStart;
        /// <summary>
        /// Full path of the chosen template; stays empty until a browse ends with OK, and Start is
        /// enabled only at that point.
        /// </summary>
        private string templateFileName = "";

        public UpgradeForm()
        {
            this.InitializeComponent();
        }

        private void UpgradeForm_Shown(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            StaticGlobals.SetTheme(new List<StaticGlobals.s_PANEL>() { new StaticGlobals.s_PANEL(this, this.labelTitle) });
            // Start begins disabled so the user cannot start an upgrade before a template path
            // exists.
            this.buttonStart.Enabled = false;
        }

        private void buttonBrowseTemplate_Click(object sender, EventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            {

                open.DefaultExt = "SLT";
                open.Filter = "Template files (*.SLT)|*.SLT";
            }

            if (open.ShowDialog().Equals(DialogResult.OK))
            {
                this.templateFileName = open.FileName;
                // The box shows a shortened form of the path from FileNameEllipsis, while the
                // field keeps the full path used for extraction.
                this.textBoxTemplateName.Text = StaticGlobals.Common.FileNameEllipsis(this.templateFileName);
                this.buttonStart.Enabled = true;
            }
            open.Dispose();
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            int RetCode = 0;

            MainForm MForm = (MainForm)this.ParentForm;

            try
            {
                // Any answer other than Yes returns before anything is disabled, so there is
                // nothing to restore on that path.
                if (StaticGlobals.LOC.QuestionMessage("IDS_CONFIRM_UPGRADE") != DialogResult.Yes)
                    return;

                // Disabling the buttons also fires their EnabledChanged handlers, which grey them
                // out.
                this.buttonBrowseTemplate.Enabled = false;
                this.buttonStart.Enabled = false;

                StaticGlobals.DisableTreeMenu();
                StaticGlobals.progressForm.Show();
                StaticGlobals.progressForm.SetTitle(StaticGlobals.LOC.GetString("IDS_UPGRADING_DEVICE"));

                ZipFile zip = new ZipFile(this.templateFileName); { zip.Password = "<ZIP_PASSWORD>"; }

                StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_EXTRACTING_DATA"));

                string TmpPath = StaticGlobals.UpdateDir + "\\tmp";

                // Deleting and recreating the folder keeps files from an earlier run out of the
                // .TPL search below.
                StaticGlobals.Common.DeleteDirectory(TmpPath, true);
                Directory.CreateDirectory(TmpPath);

                bool Extracted = true;
                // Each entry is read into memory and written under its bare file name, so archive
                // folders are flattened and same-named entries overwrite each other; a negative
                // code stops the loop and marks extraction as failed.
                foreach (ZipEntry entry in zip.Entries)
                {
                    MemoryStream Stream = new MemoryStream();

                    RetCode = StaticGlobals.Common.ExtractZipEntry(zip, entry.FileName, Stream);
                    if (RetCode < 0)
                    {
                        Extracted = false;
                        break;
                    }

                    using (var fs = new FileStream(TmpPath + "\\" + Path.GetFileName(entry.FileName), FileMode.Create, FileAccess.Write))
                        Stream.WriteTo(fs);
                }

                String[] filePaths = null;
                zip.Dispose();
                if (Extracted)
                {
                    // The search runs only after a successful extraction; the next condition tests
                    // Extracted first, so a null filePaths is never read.
                    filePaths = Directory.GetFiles(TmpPath, "*.TPL");
                }

                // An archive with zero or several .TPL files counts as wrong and falls through to
                // IDS_UPGRADE_WRONG.
                if (Extracted && filePaths.Length == 1)
                {
                    StaticGlobals.progressForm.SetMessage(StaticGlobals.LOC.GetString("IDS_UPGRADING_DEVICE"));

                    string TmpFileName = filePaths[0];

                    s_TEMPLATE TmpParseTemplate = new s_TEMPLATE("");

                    StaticGlobals.PWGTemplate.LoadFromXML(TmpFileName, ref TmpParseTemplate);

                    // Maps the device's contract to a vehicle entry by its enum description, then
                    // takes that entry's group. If no entry matches, First throws and the catch
                    // below reports the update as failed.
                    string AlreadyConfiguredVehicle = StaticGlobals.Common.GetEnumDescriptionFromValue(StaticGlobals.masterDevice.Info.Contracts);
                    string AlreadyConfiguredVehicleGroup = StaticGlobals.Common.GetEnumDefaultValue(StaticGlobals.VehicleInfo.First(x => StaticGlobals.Common.GetEnumDescriptionFromValue(x.VehicleType).Equals(AlreadyConfiguredVehicle)).VehicleGroup);

                    // The groups are compared in upper case, so "bus" and "BUS" match; on a
                    // mismatch no upgrade step runs and the extracted files are removed.
                    if (TmpParseTemplate.VehicleGroup.ToUpper() != AlreadyConfiguredVehicleGroup.ToUpper())
                    {
                        StaticGlobals.LOC.WarningMessage("IDS_WRONG_GROUP");
                        StaticGlobals.Common.DeleteDirectory(TmpPath, true);
                    }
                    else
                    {
                        // Each step runs only if every earlier one returned 0. Steps given TmpPath
                        // read the extracted files, so the folder must survive until the chain
                        // ends. For example, if the brightness step returns a nonzero code, the
                        // ECU, reseller, startup language and vehicle list steps are skipped, and
                        // that code is shown through ErrorText.
                        RetCode = StaticGlobals.UpgradeTemplateGraphics(TmpPath, TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateLanguageIndex(TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateCustomLanguages(TmpPath, TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateCustomDatalogging(TmpPath, TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateBrightness(TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateManagementEcu(TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateReseller(TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateStartupLanguage(TmpParseTemplate, 0);

                        if (RetCode == 0)
                            RetCode = StaticGlobals.UpgradeTemplateVehicleList(TmpPath, TmpParseTemplate, 0, false);

                        if (RetCode == 0)
                        {
                            // The folder is removed only after all steps succeed; after a failed
                            // step it remains until the next Start deletes it.
                            StaticGlobals.Common.DeleteDirectory(TmpPath, true);

                            string Tmp = String.Empty;
                            StaticGlobals.MakeSignature(0, ref Tmp);

                            // Sends the loaded template's file name together with the device's
                            // owner ID and serial number.
                            StaticGlobals.PWGService.UploadTemplateName(StaticGlobals.masterDevice.Info.OwnerID, StaticGlobals.masterDevice.Info.SN, TmpParseTemplate.FileName);

                            StaticGlobals.LOC.WaitMessage("IDS_UPGRADE_OK");
                        }
                        else
                        {
                            StaticGlobals.LOC.ErrorMessage(StaticGlobals.PWGIII.ErrorText(RetCode));
                        }
                    }
                }
                else
                {
                    StaticGlobals.LOC.ErrorMessage("IDS_UPGRADE_WRONG");
                }

                // Common cleanup for the success, step-failure, wrong-group and wrong-archive
                // paths.
                StaticGlobals.progressForm.Hide();
                StaticGlobals.DisplayStatus("IDS_READY");
                this.buttonBrowseTemplate.Enabled = true;
                this.buttonStart.Enabled = true;
                StaticGlobals.ResetTreeMenu();
            }
            catch (Exception ex)
            {
                // Any exception after confirmation is logged and then gets the same cleanup as the
                // normal path, so the UI is not left locked.
                StaticGlobals.WriteSoftwareLog(ex);
                StaticGlobals.progressForm.Hide();
                StaticGlobals.LOC.ErrorMessage("IDS_UPGRADE_WRONG");
                StaticGlobals.DisplayStatus("IDS_READY");
                this.buttonBrowseTemplate.Enabled = true;
                this.buttonStart.Enabled = true;
                StaticGlobals.ResetTreeMenu();
            }
        }

        /// <summary>
        /// Passes Code, cast to int, and Value to the progress form's window handle as the two
        /// message parameters.
        /// </summary>
        private void SendProgressMessage(CommonResources.PROGRESS_MESSAGE Code, int Value)
        {
            StaticGlobals.Common.SendMessage(StaticGlobals.progressForm.Handle, 0x8001u, (IntPtr)(int)Code, (IntPtr)Value);
        }

        /// <summary>
        /// Swaps the button's colours whenever its enabled state changes, so a disabled button
        /// looks grey and an enabled one blue.
        /// </summary>
        private void buttonBrowseTemplate_EnabledChanged(object sender, EventArgs e)
        {
            if (!this.buttonBrowseTemplate.Enabled)
            {
                this.buttonBrowseTemplate.BackColor = Color.Gainsboro;
                this.buttonBrowseTemplate.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonBrowseTemplate.BackColor = Color.LightSkyBlue;
                this.buttonBrowseTemplate.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Same colour scheme as the browse button, driven by Start's enabled state.
        /// </summary>
        private void buttonStart_EnabledChanged(object sender, EventArgs e)
        {
            if (!this.buttonStart.Enabled)
            {
                this.buttonStart.BackColor = Color.Gainsboro;
                this.buttonStart.ForeColor = Color.Silver;
            }
            else
            {
                this.buttonStart.BackColor = Color.LightSkyBlue;
                this.buttonStart.ForeColor = Color.Black;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit dispose and only when it was
            // created.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and takes their layout and text from the form's resources by
        /// control name. It also wires the Click, EnabledChanged and Shown handlers that the logic
        /// above depends on.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager res = new ComponentResourceManager(typeof(UpgradeForm));
            this.labelTitle = new System.Windows.Forms.Label();
            this.workingPanel = new System.Windows.Forms.Panel();
            this.textBoxInstrSelect = new System.Windows.Forms.Label();
            this.textBoxInstrStart = new System.Windows.Forms.Label();
            this.textBoxTemplateName = new System.Windows.Forms.TextBox();
            this.buttonBrowseTemplate = new System.Windows.Forms.Button();
            this.buttonStart = new System.Windows.Forms.Button();
            this.workingPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.BackColor = System.Drawing.Color.LightGray;
            this.labelTitle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            res.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // workingPanel
            // 
            this.workingPanel.Controls.Add(this.textBoxInstrSelect);
            this.workingPanel.Controls.Add(this.textBoxInstrStart);
            this.workingPanel.Controls.Add(this.textBoxTemplateName);
            this.workingPanel.Controls.Add(this.buttonBrowseTemplate);
            this.workingPanel.Controls.Add(this.buttonStart);
            res.ApplyResources(this.workingPanel, "workingPanel");
            this.workingPanel.Name = "workingPanel";
            // 
            // textBoxInstrSelect
            // 
            res.ApplyResources(this.textBoxInstrSelect, "textBoxInstrSelect");
            this.textBoxInstrSelect.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxInstrSelect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxInstrSelect.Name = "textBoxInstrSelect";
            // 
            // textBoxInstrStart
            // 
            res.ApplyResources(this.textBoxInstrStart, "textBoxInstrStart");
            this.textBoxInstrStart.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxInstrStart.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxInstrStart.Name = "textBoxInstrStart";
            // 
            // textBoxTemplateName
            // 
            res.ApplyResources(this.textBoxTemplateName, "textBoxTemplateName");
            this.textBoxTemplateName.Name = "textBoxTemplateName";
            this.textBoxTemplateName.ReadOnly = true;
            // 
            // buttonBrowseTemplate
            // 
            res.ApplyResources(this.buttonBrowseTemplate, "buttonBrowseTemplate");
            this.buttonBrowseTemplate.BackColor = System.Drawing.Color.LightSkyBlue;
            this.buttonBrowseTemplate.Name = "buttonBrowseTemplate";
            this.buttonBrowseTemplate.UseVisualStyleBackColor = false;
            this.buttonBrowseTemplate.EnabledChanged += new System.EventHandler(this.buttonBrowseTemplate_EnabledChanged);
            this.buttonBrowseTemplate.Click += new System.EventHandler(this.buttonBrowseTemplate_Click);
            // 
            // buttonStart
            // 
            res.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.BackColor = System.Drawing.Color.LightSkyBlue;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.UseVisualStyleBackColor = false;
            this.buttonStart.EnabledChanged += new System.EventHandler(this.buttonStart_EnabledChanged);
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // UpgradeForm
            // 
            res.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.workingPanel);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.UpgradeForm_Shown);
            this.workingPanel.ResumeLayout(false);
            this.workingPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
