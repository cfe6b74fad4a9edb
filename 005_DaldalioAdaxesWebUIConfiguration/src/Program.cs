using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration
{
    /// <summary>
    /// Start of the configurator: loads the web interface configurations found beside the program and
    /// opens the main window over them.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // The main window's configuration switcher reads the manager's list, so the
                // configurations are loaded (and the nearest service looked up) before it is made.
                WebInterfaceConfigurationManager.Instance.Initialize(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Strings.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
                return 1;
            }

            Application.Run(new MainForm());
            return 0;
        }
    }
}
