/*
 * Runs the migration wizard as the application's only main window and turns any exception that
 * escapes it into an error message box. Main first records the UI culture in GlobalFlags and sets
 * up visual styles, then ExecuteWizard creates the wizard form and runs the message loop until the
 * form closes. The wizard starts as a topmost window. Its Load handler then clears that flag and
 * shows the window through a native call, so it comes up in front without staying above other
 * windows. ReportError and CurrentCultureMessageBoxOptions choose the message box title, icon and
 * right-to-left layout for the current culture.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration;
using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Daldalio.Adaxes.Web.Migration.UI.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.WinForms.Common.Wizard;

using Strings = Daldalio.Adaxes.Web.Migration.UI.Resources.Strings;

namespace Daldalio.Adaxes.Web.Migration.UI
{
    static class Program
    {
        /// <summary>
        /// Accent color of the application.
        /// </summary>
        static internal Color AccentColor = Color.FromArgb(64, 153, 172);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main()
        {
            // Stores a copy of the UI culture before any form is created; without this,
            // GlobalFlags.CurrentCulture would fall back to CultureInfo.CurrentUICulture the first
            // time it is read.
            GlobalFlags.CurrentCulture = (CultureInfo)Thread.CurrentThread.CurrentUICulture.Clone();

            // Both calls must come before the first window is created, because
            // SetCompatibleTextRenderingDefault throws InvalidOperationException once any window
            // exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // Blocks until the wizard form is closed.
                ExecuteWizard(typeof(MigrateConfigurationWizard));
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the stack trace and inner exceptions are
                // dropped.
                ReportError(ex.Message, Strings.ErrorTitle);
            }

            // The exit code is 0 whether the wizard finished or failed.
            return 0;
        }

        /// <summary>
        /// Static handler for Form.Load event. Brings the specified form to front.
        /// </summary>
        /// <param name="sender">The source of event (must be Form).</param>
        /// <param name="e">Not used.</param>
        private static void WizardShown(object sender, EventArgs e)
        {
            // Senders that are not forms are ignored.
            Form form = sender as Form;
            if (form != null)
            {
                // ExecuteWizard sets TopMost so the window opens above other windows; clearing it
                // here lets other applications cover the wizard again.
                form.TopMost = false;
                SafeNativeMethods.ShowWindow(form.Handle, SafeNativeMethods.WindowShowStyle.Show);
            }
        }

        /// <summary>
        /// Gets the MessageBoxOptions for messages to be displayed
        /// for the current thread culture.
        /// </summary>
        public static MessageBoxOptions CurrentCultureMessageBoxOptions
        {
            get
            {
                MessageBoxOptions result = (MessageBoxOptions)0;

                // Reads the formatting culture, not the UI culture: a right-to-left culture such
                // as ar-SA gets RightAlign | RtlReading, and any left-to-right culture gets no
                // options.
                if (CultureInfo.CurrentCulture.TextInfo.IsRightToLeft)
                {
                    result |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }

                return result;
            }
        }

        /// <summary>
        /// Shows a message to the user about the error.
        /// </summary>
        /// <param name="message">The error message.</param>
        public static void ReportError(string message, string title, MessageType type = MessageType.Error)
        {
            // A null or empty title becomes the caption of the first open form, for example the
            // wizard, or the application title when no form is open.
            if (string.IsNullOrEmpty(title))
            {
                title = Application.OpenForms.Count > 0
                            ? Application.OpenForms[0].Text
                            : Strings.ApplicationTitle;
            }

            MessageBoxIcon icon;
            // Warning and Error map to their own icons, and any other MessageType value shows the
            // information icon.
            switch (type)
            {
                case MessageType.Warning:
                    icon = MessageBoxIcon.Warning;
                    break;
                case MessageType.Error:
                    icon = MessageBoxIcon.Error;
                    break;
                default:
                    icon = MessageBoxIcon.Information;
                    break;
            }

            MessageBox.Show(
                message,
                title,
                MessageBoxButtons.OK,
                icon,
                MessageBoxDefaultButton.Button1,
                CurrentCultureMessageBoxOptions);
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void ChangeCultureInDebug()
        {
            try
            {
                // Reads the user's persistent environment variables, so a variable set only in the
                // current process is not seen.
                System.Collections.IDictionary environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.User);

                if (!environmentVariables.Contains("ADAXES:DEBUG:CULTURE"))
                {
                    return;
                }

                // A null value becomes empty, and leading or trailing spaces, hyphens and periods
                // are trimmed, so " de-DE." becomes "de-DE".
                string debugCultureName = ((string)(environmentVariables["ADAXES:DEBUG:CULTURE"] ?? ""))
                    .Trim('\u0020', '\u002D', '\u002E');

                if (string.IsNullOrEmpty(debugCultureName))
                {
                    return;
                }

                // A neutral name such as "de" resolves to a specific culture such as "de-DE"; an
                // unknown name throws and is reported by the catch below.
                CultureInfo culture = CultureInfo.CreateSpecificCulture(debugCultureName);
                // The same culture is applied to formatting, UI resources and GlobalFlags, each
                // receiving its own copy.
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = (CultureInfo)culture.Clone();
                GlobalFlags.CurrentCulture = (CultureInfo)culture.Clone();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.Source,
                    ex.Message,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1,
                    CurrentCultureMessageBoxOptions);
            }
        }

        private static void ExecuteWizard(Type wizardType)
        {
            // The type needs a parameterless constructor and must derive from WizardBase, or the
            // cast throws; the form is disposed after Run returns.
            using (WizardBase wizard = (WizardBase)Activator.CreateInstance(wizardType))
            {
                // The handler is attached before Run, so it is in place when the form first loads.
                wizard.Load += WizardShown;
                wizard.TopMost = true;
                wizard.MinimizeBox = true;
                wizard.ShowInTaskbar = true;
                wizard.StartPosition = FormStartPosition.CenterScreen;
                // Shows the form and runs the message loop until the form closes.
                Application.Run(wizard);
            }
        }
    }
}
