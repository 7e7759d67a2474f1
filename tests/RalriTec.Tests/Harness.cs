using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonComponents;
using PWGCOMMAND;
using PWGGlobals;
using PWGSERVICE;
using RalriTec;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalriTec.Tests
{
    /// <summary>
    /// Runs the program's forms in the test process: a device and a server folder of the test's
    /// own, message boxes answered and recorded, and the message loop pumped until a condition holds.
    /// </summary>
    public static class Harness
    {
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult Answer = DialogResult.Yes;
        /// <summary>Paths given to the next file dialogs the forms open, in order.</summary>
        public static readonly Queue<string> Files = new Queue<string>();
        private static Timer closer, fileDialogs;

        static Harness()
        {
            if (SynchronizationContextIsMissing())
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Mono's file dialog starts on the desktop folder and refuses a path while it is missing
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                {
                    Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    f.DialogResult = Answer;
                }
            };
            closer.Start();
            // A timer of its own: a file dialog's button may open a message box while its tick runs
            fileDialogs = new Timer { Interval = 100 };
            fileDialogs.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "DialogForm" && x.Visible && Files.Count > 0).ToList())
                {
                    FileDialog d = (FileDialog)f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    Field<ComboBox>(d, typeof(FileDialog), "fileNameComboBox").Text = Files.Peek();
                    Field<Button>(d, typeof(FileDialog), "openSaveButton").PerformClick();
                    // a dialog that is not ready yet ignores the click: it is filled again at the next tick
                    if (f.DialogResult != DialogResult.None)
                        Files.Dequeue();
                }
            };
            fileDialogs.Start();
        }

        private static bool SynchronizationContextIsMissing()
        {
            return !(System.Threading.SynchronizationContext.Current is WindowsFormsSynchronizationContext);
        }

        public static string Temp(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "ralritec-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A device folder made from the seed, with the identity lines changed as given.</summary>
        public static string UseDevice(params string[] identity)
        {
            string dir = Temp("device");
            CopyTree(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PWG3Device"), dir);
            string file = Path.Combine(dir, "identity.txt");
            List<string> lines = File.ReadAllLines(file).ToList();
            foreach (string kv in identity)
            {
                lines.RemoveAll(l => l.StartsWith(kv.Split('=')[0] + "="));
                lines.Add(kv);
            }
            File.WriteAllLines(file, lines);
            PWGIII.DeviceFolder = dir;
            return dir;
        }

        /// <summary>No server folder: the program is offline.</summary>
        public static void Offline()
        {
            PWGService.ServerFolder = Path.Combine(Path.GetTempPath(), "ralritec-tests", "no-server");
        }

        public static void CopyTree(string from, string to)
        {
            foreach (string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(d.Replace(from, to));
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(f, f.Replace(from, to), true);
        }

        public static bool Pump(Func<bool> until, int ms = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!until() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return until();
        }

        public static T Field<T>(object o, string name)
        {
            return Field<T>(o, o.GetType(), name);
        }

        public static T Field<T>(object o, Type t, string name)
        {
            return (T)t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static TreeMenu Tree(MainForm main)
        {
            return main.Controls.OfType<TreeMenu>().First();
        }

        public static TreeNode Node(MainForm main, string name)
        {
            return Tree(main).Nodes.Find(name, true).FirstOrDefault();
        }

        public static bool Enabled(MainForm main, string name)
        {
            return Node(main, name).ForeColor != Tree(main).DisabledColor;
        }

        public static string DeviceInfoText(MainForm main)
        {
            return main.Controls.OfType<TranspControl>().First().Text;
        }

        public static string Status(MainForm main)
        {
            return main.Controls.OfType<StatusStrip>().First().Items[0].Text;
        }

        /// <summary>Starts the program's main window and waits for the start to end (the progress form hidden).</summary>
        public static MainForm Start()
        {
            Messages.Clear();
            MainForm main = new MainForm();
            main.Show();
            Pump(() => Field<Timer>(main, "CheckDevicesConnection").Enabled || Messages.Count > 0 && !StaticGlobals.progressForm.Visible);
            return main;
        }

        public static void Close(MainForm main)
        {
            foreach (string t in new[] { "timerDetectPro", "CheckDbg", "CheckDevicesConnection" })
                Field<Timer>(main, t).Enabled = false;
            StaticGlobals.progressForm.Hide();
            main.Close();
            main.Dispose();
        }
    }
}
