namespace RalriTec
{
    partial class DownloadForm
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadForm));
            this.timerGetUniqueInfo = new System.Windows.Forms.Timer(this.components);
            this.labelTitle = new System.Windows.Forms.Label();
            this.workingPanel = new System.Windows.Forms.Panel();
            this.panelDownload = new System.Windows.Forms.Panel();
            this.panelFile = new System.Windows.Forms.Panel();
            this.textBoxDescMOD5 = new System.Windows.Forms.TextBox();
            this.labelO = new System.Windows.Forms.Label();
            this.buttonSaveMOD5 = new System.Windows.Forms.Button();
            this.labelM2 = new System.Windows.Forms.Label();
            this.labelM5 = new System.Windows.Forms.Label();
            this.labelM1 = new System.Windows.Forms.Label();
            this.textBoxDescMOD4 = new System.Windows.Forms.TextBox();
            this.buttonSaveMOD1 = new System.Windows.Forms.Button();
            this.buttonSaveMOD4 = new System.Windows.Forms.Button();
            this.buttonSaveMOD2 = new System.Windows.Forms.Button();
            this.labelM4 = new System.Windows.Forms.Label();
            this.textBoxDescORI = new System.Windows.Forms.TextBox();
            this.textBoxDescMOD3 = new System.Windows.Forms.TextBox();
            this.textBoxDescMOD1 = new System.Windows.Forms.TextBox();
            this.buttonSaveMOD3 = new System.Windows.Forms.Button();
            this.textBoxDescMOD2 = new System.Windows.Forms.TextBox();
            this.labelM3 = new System.Windows.Forms.Label();
            this.buttonSaveORI = new System.Windows.Forms.Button();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.textBoxReadInstr = new System.Windows.Forms.Label();
            this.labelRead = new System.Windows.Forms.Label();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.labelData2 = new System.Windows.Forms.Label();
            this.panelData2 = new System.Windows.Forms.Panel();
            this.textBoxECU2_2 = new System.Windows.Forms.TextBox();
            this.labelECU2_2 = new System.Windows.Forms.Label();
            this.textBoxECU1_2 = new System.Windows.Forms.TextBox();
            this.labelECU1_2 = new System.Windows.Forms.Label();
            this.textBoxVinSN2 = new System.Windows.Forms.TextBox();
            this.labelVinSN2 = new System.Windows.Forms.Label();
            this.textBoxCAL2 = new System.Windows.Forms.TextBox();
            this.labelCal2 = new System.Windows.Forms.Label();
            this.textBoxEcuSW2 = new System.Windows.Forms.TextBox();
            this.labelEcuSW2 = new System.Windows.Forms.Label();
            this.textBoxEcuHW2 = new System.Windows.Forms.TextBox();
            this.labelEcuHW2 = new System.Windows.Forms.Label();
            this.textBoxEcuType2 = new System.Windows.Forms.TextBox();
            this.labelEcuType2 = new System.Windows.Forms.Label();
            this.textBoxEcuFamily2 = new System.Windows.Forms.TextBox();
            this.labelEcuFam2 = new System.Windows.Forms.Label();
            this.textBoxProtocol2 = new System.Windows.Forms.TextBox();
            this.labelPrt2 = new System.Windows.Forms.Label();
            this.textBoxFW2 = new System.Windows.Forms.TextBox();
            this.labelFW2 = new System.Windows.Forms.Label();
            this.textBoxHW2 = new System.Windows.Forms.TextBox();
            this.labelHW2 = new System.Windows.Forms.Label();
            this.textBoxType2 = new System.Windows.Forms.TextBox();
            this.labelType2 = new System.Windows.Forms.Label();
            this.textBoxSN2 = new System.Windows.Forms.TextBox();
            this.labelSN2 = new System.Windows.Forms.Label();
            this.textBoxCustomer2 = new System.Windows.Forms.TextBox();
            this.labelCustomer2 = new System.Windows.Forms.Label();
            this.labelData = new System.Windows.Forms.Label();
            this.panelData = new System.Windows.Forms.Panel();
            this.textBoxECU2 = new System.Windows.Forms.TextBox();
            this.labelECU2 = new System.Windows.Forms.Label();
            this.textBoxECU1 = new System.Windows.Forms.TextBox();
            this.labelECU1 = new System.Windows.Forms.Label();
            this.textBoxVinSN = new System.Windows.Forms.TextBox();
            this.labelVinSN = new System.Windows.Forms.Label();
            this.textBoxCAL = new System.Windows.Forms.TextBox();
            this.labelCal = new System.Windows.Forms.Label();
            this.textBoxEcuSW = new System.Windows.Forms.TextBox();
            this.labelEcuSW = new System.Windows.Forms.Label();
            this.textBoxEcuHW = new System.Windows.Forms.TextBox();
            this.labelEcuHW = new System.Windows.Forms.Label();
            this.textBoxEcuType = new System.Windows.Forms.TextBox();
            this.labelEcuType = new System.Windows.Forms.Label();
            this.textBoxEcuFamily = new System.Windows.Forms.TextBox();
            this.labelEcuFam = new System.Windows.Forms.Label();
            this.textBoxProtocol = new System.Windows.Forms.TextBox();
            this.labelPrt = new System.Windows.Forms.Label();
            this.textBoxFW = new System.Windows.Forms.TextBox();
            this.labelFW = new System.Windows.Forms.Label();
            this.textBoxHW = new System.Windows.Forms.TextBox();
            this.labelHW = new System.Windows.Forms.Label();
            this.textBoxType = new System.Windows.Forms.TextBox();
            this.labelType = new System.Windows.Forms.Label();
            this.textBoxSN = new System.Windows.Forms.TextBox();
            this.labelSN = new System.Windows.Forms.Label();
            this.textBoxCustomer = new System.Windows.Forms.TextBox();
            this.labelCustomer = new System.Windows.Forms.Label();
            this.progressBarInfo = new System.Windows.Forms.ProgressBar();
            this.labelInfo = new System.Windows.Forms.Label();
            this.textBoxInfoInstr = new System.Windows.Forms.Label();
            this.labelFile = new System.Windows.Forms.Label();
            this.labelFile2 = new System.Windows.Forms.Label();
            this.panelFile2 = new System.Windows.Forms.Panel();
            this.labelORI2 = new System.Windows.Forms.Label();
            this.labelOriSize2 = new System.Windows.Forms.Label();
            this.labelMod2_2 = new System.Windows.Forms.Label();
            this.labelMod1_2 = new System.Windows.Forms.Label();
            this.buttonSaveMOD1_2 = new System.Windows.Forms.Button();
            this.buttonSaveMOD2_2 = new System.Windows.Forms.Button();
            this.buttonSaveORI2 = new System.Windows.Forms.Button();
            this.textBoxDescORI2 = new System.Windows.Forms.TextBox();
            this.textBoxDescMOD1_2 = new System.Windows.Forms.TextBox();
            this.textBoxDescMOD2_2 = new System.Windows.Forms.TextBox();
            this.workingPanel.SuspendLayout();
            this.panelDownload.SuspendLayout();
            this.panelFile.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.panelData2.SuspendLayout();
            this.panelData.SuspendLayout();
            this.panelFile2.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerGetUniqueInfo
            // 
            this.timerGetUniqueInfo.Interval = 1000;
            this.timerGetUniqueInfo.Tick += new System.EventHandler(this.timerGetUniqueInfo_Tick);
            // 
            // labelTitle
            // 
            this.labelTitle.BackColor = System.Drawing.Color.LightGray;
            this.labelTitle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // workingPanel
            // 
            resources.ApplyResources(this.workingPanel, "workingPanel");
            this.workingPanel.Controls.Add(this.panelDownload);
            this.workingPanel.Controls.Add(this.panelInfo);
            this.workingPanel.Name = "workingPanel";
            // 
            // panelDownload
            // 
            this.panelDownload.Controls.Add(this.labelFile2);
            this.panelDownload.Controls.Add(this.panelFile2);
            this.panelDownload.Controls.Add(this.labelFile);
            this.panelDownload.Controls.Add(this.panelFile);
            this.panelDownload.Controls.Add(this.progressBarDownload);
            this.panelDownload.Controls.Add(this.textBoxReadInstr);
            this.panelDownload.Controls.Add(this.labelRead);
            resources.ApplyResources(this.panelDownload, "panelDownload");
            this.panelDownload.Name = "panelDownload";
            // 
            // panelFile
            // 
            resources.ApplyResources(this.panelFile, "panelFile");
            this.panelFile.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelFile.Controls.Add(this.textBoxDescMOD5);
            this.panelFile.Controls.Add(this.labelO);
            this.panelFile.Controls.Add(this.buttonSaveMOD5);
            this.panelFile.Controls.Add(this.labelM2);
            this.panelFile.Controls.Add(this.labelM5);
            this.panelFile.Controls.Add(this.labelM1);
            this.panelFile.Controls.Add(this.textBoxDescMOD4);
            this.panelFile.Controls.Add(this.buttonSaveMOD1);
            this.panelFile.Controls.Add(this.buttonSaveMOD4);
            this.panelFile.Controls.Add(this.buttonSaveMOD2);
            this.panelFile.Controls.Add(this.labelM4);
            this.panelFile.Controls.Add(this.textBoxDescORI);
            this.panelFile.Controls.Add(this.textBoxDescMOD3);
            this.panelFile.Controls.Add(this.textBoxDescMOD1);
            this.panelFile.Controls.Add(this.buttonSaveMOD3);
            this.panelFile.Controls.Add(this.textBoxDescMOD2);
            this.panelFile.Controls.Add(this.labelM3);
            this.panelFile.Controls.Add(this.buttonSaveORI);
            this.panelFile.Name = "panelFile";
            // 
            // textBoxDescMOD5
            // 
            resources.ApplyResources(this.textBoxDescMOD5, "textBoxDescMOD5");
            this.textBoxDescMOD5.Name = "textBoxDescMOD5";
            this.textBoxDescMOD5.ReadOnly = true;
            // 
            // labelO
            // 
            resources.ApplyResources(this.labelO, "labelO");
            this.labelO.Name = "labelO";
            // 
            // buttonSaveMOD5
            // 
            resources.ApplyResources(this.buttonSaveMOD5, "buttonSaveMOD5");
            this.buttonSaveMOD5.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD5.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD5.Name = "buttonSaveMOD5";
            this.buttonSaveMOD5.UseVisualStyleBackColor = false;
            this.buttonSaveMOD5.Click += new System.EventHandler(this.buttonSaveMOD5_Click);
            // 
            // labelM2
            // 
            resources.ApplyResources(this.labelM2, "labelM2");
            this.labelM2.Name = "labelM2";
            // 
            // labelM5
            // 
            resources.ApplyResources(this.labelM5, "labelM5");
            this.labelM5.Name = "labelM5";
            // 
            // labelM1
            // 
            resources.ApplyResources(this.labelM1, "labelM1");
            this.labelM1.Name = "labelM1";
            // 
            // textBoxDescMOD4
            // 
            resources.ApplyResources(this.textBoxDescMOD4, "textBoxDescMOD4");
            this.textBoxDescMOD4.Name = "textBoxDescMOD4";
            this.textBoxDescMOD4.ReadOnly = true;
            // 
            // buttonSaveMOD1
            // 
            resources.ApplyResources(this.buttonSaveMOD1, "buttonSaveMOD1");
            this.buttonSaveMOD1.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD1.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD1.Name = "buttonSaveMOD1";
            this.buttonSaveMOD1.UseVisualStyleBackColor = false;
            this.buttonSaveMOD1.Click += new System.EventHandler(this.buttonSaveMOD1_Click);
            // 
            // buttonSaveMOD4
            // 
            resources.ApplyResources(this.buttonSaveMOD4, "buttonSaveMOD4");
            this.buttonSaveMOD4.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD4.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD4.Name = "buttonSaveMOD4";
            this.buttonSaveMOD4.UseVisualStyleBackColor = false;
            this.buttonSaveMOD4.Click += new System.EventHandler(this.buttonSaveMOD4_Click);
            // 
            // buttonSaveMOD2
            // 
            resources.ApplyResources(this.buttonSaveMOD2, "buttonSaveMOD2");
            this.buttonSaveMOD2.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD2.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD2.Name = "buttonSaveMOD2";
            this.buttonSaveMOD2.UseVisualStyleBackColor = false;
            this.buttonSaveMOD2.Click += new System.EventHandler(this.buttonSaveMOD2_Click);
            // 
            // labelM4
            // 
            resources.ApplyResources(this.labelM4, "labelM4");
            this.labelM4.Name = "labelM4";
            // 
            // textBoxDescORI
            // 
            resources.ApplyResources(this.textBoxDescORI, "textBoxDescORI");
            this.textBoxDescORI.Name = "textBoxDescORI";
            this.textBoxDescORI.ReadOnly = true;
            // 
            // textBoxDescMOD3
            // 
            resources.ApplyResources(this.textBoxDescMOD3, "textBoxDescMOD3");
            this.textBoxDescMOD3.Name = "textBoxDescMOD3";
            this.textBoxDescMOD3.ReadOnly = true;
            // 
            // textBoxDescMOD1
            // 
            resources.ApplyResources(this.textBoxDescMOD1, "textBoxDescMOD1");
            this.textBoxDescMOD1.Name = "textBoxDescMOD1";
            this.textBoxDescMOD1.ReadOnly = true;
            // 
            // buttonSaveMOD3
            // 
            resources.ApplyResources(this.buttonSaveMOD3, "buttonSaveMOD3");
            this.buttonSaveMOD3.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD3.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD3.Name = "buttonSaveMOD3";
            this.buttonSaveMOD3.UseVisualStyleBackColor = false;
            this.buttonSaveMOD3.Click += new System.EventHandler(this.buttonSaveMOD3_Click);
            // 
            // textBoxDescMOD2
            // 
            resources.ApplyResources(this.textBoxDescMOD2, "textBoxDescMOD2");
            this.textBoxDescMOD2.Name = "textBoxDescMOD2";
            this.textBoxDescMOD2.ReadOnly = true;
            // 
            // labelM3
            // 
            resources.ApplyResources(this.labelM3, "labelM3");
            this.labelM3.Name = "labelM3";
            // 
            // buttonSaveORI
            // 
            resources.ApplyResources(this.buttonSaveORI, "buttonSaveORI");
            this.buttonSaveORI.BackColor = System.Drawing.Color.White;
            this.buttonSaveORI.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveORI.Name = "buttonSaveORI";
            this.buttonSaveORI.UseVisualStyleBackColor = false;
            this.buttonSaveORI.Click += new System.EventHandler(this.buttonSaveORI_Click);
            // 
            // progressBarDownload
            // 
            resources.ApplyResources(this.progressBarDownload, "progressBarDownload");
            this.progressBarDownload.Name = "progressBarDownload";
            // 
            // textBoxReadInstr
            // 
            resources.ApplyResources(this.textBoxReadInstr, "textBoxReadInstr");
            this.textBoxReadInstr.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxReadInstr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxReadInstr.Name = "textBoxReadInstr";
            // 
            // labelRead
            // 
            this.labelRead.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            resources.ApplyResources(this.labelRead, "labelRead");
            this.labelRead.Name = "labelRead";
            // 
            // panelInfo
            // 
            this.panelInfo.Controls.Add(this.labelData2);
            this.panelInfo.Controls.Add(this.panelData2);
            this.panelInfo.Controls.Add(this.labelData);
            this.panelInfo.Controls.Add(this.panelData);
            this.panelInfo.Controls.Add(this.progressBarInfo);
            this.panelInfo.Controls.Add(this.labelInfo);
            this.panelInfo.Controls.Add(this.textBoxInfoInstr);
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.Name = "panelInfo";
            // 
            // labelData2
            // 
            resources.ApplyResources(this.labelData2, "labelData2");
            this.labelData2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelData2.Name = "labelData2";
            // 
            // panelData2
            // 
            resources.ApplyResources(this.panelData2, "panelData2");
            this.panelData2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelData2.Controls.Add(this.textBoxECU2_2);
            this.panelData2.Controls.Add(this.labelECU2_2);
            this.panelData2.Controls.Add(this.textBoxECU1_2);
            this.panelData2.Controls.Add(this.labelECU1_2);
            this.panelData2.Controls.Add(this.textBoxVinSN2);
            this.panelData2.Controls.Add(this.labelVinSN2);
            this.panelData2.Controls.Add(this.textBoxCAL2);
            this.panelData2.Controls.Add(this.labelCal2);
            this.panelData2.Controls.Add(this.textBoxEcuSW2);
            this.panelData2.Controls.Add(this.labelEcuSW2);
            this.panelData2.Controls.Add(this.textBoxEcuHW2);
            this.panelData2.Controls.Add(this.labelEcuHW2);
            this.panelData2.Controls.Add(this.textBoxEcuType2);
            this.panelData2.Controls.Add(this.labelEcuType2);
            this.panelData2.Controls.Add(this.textBoxEcuFamily2);
            this.panelData2.Controls.Add(this.labelEcuFam2);
            this.panelData2.Controls.Add(this.textBoxProtocol2);
            this.panelData2.Controls.Add(this.labelPrt2);
            this.panelData2.Controls.Add(this.textBoxFW2);
            this.panelData2.Controls.Add(this.labelFW2);
            this.panelData2.Controls.Add(this.textBoxHW2);
            this.panelData2.Controls.Add(this.labelHW2);
            this.panelData2.Controls.Add(this.textBoxType2);
            this.panelData2.Controls.Add(this.labelType2);
            this.panelData2.Controls.Add(this.textBoxSN2);
            this.panelData2.Controls.Add(this.labelSN2);
            this.panelData2.Controls.Add(this.textBoxCustomer2);
            this.panelData2.Controls.Add(this.labelCustomer2);
            this.panelData2.Name = "panelData2";
            // 
            // textBoxECU2_2
            // 
            resources.ApplyResources(this.textBoxECU2_2, "textBoxECU2_2");
            this.textBoxECU2_2.Name = "textBoxECU2_2";
            this.textBoxECU2_2.ReadOnly = true;
            // 
            // labelECU2_2
            // 
            resources.ApplyResources(this.labelECU2_2, "labelECU2_2");
            this.labelECU2_2.Name = "labelECU2_2";
            // 
            // textBoxECU1_2
            // 
            resources.ApplyResources(this.textBoxECU1_2, "textBoxECU1_2");
            this.textBoxECU1_2.Name = "textBoxECU1_2";
            this.textBoxECU1_2.ReadOnly = true;
            // 
            // labelECU1_2
            // 
            resources.ApplyResources(this.labelECU1_2, "labelECU1_2");
            this.labelECU1_2.Name = "labelECU1_2";
            // 
            // textBoxVinSN2
            // 
            resources.ApplyResources(this.textBoxVinSN2, "textBoxVinSN2");
            this.textBoxVinSN2.Name = "textBoxVinSN2";
            this.textBoxVinSN2.ReadOnly = true;
            // 
            // labelVinSN2
            // 
            resources.ApplyResources(this.labelVinSN2, "labelVinSN2");
            this.labelVinSN2.Name = "labelVinSN2";
            // 
            // textBoxCAL2
            // 
            resources.ApplyResources(this.textBoxCAL2, "textBoxCAL2");
            this.textBoxCAL2.Name = "textBoxCAL2";
            this.textBoxCAL2.ReadOnly = true;
            // 
            // labelCal2
            // 
            resources.ApplyResources(this.labelCal2, "labelCal2");
            this.labelCal2.Name = "labelCal2";
            // 
            // textBoxEcuSW2
            // 
            resources.ApplyResources(this.textBoxEcuSW2, "textBoxEcuSW2");
            this.textBoxEcuSW2.Name = "textBoxEcuSW2";
            this.textBoxEcuSW2.ReadOnly = true;
            // 
            // labelEcuSW2
            // 
            resources.ApplyResources(this.labelEcuSW2, "labelEcuSW2");
            this.labelEcuSW2.Name = "labelEcuSW2";
            // 
            // textBoxEcuHW2
            // 
            resources.ApplyResources(this.textBoxEcuHW2, "textBoxEcuHW2");
            this.textBoxEcuHW2.Name = "textBoxEcuHW2";
            this.textBoxEcuHW2.ReadOnly = true;
            // 
            // labelEcuHW2
            // 
            resources.ApplyResources(this.labelEcuHW2, "labelEcuHW2");
            this.labelEcuHW2.Name = "labelEcuHW2";
            // 
            // textBoxEcuType2
            // 
            resources.ApplyResources(this.textBoxEcuType2, "textBoxEcuType2");
            this.textBoxEcuType2.Name = "textBoxEcuType2";
            this.textBoxEcuType2.ReadOnly = true;
            // 
            // labelEcuType2
            // 
            resources.ApplyResources(this.labelEcuType2, "labelEcuType2");
            this.labelEcuType2.Name = "labelEcuType2";
            // 
            // textBoxEcuFamily2
            // 
            resources.ApplyResources(this.textBoxEcuFamily2, "textBoxEcuFamily2");
            this.textBoxEcuFamily2.Name = "textBoxEcuFamily2";
            this.textBoxEcuFamily2.ReadOnly = true;
            // 
            // labelEcuFam2
            // 
            resources.ApplyResources(this.labelEcuFam2, "labelEcuFam2");
            this.labelEcuFam2.Name = "labelEcuFam2";
            // 
            // textBoxProtocol2
            // 
            resources.ApplyResources(this.textBoxProtocol2, "textBoxProtocol2");
            this.textBoxProtocol2.Name = "textBoxProtocol2";
            this.textBoxProtocol2.ReadOnly = true;
            // 
            // labelPrt2
            // 
            resources.ApplyResources(this.labelPrt2, "labelPrt2");
            this.labelPrt2.Name = "labelPrt2";
            // 
            // textBoxFW2
            // 
            resources.ApplyResources(this.textBoxFW2, "textBoxFW2");
            this.textBoxFW2.Name = "textBoxFW2";
            this.textBoxFW2.ReadOnly = true;
            // 
            // labelFW2
            // 
            resources.ApplyResources(this.labelFW2, "labelFW2");
            this.labelFW2.Name = "labelFW2";
            // 
            // textBoxHW2
            // 
            resources.ApplyResources(this.textBoxHW2, "textBoxHW2");
            this.textBoxHW2.Name = "textBoxHW2";
            this.textBoxHW2.ReadOnly = true;
            // 
            // labelHW2
            // 
            resources.ApplyResources(this.labelHW2, "labelHW2");
            this.labelHW2.Name = "labelHW2";
            // 
            // textBoxType2
            // 
            resources.ApplyResources(this.textBoxType2, "textBoxType2");
            this.textBoxType2.Name = "textBoxType2";
            this.textBoxType2.ReadOnly = true;
            // 
            // labelType2
            // 
            resources.ApplyResources(this.labelType2, "labelType2");
            this.labelType2.Name = "labelType2";
            // 
            // textBoxSN2
            // 
            resources.ApplyResources(this.textBoxSN2, "textBoxSN2");
            this.textBoxSN2.Name = "textBoxSN2";
            this.textBoxSN2.ReadOnly = true;
            // 
            // labelSN2
            // 
            resources.ApplyResources(this.labelSN2, "labelSN2");
            this.labelSN2.Name = "labelSN2";
            // 
            // textBoxCustomer2
            // 
            resources.ApplyResources(this.textBoxCustomer2, "textBoxCustomer2");
            this.textBoxCustomer2.Name = "textBoxCustomer2";
            this.textBoxCustomer2.ReadOnly = true;
            // 
            // labelCustomer2
            // 
            resources.ApplyResources(this.labelCustomer2, "labelCustomer2");
            this.labelCustomer2.Name = "labelCustomer2";
            // 
            // labelData
            // 
            resources.ApplyResources(this.labelData, "labelData");
            this.labelData.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelData.Name = "labelData";
            // 
            // panelData
            // 
            resources.ApplyResources(this.panelData, "panelData");
            this.panelData.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelData.Controls.Add(this.textBoxECU2);
            this.panelData.Controls.Add(this.labelECU2);
            this.panelData.Controls.Add(this.textBoxECU1);
            this.panelData.Controls.Add(this.labelECU1);
            this.panelData.Controls.Add(this.textBoxVinSN);
            this.panelData.Controls.Add(this.labelVinSN);
            this.panelData.Controls.Add(this.textBoxCAL);
            this.panelData.Controls.Add(this.labelCal);
            this.panelData.Controls.Add(this.textBoxEcuSW);
            this.panelData.Controls.Add(this.labelEcuSW);
            this.panelData.Controls.Add(this.textBoxEcuHW);
            this.panelData.Controls.Add(this.labelEcuHW);
            this.panelData.Controls.Add(this.textBoxEcuType);
            this.panelData.Controls.Add(this.labelEcuType);
            this.panelData.Controls.Add(this.textBoxEcuFamily);
            this.panelData.Controls.Add(this.labelEcuFam);
            this.panelData.Controls.Add(this.textBoxProtocol);
            this.panelData.Controls.Add(this.labelPrt);
            this.panelData.Controls.Add(this.textBoxFW);
            this.panelData.Controls.Add(this.labelFW);
            this.panelData.Controls.Add(this.textBoxHW);
            this.panelData.Controls.Add(this.labelHW);
            this.panelData.Controls.Add(this.textBoxType);
            this.panelData.Controls.Add(this.labelType);
            this.panelData.Controls.Add(this.textBoxSN);
            this.panelData.Controls.Add(this.labelSN);
            this.panelData.Controls.Add(this.textBoxCustomer);
            this.panelData.Controls.Add(this.labelCustomer);
            this.panelData.Name = "panelData";
            // 
            // textBoxECU2
            // 
            resources.ApplyResources(this.textBoxECU2, "textBoxECU2");
            this.textBoxECU2.Name = "textBoxECU2";
            this.textBoxECU2.ReadOnly = true;
            // 
            // labelECU2
            // 
            resources.ApplyResources(this.labelECU2, "labelECU2");
            this.labelECU2.Name = "labelECU2";
            // 
            // textBoxECU1
            // 
            resources.ApplyResources(this.textBoxECU1, "textBoxECU1");
            this.textBoxECU1.Name = "textBoxECU1";
            this.textBoxECU1.ReadOnly = true;
            // 
            // labelECU1
            // 
            resources.ApplyResources(this.labelECU1, "labelECU1");
            this.labelECU1.Name = "labelECU1";
            // 
            // textBoxVinSN
            // 
            resources.ApplyResources(this.textBoxVinSN, "textBoxVinSN");
            this.textBoxVinSN.Name = "textBoxVinSN";
            this.textBoxVinSN.ReadOnly = true;
            // 
            // labelVinSN
            // 
            resources.ApplyResources(this.labelVinSN, "labelVinSN");
            this.labelVinSN.Name = "labelVinSN";
            // 
            // textBoxCAL
            // 
            resources.ApplyResources(this.textBoxCAL, "textBoxCAL");
            this.textBoxCAL.Name = "textBoxCAL";
            this.textBoxCAL.ReadOnly = true;
            // 
            // labelCal
            // 
            resources.ApplyResources(this.labelCal, "labelCal");
            this.labelCal.Name = "labelCal";
            // 
            // textBoxEcuSW
            // 
            resources.ApplyResources(this.textBoxEcuSW, "textBoxEcuSW");
            this.textBoxEcuSW.Name = "textBoxEcuSW";
            this.textBoxEcuSW.ReadOnly = true;
            // 
            // labelEcuSW
            // 
            resources.ApplyResources(this.labelEcuSW, "labelEcuSW");
            this.labelEcuSW.Name = "labelEcuSW";
            // 
            // textBoxEcuHW
            // 
            resources.ApplyResources(this.textBoxEcuHW, "textBoxEcuHW");
            this.textBoxEcuHW.Name = "textBoxEcuHW";
            this.textBoxEcuHW.ReadOnly = true;
            // 
            // labelEcuHW
            // 
            resources.ApplyResources(this.labelEcuHW, "labelEcuHW");
            this.labelEcuHW.Name = "labelEcuHW";
            // 
            // textBoxEcuType
            // 
            resources.ApplyResources(this.textBoxEcuType, "textBoxEcuType");
            this.textBoxEcuType.Name = "textBoxEcuType";
            this.textBoxEcuType.ReadOnly = true;
            // 
            // labelEcuType
            // 
            resources.ApplyResources(this.labelEcuType, "labelEcuType");
            this.labelEcuType.Name = "labelEcuType";
            // 
            // textBoxEcuFamily
            // 
            resources.ApplyResources(this.textBoxEcuFamily, "textBoxEcuFamily");
            this.textBoxEcuFamily.Name = "textBoxEcuFamily";
            this.textBoxEcuFamily.ReadOnly = true;
            // 
            // labelEcuFam
            // 
            resources.ApplyResources(this.labelEcuFam, "labelEcuFam");
            this.labelEcuFam.Name = "labelEcuFam";
            // 
            // textBoxProtocol
            // 
            resources.ApplyResources(this.textBoxProtocol, "textBoxProtocol");
            this.textBoxProtocol.Name = "textBoxProtocol";
            this.textBoxProtocol.ReadOnly = true;
            // 
            // labelPrt
            // 
            resources.ApplyResources(this.labelPrt, "labelPrt");
            this.labelPrt.Name = "labelPrt";
            // 
            // textBoxFW
            // 
            resources.ApplyResources(this.textBoxFW, "textBoxFW");
            this.textBoxFW.Name = "textBoxFW";
            this.textBoxFW.ReadOnly = true;
            // 
            // labelFW
            // 
            resources.ApplyResources(this.labelFW, "labelFW");
            this.labelFW.Name = "labelFW";
            // 
            // textBoxHW
            // 
            resources.ApplyResources(this.textBoxHW, "textBoxHW");
            this.textBoxHW.Name = "textBoxHW";
            this.textBoxHW.ReadOnly = true;
            // 
            // labelHW
            // 
            resources.ApplyResources(this.labelHW, "labelHW");
            this.labelHW.Name = "labelHW";
            // 
            // textBoxType
            // 
            resources.ApplyResources(this.textBoxType, "textBoxType");
            this.textBoxType.Name = "textBoxType";
            this.textBoxType.ReadOnly = true;
            // 
            // labelType
            // 
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            // 
            // textBoxSN
            // 
            resources.ApplyResources(this.textBoxSN, "textBoxSN");
            this.textBoxSN.Name = "textBoxSN";
            this.textBoxSN.ReadOnly = true;
            // 
            // labelSN
            // 
            resources.ApplyResources(this.labelSN, "labelSN");
            this.labelSN.Name = "labelSN";
            // 
            // textBoxCustomer
            // 
            resources.ApplyResources(this.textBoxCustomer, "textBoxCustomer");
            this.textBoxCustomer.Name = "textBoxCustomer";
            this.textBoxCustomer.ReadOnly = true;
            // 
            // labelCustomer
            // 
            resources.ApplyResources(this.labelCustomer, "labelCustomer");
            this.labelCustomer.Name = "labelCustomer";
            // 
            // progressBarInfo
            // 
            resources.ApplyResources(this.progressBarInfo, "progressBarInfo");
            this.progressBarInfo.Name = "progressBarInfo";
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            resources.ApplyResources(this.labelInfo, "labelInfo");
            this.labelInfo.Name = "labelInfo";
            // 
            // textBoxInfoInstr
            // 
            resources.ApplyResources(this.textBoxInfoInstr, "textBoxInfoInstr");
            this.textBoxInfoInstr.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxInfoInstr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxInfoInstr.Name = "textBoxInfoInstr";
            // 
            // labelFile
            // 
            resources.ApplyResources(this.labelFile, "labelFile");
            this.labelFile.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelFile.Name = "labelFile";
            // 
            // labelFile2
            // 
            resources.ApplyResources(this.labelFile2, "labelFile2");
            this.labelFile2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelFile2.Name = "labelFile2";
            // 
            // panelFile2
            // 
            resources.ApplyResources(this.panelFile2, "panelFile2");
            this.panelFile2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelFile2.Controls.Add(this.textBoxDescMOD2_2);
            this.panelFile2.Controls.Add(this.textBoxDescMOD1_2);
            this.panelFile2.Controls.Add(this.textBoxDescORI2);
            this.panelFile2.Controls.Add(this.buttonSaveMOD1_2);
            this.panelFile2.Controls.Add(this.buttonSaveMOD2_2);
            this.panelFile2.Controls.Add(this.buttonSaveORI2);
            this.panelFile2.Controls.Add(this.labelORI2);
            this.panelFile2.Controls.Add(this.labelOriSize2);
            this.panelFile2.Controls.Add(this.labelMod2_2);
            this.panelFile2.Controls.Add(this.labelMod1_2);
            this.panelFile2.Name = "panelFile2";
            // 
            // labelORI2
            // 
            resources.ApplyResources(this.labelORI2, "labelORI2");
            this.labelORI2.Name = "labelORI2";
            // 
            // labelOriSize2
            // 
            resources.ApplyResources(this.labelOriSize2, "labelOriSize2");
            this.labelOriSize2.Name = "labelOriSize2";
            // 
            // labelMod2_2
            // 
            resources.ApplyResources(this.labelMod2_2, "labelMod2_2");
            this.labelMod2_2.Name = "labelMod2_2";
            // 
            // labelMod1_2
            // 
            resources.ApplyResources(this.labelMod1_2, "labelMod1_2");
            this.labelMod1_2.Name = "labelMod1_2";
            // 
            // buttonSaveMOD1_2
            // 
            resources.ApplyResources(this.buttonSaveMOD1_2, "buttonSaveMOD1_2");
            this.buttonSaveMOD1_2.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD1_2.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD1_2.Name = "buttonSaveMOD1_2";
            this.buttonSaveMOD1_2.UseVisualStyleBackColor = false;
            this.buttonSaveMOD1_2.Click += new System.EventHandler(this.buttonSaveMOD1_2_Click);
            // 
            // buttonSaveMOD2_2
            // 
            resources.ApplyResources(this.buttonSaveMOD2_2, "buttonSaveMOD2_2");
            this.buttonSaveMOD2_2.BackColor = System.Drawing.Color.White;
            this.buttonSaveMOD2_2.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveMOD2_2.Name = "buttonSaveMOD2_2";
            this.buttonSaveMOD2_2.UseVisualStyleBackColor = false;
            this.buttonSaveMOD2_2.Click += new System.EventHandler(this.buttonSaveMOD2_2_Click);
            // 
            // buttonSaveORI2
            // 
            resources.ApplyResources(this.buttonSaveORI2, "buttonSaveORI2");
            this.buttonSaveORI2.BackColor = System.Drawing.Color.White;
            this.buttonSaveORI2.Image = global::RalriTec.Properties.Resources.Save;
            this.buttonSaveORI2.Name = "buttonSaveORI2";
            this.buttonSaveORI2.UseVisualStyleBackColor = false;
            this.buttonSaveORI2.Click += new System.EventHandler(this.buttonSaveORI2_Click);
            // 
            // textBoxDescORI2
            // 
            resources.ApplyResources(this.textBoxDescORI2, "textBoxDescORI2");
            this.textBoxDescORI2.Name = "textBoxDescORI2";
            this.textBoxDescORI2.ReadOnly = true;
            // 
            // textBoxDescMOD1_2
            // 
            resources.ApplyResources(this.textBoxDescMOD1_2, "textBoxDescMOD1_2");
            this.textBoxDescMOD1_2.Name = "textBoxDescMOD1_2";
            this.textBoxDescMOD1_2.ReadOnly = true;
            // 
            // textBoxDescMOD2_2
            // 
            resources.ApplyResources(this.textBoxDescMOD2_2, "textBoxDescMOD2_2");
            this.textBoxDescMOD2_2.Name = "textBoxDescMOD2_2";
            this.textBoxDescMOD2_2.ReadOnly = true;
            // 
            // DownloadForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.workingPanel);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.DownloadForm_Shown);
            this.VisibleChanged += new System.EventHandler(this.DownloadForm_VisibleChanged);
            this.workingPanel.ResumeLayout(false);
            this.panelDownload.ResumeLayout(false);
            this.panelDownload.PerformLayout();
            this.panelFile.ResumeLayout(false);
            this.panelFile.PerformLayout();
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            this.panelData2.ResumeLayout(false);
            this.panelData2.PerformLayout();
            this.panelData.ResumeLayout(false);
            this.panelData.PerformLayout();
            this.panelFile2.ResumeLayout(false);
            this.panelFile2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer timerGetUniqueInfo;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel workingPanel;
        private System.Windows.Forms.Panel panelDownload;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label textBoxInfoInstr;
        private System.Windows.Forms.Button buttonSaveORI;
        private System.Windows.Forms.TextBox textBoxDescMOD2;
        private System.Windows.Forms.TextBox textBoxDescMOD1;
        private System.Windows.Forms.TextBox textBoxDescORI;
        private System.Windows.Forms.Button buttonSaveMOD2;
        private System.Windows.Forms.Button buttonSaveMOD1;
        private System.Windows.Forms.Label labelM1;
        private System.Windows.Forms.Label labelM2;
        private System.Windows.Forms.Label labelO;
        private System.Windows.Forms.Label labelRead;
        private System.Windows.Forms.Label textBoxReadInstr;
        private System.Windows.Forms.ProgressBar progressBarDownload;
        private System.Windows.Forms.ProgressBar progressBarInfo;
        private System.Windows.Forms.Panel panelData;
        private System.Windows.Forms.TextBox textBoxECU2;
        private System.Windows.Forms.Label labelECU2;
        private System.Windows.Forms.TextBox textBoxECU1;
        private System.Windows.Forms.Label labelECU1;
        private System.Windows.Forms.TextBox textBoxVinSN;
        private System.Windows.Forms.Label labelVinSN;
        private System.Windows.Forms.TextBox textBoxCAL;
        private System.Windows.Forms.Label labelCal;
        private System.Windows.Forms.TextBox textBoxEcuSW;
        private System.Windows.Forms.Label labelEcuSW;
        private System.Windows.Forms.TextBox textBoxEcuHW;
        private System.Windows.Forms.Label labelEcuHW;
        private System.Windows.Forms.TextBox textBoxEcuType;
        private System.Windows.Forms.Label labelEcuType;
        private System.Windows.Forms.TextBox textBoxEcuFamily;
        private System.Windows.Forms.Label labelEcuFam;
        private System.Windows.Forms.TextBox textBoxProtocol;
        private System.Windows.Forms.Label labelPrt;
        private System.Windows.Forms.TextBox textBoxFW;
        private System.Windows.Forms.Label labelFW;
        private System.Windows.Forms.TextBox textBoxHW;
        private System.Windows.Forms.Label labelHW;
        private System.Windows.Forms.TextBox textBoxType;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.TextBox textBoxSN;
        private System.Windows.Forms.Label labelSN;
        private System.Windows.Forms.TextBox textBoxCustomer;
        private System.Windows.Forms.Label labelCustomer;
        private System.Windows.Forms.TextBox textBoxDescMOD5;
        private System.Windows.Forms.Button buttonSaveMOD5;
        private System.Windows.Forms.Label labelM5;
        private System.Windows.Forms.TextBox textBoxDescMOD4;
        private System.Windows.Forms.Button buttonSaveMOD4;
        private System.Windows.Forms.Label labelM4;
        private System.Windows.Forms.TextBox textBoxDescMOD3;
        private System.Windows.Forms.Button buttonSaveMOD3;
        private System.Windows.Forms.Label labelM3;
        private System.Windows.Forms.Label labelData;
        private System.Windows.Forms.Panel panelData2;
        private System.Windows.Forms.TextBox textBoxECU2_2;
        private System.Windows.Forms.Label labelECU2_2;
        private System.Windows.Forms.TextBox textBoxECU1_2;
        private System.Windows.Forms.Label labelECU1_2;
        private System.Windows.Forms.TextBox textBoxVinSN2;
        private System.Windows.Forms.Label labelVinSN2;
        private System.Windows.Forms.TextBox textBoxCAL2;
        private System.Windows.Forms.Label labelCal2;
        private System.Windows.Forms.TextBox textBoxEcuSW2;
        private System.Windows.Forms.Label labelEcuSW2;
        private System.Windows.Forms.TextBox textBoxEcuHW2;
        private System.Windows.Forms.Label labelEcuHW2;
        private System.Windows.Forms.TextBox textBoxEcuType2;
        private System.Windows.Forms.Label labelEcuType2;
        private System.Windows.Forms.TextBox textBoxEcuFamily2;
        private System.Windows.Forms.Label labelEcuFam2;
        private System.Windows.Forms.TextBox textBoxProtocol2;
        private System.Windows.Forms.Label labelPrt2;
        private System.Windows.Forms.TextBox textBoxFW2;
        private System.Windows.Forms.Label labelFW2;
        private System.Windows.Forms.TextBox textBoxHW2;
        private System.Windows.Forms.Label labelHW2;
        private System.Windows.Forms.TextBox textBoxType2;
        private System.Windows.Forms.Label labelType2;
        private System.Windows.Forms.TextBox textBoxSN2;
        private System.Windows.Forms.Label labelSN2;
        private System.Windows.Forms.TextBox textBoxCustomer2;
        private System.Windows.Forms.Label labelCustomer2;
        private System.Windows.Forms.Label labelData2;
        private System.Windows.Forms.Panel panelFile;
        private System.Windows.Forms.Label labelFile;
        private System.Windows.Forms.Label labelFile2;
        private System.Windows.Forms.Panel panelFile2;
        private System.Windows.Forms.TextBox textBoxDescMOD2_2;
        private System.Windows.Forms.TextBox textBoxDescMOD1_2;
        private System.Windows.Forms.TextBox textBoxDescORI2;
        private System.Windows.Forms.Button buttonSaveMOD1_2;
        private System.Windows.Forms.Button buttonSaveMOD2_2;
        private System.Windows.Forms.Button buttonSaveORI2;
        private System.Windows.Forms.Label labelORI2;
        private System.Windows.Forms.Label labelOriSize2;
        private System.Windows.Forms.Label labelMod2_2;
        private System.Windows.Forms.Label labelMod1_2;
    }
}
