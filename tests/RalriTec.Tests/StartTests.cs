/*
 * Checks a plain offline start: the device is identified, the status reads ready, and at tree
 * level 0x02 the nodes that change the device are disabled while the option nodes are enabled; a
 * device of another type is refused while detection keeps polling.
 */
using System.Linq;
using System.Windows.Forms;
using PWGGlobals;
using Xunit;

namespace RalriTec.Tests
{
    public class StartTests
    {
        [Fact]
        public void OfflineStartIdentifiesTheDeviceAndLeavesOnlyLevelThreeNodesEnabled()
        {
            Harness.UseDevice();
            Harness.Offline();
            MainForm main = Harness.Start();
            try
            {
                Assert.Contains("PWG3000123", Harness.DeviceInfoText(main));
                Assert.Equal(StaticGlobals.LOC.GetString("IDS_READY"), Harness.Status(main));
                Assert.Equal(0x02, Harness.Tree(main).GetEnableLevel());
                foreach (string n in new[] { "Download", "Upload", "Erase", "Update Template", "DBDiff", "BackupRestore", "DownloadLog" })
                    Assert.False(Harness.Enabled(main, n), n);
                foreach (string n in new[] { "Device", "Cars", "ComingSoon", "Options", "Languages", "DataLogging" })
                    Assert.True(Harness.Enabled(main, n), n);
                Assert.Contains("No Internet", System.IO.File.ReadAllText(System.IO.Path.Combine(PWGCOMMAND.PWGIII.DeviceFolder, "log.txt")));
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void DeviceOfAnotherTypeIsRefusedAndPollingGoesOn()
        {
            Harness.UseDevice("TYPE=DEV_TYPE_STANDARD");
            Harness.Offline();
            MainForm main = new MainForm();
            try
            {
                main.Show();
                Harness.Pump(() => Harness.Field<Timer>(main, "timerDetectPro").Enabled);
                // The tick is run by hand so the refusal happens synchronously; the timer staying
                // enabled means polling goes on.
                main.timerDetectPro_Tick(null, null);
                Assert.True(Harness.Field<Timer>(main, "timerDetectPro").Enabled);
                Assert.Contains(StaticGlobals.progressForm.Controls.Cast<Control>(), c => c.Text == StaticGlobals.LOC.GetString("IDS_NOT_A_PRO"));
                // No Languages node, so the menu was not built for the refused device.
                Assert.Null(Harness.Node(main, "Languages"));
            }
            finally
            {
                Harness.Close(main);
            }
        }
    }
}
