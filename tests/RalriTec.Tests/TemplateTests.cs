/*
 * Builds password-protected .SLT zip archives holding .TPL XML and the files it names, then
 * applies them through UpgradeForm's start handler, bypassing the file dialog. The checks cover
 * the files placed in the device folder, the lines of settings.txt, the TEMPLATE line in the
 * server's statistics.txt, and the refusal of a wrong group, of an archive with two templates and
 * of a file that is no archive.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using PWGCOMMAND;
using PWGGlobals;
using PWGSERVICE;
using Xunit;

namespace RalriTec.Tests
{
    public class TemplateTests
    {
        /// <summary>
        /// {0} takes the vehicle group; the other tags name the four files Slt adds and the values
        /// that become settings.txt lines.
        /// </summary>
        private const string Tpl = "<TEMPLATE><VehicleGroup>{0}</VehicleGroup><Graphics>logo.bmp</Graphics><Languages>ITA</Languages><Languages>ENU</Languages>" +
            "<CustomLanguages>Language.lng</CustomLanguages><CustomDatalogging>DataloggingLanguage.lng</CustomDatalogging><Brightness>80</Brightness>" +
            "<ManagementEcu>ECM</ManagementEcu><Reseller>Officina Rossi</Reseller><StartupLanguage>ITA</StartupLanguage><VehicleList>list.lst</VehicleList></TEMPLATE>";

        /// <summary>An .SLT archive with the template's files and one .TPL per name given</summary>
        private static string Slt(string group, params string[] tplNames)
        {
            string file = Path.Combine(Harness.Temp("slt"), "Custom.SLT");
            using (ZipFile zip = new ZipFile())
            {
                zip.Password = "<ZIP_PASSWORD>";
                // One entry per name, so passing two names gives an archive with two templates.
                foreach (string t in tplNames)
                    zip.AddEntry(t, string.Format(Tpl, group));
                foreach (string f in new[] { "logo.bmp", "Language.lng", "DataloggingLanguage.lng", "list.lst" })
                    zip.AddEntry(f, "content of " + f);
                zip.Save(file);
            }
            return file;
        }

        /// <summary>Opens the screen inside a started MainForm and applies each template as picked in the file dialog</summary>
        private static void Apply(params string[] slts)
        {
            MainForm main = Harness.Start();
            try
            {
                // The server folder is a fresh temp folder, so statistics.txt appears there only
                // if the template run writes it.
                PWGService.ServerFolder = Harness.Temp("server");
                UpgradeForm f = new UpgradeForm { MdiParent = main };
                f.Show();
                Harness.Messages.Clear();
                foreach (string slt in slts)
                {
                    // The archive path is set directly, as the file dialog would set it, and the
                    // click handler is called by reflection.
                    typeof(UpgradeForm).GetField("templateFileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, slt);
                    typeof(UpgradeForm).GetMethod("buttonStart_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, null });
                }
            }
            finally
            {
                Harness.Close(main);
            }
        }

        private static string Device(string path)
        {
            return File.ReadAllText(Path.Combine(PWGIII.DeviceFolder, path));
        }

        [Fact]
        public void TemplateOfTheDeviceGroupIsAppliedToTheDeviceAndItsNameSentToTheServer()
        {
            Harness.UseDevice();
            Harness.Offline();
            // Lowercase "car" is accepted here and uppercase "CAR" in the last test, so the group
            // match ignores case.
            Apply(Slt("car", "Custom.TPL"));
            // Each application yields two messages; Skip(1) drops the first and leaves the result.
            Assert.Equal(new[] { StaticGlobals.LOC.GetString("IDS_UPGRADE_OK") }, Harness.Messages.Skip(1));
            Assert.Equal("content of logo.bmp", Device("files/GRAPHICS/logo.bmp"));
            Assert.Equal("content of Language.lng", Device("files/LANGUAGES/Language.lng"));
            Assert.Equal("content of DataloggingLanguage.lng", Device("files/LANGUAGES/DataloggingLanguage.lng"));
            // The template's list.lst is stored under the car vehicle list name.
            Assert.Equal("content of list.lst", Device("files/VEHICLES/VehiclesCAR.lst"));
            Assert.Equal(new[] { "LANGUAGES=ITA,ENU", "BRIGHTNESS=80", "MANAGEMENT_ECU=ECM", "RESELLER=Officina Rossi", "START_LANGUAGE=ITA" },
                         File.ReadAllLines(Path.Combine(PWGIII.DeviceFolder, "settings.txt")));
            Assert.Contains("TEMPLATE;P0000;PWG3000123;Custom.TPL", File.ReadAllLines(Path.Combine(PWGService.ServerFolder, "statistics.txt")));
        }

        [Fact]
        public void TemplateOfAnotherGroupChangesNothing()
        {
            string device = Harness.UseDevice();
            Harness.Offline();
            Apply(Slt("TRUCK", "Custom.TPL"));
            Assert.Equal(new[] { StaticGlobals.LOC.GetString("IDS_WRONG_GROUP") }, Harness.Messages.Skip(1));
            Assert.False(Directory.Exists(Path.Combine(device, "files", "GRAPHICS")));
            Assert.False(File.Exists(Path.Combine(device, "settings.txt")));
            Assert.False(File.Exists(Path.Combine(PWGService.ServerFolder, "statistics.txt")));
        }

        [Fact]
        public void WrongArchivesAreRefusedAndLeaveNothingBehind()
        {
            Harness.UseDevice();
            Harness.Offline();
            // and a file that is no archive at all
            string notAnArchive = Path.Combine(Harness.Temp("slt"), "Broken.SLT");
            File.WriteAllText(notAnArchive, "not an archive");
            // All three run in one session: the two-template archive, the non-archive, then a
            // valid archive. Each run adds two messages and the odd-indexed ones are the results,
            // so the final OK shows the refusals left nothing in the way.
            Apply(Slt("CAR", "A.TPL", "B.TPL"), notAnArchive, Slt("CAR", "Custom.TPL"));
            Assert.Equal(new[] { StaticGlobals.LOC.GetString("IDS_UPGRADE_WRONG"), StaticGlobals.LOC.GetString("IDS_UPGRADE_WRONG"), StaticGlobals.LOC.GetString("IDS_UPGRADE_OK") },
                         Harness.Messages.Where((m, i) => i % 2 == 1));
        }
    }
}
