/*
 * Shows a read-only grid of vehicles loaded from the file named in VehiclesFileName, with the
 * title and column headers translated through a Translate instance. The constructor names each
 * column after its text id, SetTranslate looks up every header by that name, and Load adds one row
 * per vehicle.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PWGGlobals;
using PWGVEHICLELIST;
using TRANSLATE;

namespace AvailableVehiclesForm
{
    /// <summary>
    /// Elenco dei veicoli supportati letto dalla lista indicata
    /// </summary>
    public class AvailableVehiclesForm : Form
    {
        public string TitleIDS;
        public string VehiclesFileName;
        public Label labelTitle;
        private DataGridView dataGridViewVehicles;
        private Translate LOC = new Translate();

        public AvailableVehiclesForm(bool custom)
        {
            InitializeComponent();
            // Il nome di ogni colonna e' l'id del suo titolo
            foreach (string id in new string[] { "IDS_BRAND", "IDS_MODEL", "IDS_DESCRIPTION", "IDS_ENGINE", "IDS_HP", "IDS_ECU_MODEL", "IDS_ECU_VERSION", "IDS_GEARBOX" })
                dataGridViewVehicles.Columns.Add(id, id);
        }

        public void SetTranslate(Translate loc)
        {
            LOC = loc;
            // TitleIDS has to be set before this call, because the title text is looked up from it
            // here.
            labelTitle.Text = LOC.GetString(TitleIDS);
            foreach (DataGridViewColumn c in dataGridViewVehicles.Columns)
                c.HeaderText = LOC.GetString(c.Name);
        }

        private void AvailableVehiclesForm_Load(object sender, EventArgs e)
        {
            try
            {
                Dock = DockStyle.Fill;
                s_VEHICLE_FILE list = new s_VEHICLE_FILE(string.Empty);
                // A non-zero result from LoadFromFile counts as a failure, and the grid then stays
                // empty.
                if (StaticGlobals.VehicleList.LoadFromFile(VehiclesFileName, ref list) != 0)
                {
                    LOC.ErrorMessage("IDS_FILE_NOT_FOUND");
                    return;
                }
                // The gearbox type and model are joined with a space and then trimmed, so an empty
                // type with model "X" shows just "X".
                foreach (s_VEHICLE v in list.Vehicles)
                    dataGridViewVehicles.Rows.Add(v.Brand, v.Model, v.ModelDesc, v.Engine, v.HP, v.ECUModel, v.ECUVersion, (v.CambioType + " " + v.CambioModel).Trim());
            }
            catch (Exception ex)
            {
                StaticGlobals.WriteSoftwareLog(ex);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AvailableVehiclesForm));
            this.labelTitle = new Label();
            this.dataGridViewVehicles = new DataGridView();
            this.SuspendLayout();
            this.labelTitle.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            resources.ApplyResources(this.dataGridViewVehicles, "dataGridViewVehicles");
            this.dataGridViewVehicles.AllowUserToAddRows = false;
            this.dataGridViewVehicles.AllowUserToDeleteRows = false;
            this.dataGridViewVehicles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewVehicles.Name = "dataGridViewVehicles";
            this.dataGridViewVehicles.ReadOnly = true;
            this.dataGridViewVehicles.RowHeadersVisible = false;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dataGridViewVehicles);
            this.Controls.Add(this.labelTitle);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "AvailableVehiclesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.AvailableVehiclesForm_Load);
            this.ResumeLayout(false);
        }
    }
}
