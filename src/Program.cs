/*
 * Starts the Windows Forms app with MainForm only when this process is the first to create a mutex
 * named after the product name, and otherwise shows a warning and exits.
 */
using System;
using System.Windows.Forms;
using PWGGlobals;
using System.Threading;

namespace RalriTec
{
    static class Program
    {
       /// <summary>
       /// Kept in a static field so the mutex stays referenced for the whole run of Main.
       /// </summary>
       static Mutex m;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
          bool aNewInstance = false;
          // Requests initial ownership, and aNewInstance comes back true only if this call created
          // the named mutex.
          m = new Mutex(true, Application.ProductName, out aNewInstance);
          if (aNewInstance)
          {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
          }
          else
          {
            MessageBox.Show("Application is already running", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        }
    }
}
