/*
 * A wizard page where the user picks the host that runs the service and chooses to connect as the
 * current user or with an entered account name and password. The first time the page is shown, the
 * host list is filled from service discovery and the recently used host; each time it is shown,
 * the credential controls are shown or hidden to match the selected radio button. Moving to the
 * next page runs ValidatePage. It connects to the host, waits while the service reports an
 * unavailable or initializing status, and checks that the chosen identity is an administrator.
 * Only after that are the service and credentials handed to the wizard and the host saved as the
 * recent one.
 */
namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;

    using Daldalio.Adaxes.Web.Migration.UI.Utils;
    using Daldalio.Adaxes.WinForms.Common.Utils;
    using Daldalio.Adaxes.WinForms.Common.Wizard;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker;
    using Daldalio.Adaxes.Interop.Adsi.Management;
    using Daldalio.Adaxes.Web.Migration.UI.Utils.Interop;

    internal partial class AdaxesServicePage : WizardPageBase
    {
        /// <summary>
        /// The wizard that receives the chosen service and credentials in OnNextPage and whose
        /// buttons UpdateControls sets.
        /// </summary>
        private IMigrateConfigurationWizard wizard;
        /// <summary>
        /// Set the first time UpdateControls runs, so the host list is built once per page instance
        /// even when the user comes back to this page.
        /// </summary>
        private bool initialized;

        public AdaxesServicePage(IMigrateConfigurationWizard wizard)
        {
            InitializeComponent();

            this.wizard = wizard;

            // Replaces the SteelBlue colour set in the designer with the application's accent
            // colour.
            this.pageTitle.ForeColor = Program.AccentColor;

            // Sends the combo-box cue banner message, so grey hint text shows in the host field
            // while it is empty; reading Handle here creates the window handle if it does not
            // exist yet.
            SafeNativeMethods.SendMessage(this.serviceComboBox.Handle, (int)CBM.SETCUEBANNER, IntPtr.Zero, Resources.Strings.AccountNameExample);
        }

        public override string Title
        {
            get
            {
                // Title and Subtitle both return empty strings; the heading the user sees is the
                // pageTitle label.
                return string.Empty;
            }
        }

        public override string Subtitle
        {
            get
            {
                return string.Empty;
            }
        }

        public string Host
        {
            get
            {
                // Returns the combo box text, which may be a host the user typed that is not in
                // the list, so callers must trim and check it as ValidatePage does.
                return this.serviceComboBox.Text;
            }
        }

        public override void UpdateData(bool fromControls)
        {
            // Only the data-to-controls direction does anything here; OnNextPage reads the control
            // values directly instead.
            if (!fromControls)
            {
                this.UpdateControls();
            }
        }

        public override void OnNextPage(System.ComponentModel.CancelEventArgs e)
        {
            if (e == null)
            {
                // A null argument is ignored and leaves navigation as it is.
                return;
            }

            // Null means validation failed and a balloon or error dialog has already been shown,
            // so the page only cancels navigation.
            IAdmService adaxesSrv = this.ValidatePage();

            e.Cancel = adaxesSrv == null;
            if (adaxesSrv != null)
            {
                string userName;
                string userPassword;

                // A null name and password stand for the current-user option; ValidatePage read
                // the same radio state, so these are the credentials it checked.
                if (this.currentUserRadio.Checked)
                {
                    userName = null;
                    userPassword = null;
                }
                else
                {
                    userName = this.accountNameEdit.Text;
                    userPassword = this.passwordEdit.Text;
                }

                // save data into application data
                try
                {
                    // If the wizard rejects the info, the error is shown, the page stays open and
                    // the recent host is not saved.
                    this.wizard.SetAdaxesServiceInfo(new AdaxesServiceInfo(adaxesSrv, userName, userPassword));
                }
                catch (Exception ex)
                {
                    Program.ReportError(ex.Message, Resources.Strings.ErrorTitle);
                    e.Cancel = true;
                    return;
                }

                // Saved only after a successful handoff; UpdateControls reads it back to preselect
                // this host next time.
                AdaxesHostPersistenceHelper.RecentAdaxesHost = this.Host;
            }
        }

        //
        // private
        // 

        // returns ADAXES service instance if validation was succeed, null otherwise
        private IAdmService ValidatePage()
        {
            // Checks run in a fixed order: host text, connection, credentials, service readiness,
            // then rights. The first failure shows its message at the control concerned and
            // returns null, so only one error is reported at a time.
            string adaxesHost = this.Host;

            // The second test rejects whitespace-only input such as "   ", which IsNullOrEmpty
            // alone would accept.
            if (string.IsNullOrEmpty(adaxesHost) || string.IsNullOrEmpty(adaxesHost.Trim()))
            {
                BalloonHelper.ShowBalloon(
                    this.serviceComboBox,
                    this.components,
                    ToolTipIcon.Error,
                    Resources.Strings.SpecifyAdaxesServiceBalloonTitle,
                    Resources.Strings.SpecifyAdaxesServiceBalloonMsg);

                return null;
            }

            // create service instance          
            IAdmService adaxesSrv;

            // A wait cursor is shown while connecting; any failure, such as an unreachable host,
            // appears as a balloon on the host box with the exception text.
            using (var cursor = new WaitCursor())
            {
                try
                {
                    adaxesSrv = new Daldalio.Adaxes.Adsi.AdmNamespace().GetServiceDirectly(adaxesHost);
                }
                catch (Exception ex)
                {
                    BalloonHelper.ShowBalloon(
                        this.serviceComboBox,
                        this.components,
                        ToolTipIcon.Error,
                        Resources.Strings.BalloonTitleConnectionError,
                        ex.Message);

                    return null;
                }
            }

            string userName = null;
            string userPassword = null;

            // credentials
            if (this.specifiedAccountRadio.Checked)
            {
                // Checked only for the specified-account option, otherwise both stay null; the
                // name is tested before the password, so a blank name is reported first.
                userName = this.accountNameEdit.Text;
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userName.Trim()))
                {
                    BalloonHelper.ShowBalloon(
                        this.accountNameEdit,
                        this.components,
                        ToolTipIcon.Error,
                        Resources.Strings.SpecifyUsernameBalloonTitle,
                        Resources.Strings.FieldCannotByEmptyBalloonMsg);

                    return null;
                }

                userPassword = this.passwordEdit.Text;
                if (string.IsNullOrEmpty(userPassword) || string.IsNullOrEmpty(userPassword.Trim()))
                {
                    BalloonHelper.ShowBalloon(
                        this.passwordEdit,
                        this.components,
                        ToolTipIcon.Error,
                        Resources.Strings.SpecifyPasswordBalloonTitle,
                        Resources.Strings.FieldCannotByEmptyBalloonMsg);

                    return null;
                }
            }

            using (var cursor = new WaitCursor())
            {
                // Blocks the UI thread, checking once a second for at most a minute, until the
                // service leaves the stopped, failed or starting state. A service that is still not
                // ready then fails the privileges check below, which reports the error.
                int secondsLeft = 60;
                // secondsLeft starts at 60 and is post-decremented, so the body runs at most 60
                // times, about one minute of one-second sleeps; the status is read again on each
                // pass.
                while (
                    secondsLeft-- > 0
                    &&
                    (adaxesSrv.Status == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE
                    ||
                    adaxesSrv.Status == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE
                    ||
                    adaxesSrv.Status == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING))
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }

            bool isAdmin;

            // check user privileges
            using (var cursor = new WaitCursor())
            {
                try
                {
                    // Opens the configuration-set settings object with the same null or entered
                    // credentials that OnNextPage passes on, then asks that object whether the
                    // caller is an administrator.
                    string cscPath = adaxesSrv.Backend.GetConfigurationContainerPath("ConfigurationSetSettings");
                    var configSetSettings = (IAdmConfigurationSetSettings)adaxesSrv.OpenObject(cscPath, userName, userPassword, 0);
                    isAdmin = configSetSettings.AdministratorManager.AmIAdministrator();
                }
                catch (Exception ex)
                {
                    System.Runtime.InteropServices.COMException cex = ex as System.Runtime.InteropServices.COMException;
                    // A directory "no such object" error, turned from its Win32 code into an
                    // HRESULT for the comparison, counts as lack of rights and gives the not-admin
                    // balloon; any other failure shows an error dialog.
                    if (cex != null && cex.HResult == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                    {
                        isAdmin = false;
                    }
                    else
                    {
                        Program.ReportError(ex.Message, Resources.Strings.ErrorTitle);

                        return null;
                    }
                }
            }

            if (!isAdmin)
            {
                // The balloon points at the account name box or the current-user radio button,
                // whichever identity was checked.
                if (this.specifiedAccountRadio.Checked)
                {
                    BalloonHelper.ShowBalloon(
                       this.accountNameEdit,
                       this.components,
                       ToolTipIcon.Error,
                       Resources.Strings.BalloonTitleNotAdmin,
                       Resources.Strings.BalloonMsgNotAdmin);
                }
                else
                {
                    BalloonHelper.ShowBalloon(
                        this.currentUserRadio,
                        this.components,
                        ToolTipIcon.Error,
                        Resources.Strings.BalloonTitleNotAdmin,
                        Resources.Strings.BalloonMsgNotAdmin);
                }

                return null;
            }

            // The service object that was connected and checked here is the one OnNextPage hands
            // on, with no second connection.
            return adaxesSrv;
        }

        private void UpdateControls()
        {
            // Enables every wizard button each time the page is shown.
            this.wizard.SetWizardButtons((int)WizardButtons.All);

            // Brings the credential controls' visibility in line with the radio buttons, because
            // the CheckedChanged handlers run only when the choice changes.
            this.OnAccountTypeChanged();

            if (!this.initialized)
            {
                // Set before the try, so if filling the list throws, the warning appears once and
                // later visits do not rebuild the list.
                this.initialized = true;

                try
                {
                    this.AddAdaxesServices();

                    string adaxesHost = AdaxesHostPersistenceHelper.RecentAdaxesHost;

                    if (!string.IsNullOrEmpty(adaxesHost))
                    {
                        // The recent host is added when discovery did not return it, for example a
                        // host typed by hand before, and selecting it replaces any choice made by
                        // AddAdaxesServices.
                        if (!this.serviceComboBox.Items.Contains(adaxesHost))
                        {
                            this.serviceComboBox.Items.Add(adaxesHost);
                        }

                        this.serviceComboBox.SelectedItem = adaxesHost;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only a warning; the user can still type a host.
                    Program.ReportError(ex.Message, Resources.Strings.ErrorTitle, MessageType.Warning);
                }
            }
        }

        private void OnAccountTypeChanged()
        {
            bool isSpecifyUserCredentialsEnabled = this.specifiedAccountRadio.Checked;

            // The group box and every control inside it are toggled together.
            foreach (Control c in new Control[] { this.specifiedAccountGroup, this.passwordEdit, this.passwordLabel, this.labelAccountNameExample, this.buttonBrowse, this.accountNameEdit, this.accountNameLabel })
            {
                c.Visible = isSpecifyUserCredentialsEnabled;
            }

            if (isSpecifyUserCredentialsEnabled)
            {
                // Moves focus to the account name box so the user can start typing at once.
                this.accountNameEdit.Select();
            }
        }

        private void AddAdaxesServices()
        {
            using (var cursor = new WaitCursor())
            {
                // Cleared first so that repeated calls do not add duplicate hosts; the combo box
                // sorts its items, so discovery order does not matter.
                this.serviceComboBox.Items.Clear();

                foreach (IAdmService service in new Daldalio.Adaxes.Adsi.AdmNamespace().GetServicesForDomain(null, null, null))
                {
                    this.serviceComboBox.Items.Add(service.DnsHostName);
                }

                // With exactly one discovered service, that service is selected. Otherwise,
                // including when none is found, the entry equal to this computer's fully qualified
                // DNS name is chosen, ignoring letter case; with no match, nothing is selected.
                if (this.serviceComboBox.Items.Count == 1)
                {
                    this.serviceComboBox.SelectedIndex = 0;
                }
                else
                {
                    string thisComputerAdaxesHost = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsFullyQualified);
                    if (!string.IsNullOrEmpty(thisComputerAdaxesHost))
                    {
                        foreach (string item in this.serviceComboBox.Items)
                        {
                            if (!string.IsNullOrEmpty(item) && StringComparer.InvariantCultureIgnoreCase.Equals(item, thisComputerAdaxesHost))
                            {
                                this.serviceComboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void currentUserRadio_CheckedChanged(object sender, EventArgs e)
        {
            // A switch between the radio buttons fires CheckedChanged on both, so
            // OnAccountTypeChanged may run twice. That causes no harm, because it only sets
            // visibility and focus.
            this.OnAccountTypeChanged();
        }

        private void specifiedAccountRadio_CheckedChanged(object sender, EventArgs e)
        {
            this.OnAccountTypeChanged();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                ObjectTypes allowedObjectTypes = ObjectTypes.Users;
                ObjectTypes defaultObjectTypes = ObjectTypes.Users;

                // The picker allows users from the joined domain, enterprise domains, the global
                // catalog and external domains, opens on the global catalog and allows one object
                // only.
                Locations allowedLocations = Locations.JoinedDomain | Locations.EnterpriseDomain | Locations.GlobalCatalog | Locations.ExternalDomain;
                Locations defaultLocations = Locations.GlobalCatalog;

                using (var picker = new SelectDirectoryObjectDialog())
                {
                    picker.AllowedObjectTypes = allowedObjectTypes;
                    picker.DefaultObjectTypes = defaultObjectTypes;

                    picker.AllowedLocations = allowedLocations;
                    picker.DefaultLocations = defaultLocations;

                    picker.MultiSelect = false;

                    // Cancelling the dialog or selecting nothing leaves the account name as it
                    // was.
                    if (picker.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    var objects = picker.SelectedObjects;

                    if (objects == null || objects.Length == 0)
                    {
                        return;
                    }

                    // Only the name is filled in; the password box is left for the user to type.
                    string username = objects[0].Username;

                    this.accountNameEdit.Text = username;
                }
            }
            catch (Exception ex)
            {
                // Picker failures are shown in an error dialog rather than escaping the click
                // handler.
                Program.ReportError(ex.Message, Resources.Strings.ErrorTitle);
            }
        }
    }
}
