/*
 * Runs the program against a server folder copied from a seed, where UseServer points
 * PWGService.ServerFolder, and a device folder from Harness.UseDevice. The tests check what the
 * online start does: it installs an update, fetches a device configuration, hands over to a
 * downloaded installer and reconnects after an unplug, and they also check the rules that filter
 * the download list. Shared state such as the dialog answer, files beside the executable and the
 * server folder is put back in each finally block, ending with Harness.Offline, so later tests
 * start offline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonResources;
using MD5COMPUTE;
using PWGCOMMAND;
using PWGGlobals;
using PWGSERVICE;
using Xunit;

namespace RalriTec.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// Folder of the test executable; the server seed, the Update folder and PWG3Updater.ini
        /// are all looked up beside it.
        /// </summary>
        private static readonly string ExeDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>A server folder made from the seed: the program is online.</summary>
        private static string UseServer()
        {
            // A fresh copy per test, so files the program consumes or writes there, such as a
            // configuration or statistics.txt, do not carry over between tests.
            string dir = Harness.Temp("server");
            Harness.CopyTree(Path.Combine(ExeDir, "PWGServer"), dir);
            PWGService.ServerFolder = dir;
            return dir;
        }

        private static int CountNodes(TreeNodeCollection nodes)
        {
            // Counts nodes at every depth: a root with two children, one of which has a child of
            // its own, gives 1 + (1 + (1 + 1)) = 4.
            return nodes.Cast<TreeNode>().Sum(n => 1 + CountNodes(n.Nodes));
        }

        [Fact]
        public void OnlineStartUpdatesTheDeviceAndEndsAtTheLicenceRefusal()
        {
            string device = Harness.UseDevice();
            string server = UseServer();
            string firmware = Path.Combine(ExeDir, "Update", "firmware.fw");
            Directory.CreateDirectory(Path.GetDirectoryName(firmware));
            // Firmware reporting SW=125; the device info must later read "SW 1.25", which shows it
            // was installed.
            File.WriteAllText(firmware, "SW=125\n");
            // Deleted beforehand so that finding it after the start shows the updater files were
            // fetched.
            File.Delete(Path.Combine(ExeDir, "PWG3Updater.ini"));
            Harness.Answer = DialogResult.No; // the device update is not skipped
            MainForm main = null;
            try
            {
                main = Harness.Start();
                // Level 0x02 is the same level the offline start reaches, so the refused licence
                // does not raise it.
                Assert.Equal(0x02, Harness.Tree(main).GetEnableLevel());
                Assert.False(Harness.Enabled(main, "Download"));
                Assert.NotNull(Harness.Node(main, "Privacy"));
                // refused at detection and again in the worker, before any group or file is asked for
                Assert.Equal(2, Harness.Messages.Count(m => m == StaticGlobals.PWGService.ErrorText(PWGService.ERR_LICENCE_REFUSED)));
                Assert.Equal(new[] { "LICENCE;PWG3000123;-10", "LICENCE;PWG3000123;-10" }, File.ReadAllLines(Path.Combine(server, "statistics.txt")));
                string log = File.ReadAllText(Path.Combine(device, "log.txt"));
                Assert.Contains("Internet OK", log);
                // The logged IP is compared with what the service itself reports through
                // GetIpAdress.
                Assert.Contains("IP: " + StaticGlobals.PWGService.GetIpAdress(), log);
                // the update found at detection is installed, the test protocols uploaded, the updater fetched
                Assert.Contains("SW 1.25", Harness.DeviceInfoText(main));
                Assert.True(File.Exists(Path.Combine(device, "files", "TEST", "TEST001.prt")));
                // TestDir is absent after the start, while TEST001.prt is present on the device.
                Assert.False(Directory.Exists(StaticGlobals.TestDir));
                Assert.True(File.Exists(Path.Combine(ExeDir, "PWG3Updater.ini")));
                // the debugger check runs under Mono through the App.config dllmap
                typeof(MainForm).GetMethod("CheckDbg_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { null, null });
            }
            finally
            {
                // Removing the firmware keeps other tests from finding an update beside the
                // executable.
                File.Delete(firmware);
                Harness.Answer = DialogResult.Yes;
                Harness.Offline();
                Harness.Close(main);
            }
        }

        [Fact]
        public void DeviceAboveSw129GetsItsConfigurationOnceAndIsIdentifiedAgain()
        {
            // The device reports its software as 12A, the case the test name places above 129.
            string device = Harness.UseDevice("SW=12A");
            string cfg = Path.Combine(UseServer(), "config", "PWG3000123.cfg");
            Directory.CreateDirectory(Path.GetDirectoryName(cfg));
            // Configuration file on the server, named after the device serial.
            File.WriteAllText(cfg, "CONTRACTS=BIKES\r\n");
            MainForm main = null;
            try
            {
                main = Harness.Start();
                // The server copy is gone after the start, so it is taken only once; its line ends
                // up in the device's identity.txt.
                Assert.False(File.Exists(cfg));
                Assert.Contains("CONTRACTS=BIKES", File.ReadAllLines(Path.Combine(device, "identity.txt")));
                // After identification the device carries bikes only, so the tree shows Bikes and
                // no Cars node.
                Assert.NotNull(Harness.Node(main, "Bikes"));
                Assert.Null(Harness.Node(main, "Cars"));
                Assert.Equal(0x02, Harness.Tree(main).GetEnableLevel());
            }
            finally
            {
                Harness.Offline();
                Harness.Close(main);
            }
        }

        [Fact]
        public void DownloadedInstallerTakesOverAndTheProgramEnds()
        {
            Harness.UseDevice();
            string server = UseServer();
            string installer = Path.Combine(server, "installation", "PWG3Pro", "RalriTec.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(installer));
            // not executable: starting it fails into software.log, nothing runs
            File.WriteAllText(installer, "stand-in of the installer");
            Harness.Messages.Clear();
            // Created directly instead of through Harness.Start, so the detection timer can be
            // stopped by hand and mySearchUpdates called synchronously.
            MainForm main = new MainForm();
            try
            {
                main.Show();
                // Waits until detection starts, then disables its timer so the start sequence does
                // not also run on its own.
                Harness.Pump(() => Harness.Field<Timer>(main, "timerDetectPro").Enabled);
                Harness.Field<Timer>(main, "timerDetectPro").Enabled = false;
                // A result of 0, the installer copied into UpdateDir and a disposed form show the
                // update search handed over to the installer and closed the program.
                Assert.Equal(0, main.mySearchUpdates(null));
                Assert.True(File.Exists(Path.Combine(StaticGlobals.UpdateDir, "RalriTec.exe")));
                Assert.Contains(StaticGlobals.LOC.GetString("IDS_INSTALLER_FOUND"), Harness.Messages);
                Assert.True(main.IsDisposed);
                Assert.False(File.Exists(Path.Combine(server, "statistics.txt"))); // no signature asked for
            }
            finally
            {
                File.Delete(Path.Combine(StaticGlobals.UpdateDir, "RalriTec.exe"));
                StaticGlobals.progressForm = new ProgressForm(); // Application.Exit closed it
                Harness.Offline();
                // Closed only if it survived; the test expects it to be disposed already.
                if (!main.IsDisposed)
                    Harness.Close(main);
            }
        }

        [Fact]
        public void UnpluggedDeviceHidesTheScreensAndItsReturnTakesTheShortPath()
        {
            string device = Harness.UseDevice();
            Harness.Offline();
            MainForm main = Harness.Start();
            try
            {
                Form child = new WIPForm { MdiParent = main };
                child.Show();
                int nodes = CountNodes(Harness.Tree(main).Nodes);
                // Moving the folder away makes the device look unplugged; moving it back brings it
                // back at the same path.
                Directory.Move(device, device + "-away");
                // Pump returns true once detection polling restarts, meaning the loss was noticed.
                Assert.True(Harness.Pump(() => Harness.Field<Timer>(main, "timerDetectPro").Enabled));
                Assert.False(child.Visible);
                Assert.Equal(0, Harness.Tree(main).GetEnableLevel());
                Directory.Move(device + "-away", device);
                Assert.True(Harness.Pump(() => Harness.Field<Timer>(main, "CheckDevicesConnection").Enabled));
                Assert.Equal(0x02, Harness.Tree(main).GetEnableLevel());
                // The node count matches the first start, so reconnecting rebuilds the tree
                // without duplicating nodes.
                Assert.Equal(nodes, CountNodes(Harness.Tree(main).Nodes));
                Assert.False(StaticGlobals.progressForm.Visible);
                Assert.Single(Harness.Messages, StaticGlobals.LOC.GetString("IDS_SKIP_UPDATE")); // no second update search
            }
            finally
            {
                Harness.Close(main);
            }
        }

        [Fact]
        public void DownloadRulesSkipDisabledVehiclesWrongListsPathsOutsideAndEqualWorkingCopies()
        {
            string server = UseServer();
            try
            {
                // With cars as the only contract, bike protocols and the bike vehicle list are the
                // unwanted entries.
                StaticGlobals.masterDevice.Info.Contracts = DEV_CONTRACTS.CARS;
                // Groups and the package id are set first, as MakeDownloadList builds the list
                // from them.
                Assert.Equal(0, StaticGlobals.PWGService.GetGroups("P0000", ref StaticGlobals.GroupList));
                List<s_UPDFILEINFO> files = new List<s_UPDFILEINFO>();
                string verSW = string.Empty;
                StaticGlobals.PWGService.SetPackageID(StaticGlobals.ProductName);
                Assert.Equal(0, StaticGlobals.PWGService.MakeDownloadList(ref files, ref verSW));
                // verSW comes back filled by MakeDownloadList from the server package.
                Assert.Equal("120", verSW);
                Assert.Equal(new[] { "BIKE/P002.prt" }, files.Where(f => StaticGlobals.IsProtocolOfDisabledVehicle(f.Name)).Select(f => f.Name));
                Assert.Equal(new[] { "Protocol/VehiclesBIKE.lst" }, files.Where(f => StaticGlobals.IsWrongVehicleList(f.Name)).Select(f => f.Name));

                MethodInfo inside = typeof(MainForm).GetMethod("IsInsideFolder", BindingFlags.NonPublic | BindingFlags.Static);
                string wd = Harness.Temp("working");
                // The joined path mixes a backslash and a forward slash and must still count as
                // inside.
                Assert.True((bool)inside.Invoke(null, new object[] { wd, wd + "\\Protocol/VehiclesCAR.lst" }));
                // A .. segment leads out of the folder and is rejected.
                Assert.False((bool)inside.Invoke(null, new object[] { wd, wd + "\\..\\VehiclesCAR.lst" }));
                // A sibling folder whose name merely begins with the working folder's name is
                // rejected, so the check is more than a plain string prefix.
                Assert.False((bool)inside.Invoke(null, new object[] { wd, wd + "X\\VehiclesCAR.lst" }));

                s_UPDFILEINFO list = files.First(f => f.Name == "Protocol/VehiclesCAR.lst");
                byte[] workingCopy = File.ReadAllBytes(Path.Combine(server, "packages", "PWG3Pro", "Protocol", "VehiclesCAR.lst"));
                // Compare is false while the bytes match the listed MD5 and true after one flipped
                // bit, so a working copy equal to the server's needs no download.
                Assert.False(new MD5Comp().Compare(workingCopy, list.MD5));
                workingCopy[workingCopy.Length - 1] ^= 1;
                Assert.True(new MD5Comp().Compare(workingCopy, list.MD5));
            }
            finally
            {
                Harness.Offline();
            }
        }
    }
}
