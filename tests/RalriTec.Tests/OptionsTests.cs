/*
 * Drives level 3 screens by selecting tree nodes of a started MainForm and waiting for the
 * matching MDI child: the vehicle list, where a custom file overrides the default one, the
 * language switch with its saved setting, and the export of data logging files. Settings reaches
 * the program's internal settings class by reflection, giving either the live Default instance or
 * a new one loaded from what was saved.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonResources;
using PWGCOMMAND;
using PWGGlobals;
using Xunit;

namespace RalriTec.Tests
{
    /// <summary>Level 3 nodes, tried from the menu of a started program: vehicles, languages, data logging.</summary>
    public class OptionsTests
    {
        /// <summary>
        /// Selecting the node makes the program open the screen; Last picks the newest visible
        /// instance when an earlier one of the same type is still open.
        /// </summary>
        private static T Open<T>(MainForm main, string node) where T : Form
        {
            Harness.Tree(main).SelectedNode = Harness.Node(main, node);
            Harness.Pump(() => main.MdiChildren.OfType<T>().Any(f => f.Visible));
            return main.MdiChildren.OfType<T>().Last(f => f.Visible);
        }

        private static ApplicationSettingsBase Settings(bool saved)
        {
            System.Type t = typeof(MainForm).Assembly.GetType("RalriTec.Properties.Settings");
            // A new instance made through the non-public constructor loads the stored values, so
            // it shows what Save persisted rather than what Default holds in memory.
            return (ApplicationSettingsBase)(saved ? System.Activator.CreateInstance(t, true) : t.GetProperty("Default").GetValue(null));
        }

        [Fact]
        public void VehicleNodeShowsTheCustomListOrElseTheDefaultOne()
        {
            Harness.UseDevice();
            Harness.Offline();
            MainForm main = Harness.Start();
            string custom = Path.Combine(StaticGlobals.ProtocolsDir, "VehiclesCAR_custom.lst");
            try
            {
                var avf = Open<global::AvailableVehiclesForm.AvailableVehiclesForm>(main, "Cars");
                DataGridView grid = Harness.Field<DataGridView>(avf, "dataGridViewVehicles");
                Assert.Equal(StaticGlobals.LOC.GetString("IDS_VEHICLES_CARS"), avf.labelTitle.Text);
                // Without a custom file the grid shows the default car list, two makes in file
                // order.
                Assert.Equal(new[] { "Fiat", "Alfa Romeo" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                Assert.Equal(new object[] { "Alfa Romeo", "Giulietta", "2.0 JTDM", "2.0 JTD", "170", "Bosch EDC17C49", "1037541778", "TCT C635" },
                             grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                // The eighth column carries the localized gearbox header.
                Assert.Equal(StaticGlobals.LOC.GetString("IDS_GEARBOX"), grid.Columns[7].HeaderText);

                // A group node opens the page of what is not ready yet
                Open<WIPForm>(main, "Vehicles");
                // One semicolon-separated row; once this custom file exists, the grid shows it in
                // place of the default list.
                File.WriteAllText(custom, "Lancia;Ypsilon;1.2;1.2 8v;69;Marelli IAW5AF;55190076;MT;C514;MAR1;\n");
                grid = Harness.Field<DataGridView>(Open<global::AvailableVehiclesForm.AvailableVehiclesForm>(main, "Cars"), "dataGridViewVehicles");
                Assert.Equal(new[] { "Lancia" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            }
            finally
            {
                File.Delete(custom);
                Harness.Close(main);
            }
        }

        [Fact]
        public void ItalianFlagTurnsMenuAndStatusItalianAndTheChoiceHoldsAtTheNextStart()
        {
            Harness.UseDevice();
            Harness.Offline();
            MainForm main = Harness.Start();
            try
            {
                LanguagesForm lf = Open<LanguagesForm>(main, "Languages");
                Harness.Field<Button>(lf, "buttonIta").PerformClick();
                Assert.Equal("Lingue", Harness.Node(main, "Languages").Text);
                Assert.Equal("Dispositivo", Harness.Node(main, "Device").Text);
                Assert.Equal("Pronto", Harness.Status(main));
                Assert.Contains("Tipo", Harness.DeviceInfoText(main));
                // The choice is already saved right after the click, not only applied in memory.
                Assert.Equal("it-IT", Settings(true)["LastLanguage"]);
                Harness.Close(main);

                // Resetting the in-memory language first means Italian at the next start can come
                // only from the saved LastLanguage.
                StaticGlobals.SetLanguage("en-US");
                main = Harness.Start();
                Assert.Equal("Veicoli", Harness.Node(main, "Vehicles").Text);
                Harness.Field<Button>(Open<LanguagesForm>(main, "Languages"), "buttonEnu").PerformClick();
                Assert.Equal("Languages", Harness.Node(main, "Languages").Text);
                Assert.Equal("en-US", Settings(true)["LastLanguage"]);
            }
            finally
            {
                // The saved choice is set back to English and saved, so later tests start in
                // English.
                Settings(false)["LastLanguage"] = "en-US";
                Settings(false).Save();
                StaticGlobals.SetLanguage("en-US");
                Harness.Close(main);
            }
        }

        [Fact]
        public void DataLoggingListsTheDeviceFilesAndSavesTheChosenOne()
        {
            string device = Harness.UseDevice();
            Harness.Offline();
            MainForm main = Harness.Start();
            try
            {
                DataLoggingForm dl = Open<DataLoggingForm>(main, "DataLogging");
                CheckedListBox list = Harness.Field<CheckedListBox>(dl, "checkedListBoxFiles");
                // Only the CSV files of the device's DATALOG folder are listed, in this order.
                Assert.Equal(new[] { "LOG0001.csv", "LOG0002.csv" }, list.Items.Cast<string>());
                list.SetItemChecked(1, true);
                string folder = Harness.Temp("datalog");
                // The folder dialog is skipped: SaveFiles gets the folder it would give
                dl.GetType().GetMethod("SaveFiles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dl, new object[] { folder });
                // Only the checked item is copied, and it matches the device file byte for byte.
                Assert.Equal(new[] { "LOG0002.csv" }, Directory.GetFiles(folder).Select(Path.GetFileName));
                Assert.Equal(File.ReadAllBytes(Path.Combine(device, "files", "DATALOG", "LOG0002.csv")), File.ReadAllBytes(Path.Combine(folder, "LOG0002.csv")));
            }
            finally
            {
                Harness.Close(main);
            }
        }
    }
}
