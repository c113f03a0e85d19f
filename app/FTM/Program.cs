/*
 * Opens the tree file named by the first argument and runs the main window on it. The process
 * returns 1 when no argument is given or the file cannot be opened, and 0 once the window has
 * closed.
 */
using System;
using System.Windows.Forms;
using FTM.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM
{
    /// <summary>
    /// The start: opens the tree file named on the command line and runs the main window on it.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: FTM.exe <tree file>");
                return 1;
            }

            IDataService data;
            try
            {
                data = FtmDatabase.Open(args[0]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot open the tree file '{0}': {1}", args[0], ex.Message);
                return 1;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Disposal comes after Run returns. By then the form's closing handler has already
            // fired the closing event and saved the settings.
            using (var mainForm = new MainForm(data))
            {
                Application.Run(mainForm);
            }
            return 0;
        }
    }
}
