namespace cKontoExample
{
    using System;
    using System.Configuration;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its controls and dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(Application.StartupPath, ConfigurationManager.AppSettings["UpdateCheckUrl"], ConfigurationManager.AppSettings["LicenseKey"]));
        }
    }
}
