/*
 * Four-page wizard (file, service, interface types, ready) that keeps the state its pages share
 * through IMigrateConfigurationWizard. That state is the backup file name, the connected service,
 * that service's web UI configurations and the configuration map. Pages are added on Load and move
 * in a fixed linear order. When the form closes with OK, the checked map items are migrated: the
 * backup is extracted to a temporary directory and run through ProgressDialog. If that does not
 * finish with OK, the close is cancelled and the wizard stays open. SetAdaxesServiceInfo reloads
 * the service's configurations and re-matches map destinations when they or the file changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog;
using Daldalio.Adaxes.Web.Migration.UI.Utils;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    internal partial class MigrateConfigurationWizard : WizardBase, IMigrateConfigurationWizard
    {
        private string fileName;
        private AdaxesServiceInfo adaxesServiceInfo;
        private string defaultConfigurationType;
        private string configurationType;
        private List<ConfigurationMapItem> configMap;
        private IAdmWebUITypeConfiguration[] serviceWebConfigs;
        /// <summary>
        /// File name seen by the last SetAdaxesServiceInfo call; it is compared with the current
        /// name to detect a newly chosen backup.
        /// </summary>
        private string lastCheckedFileName;
        

        public MigrateConfigurationWizard()
            : base(new System.Drawing.Size(630, 470), 
            false)
        {
            InitializeComponent();
            // Seeds FileName with the recent restore file, which FileNamePage then shows in its
            // text box.
            Initialize();
        }

        private void restoreConfigurationWizard_Load(object sender, EventArgs e)
        {
            AddWizardPages();
        }

        /// <summary>
        /// The migration runs inside closing, and only for an OK close that nothing else has
        /// cancelled.
        /// </summary>
        private void restoreConfigurationWizard_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (e.Cancel)
                return;

            if (DialogResult != DialogResult.OK)
                return;

            using (new WinForms.Common.Utils.WaitCursor())
            {
                // Only items with Checked set are migrated.
                var checkedMaps = ConfigurationMapItem.Clone(
                    ConfigMap.Where(i => i.Checked));

                var success = Migrate(checkedMaps, fileName);
                if (success)
	            {
                    e.Cancel = false;
                    return;
                }

                // On failure the close is cancelled and DialogResult is reset to None, so the
                // wizard stays open and is not treated as accepted.
                e.Cancel = true;
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Returns true only when the progress dialog ends with OK, which ProgressDialog sets only
        /// for a completed run. Any exception is reported and gives false. The temporary directory
        /// is deleted in finally on every path.
        /// </summary>
        private bool Migrate(List<ConfigurationMapItem> map, string backupFilePath)
        {
            string tmpDirPath = String.Empty;
            try
            {
                tmpDirPath = FileOperations.CreateTmpDirectory();

                BackupFileHelper.Dearchive(backupFilePath, tmpDirPath);


                var context = new MigrateContext(
                        AdaxesServiceInfo, 
                        ConfigurationMapItem.Clone(map),
                        tmpDirPath);

                using (var report = new ProgressDialog())
                {
                    if (report.ShowDialog(this, context) != DialogResult.OK)
                        return false;

                    return true;
                }
            }
            catch (Exception e)
            {
                Program.ReportError(e.Message, Strings.ErrorTitle, MessageType.Error);
            }
            finally
            {
                FileOperations.SafeDelete(tmpDirPath);
            }

            return false;
        }

        private void Initialize()
        {
            fileName = BackupFileNameHelper.RecentRestoreFileName;
        }

        private void AddWizardPages()
        {
            AddWizardPage(fileNamePage);
            AddWizardPage(adaxesServicePage);
            AddWizardPage(interfaceTypesPage);
            AddWizardPage(readyPage);
        }

        /// <summary>
        /// Returns null when there is no service, and the caller then skips destination matching.
        /// </summary>
        private static IAdmWebUITypeConfiguration[] ReadWebConfigList(Interop.Adsi.PersistentObjects.IAdmService service,
            string username,
            string password)
        {
            if (service == null)
                return null;

            string containerPath;
            try
            {
                containerPath = service.Backend.GetConfigurationContainerPath(
                    "WebUIConfigurationContainer");
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(String.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.ErrorOldAdaxesServiceVersionTemplate,
                    service.DnsHostName));
            }
            
            var cont = (IAdmWebUIConfigurationContainer)
                service.OpenObject(containerPath,
                username, password, 0);

            return cont.GetWebUITypes();
        }

        /// <summary>
        /// Compares element by element, so order matters: the same configurations in another order
        /// count as different. Ids are compared case-insensitively, while display names and paths
        /// are compared case-sensitively. Two nulls are equal; one null, unequal lengths or any
        /// null element are different.
        /// </summary>
        private static bool AreConfigsDifferent(
            IAdmWebUITypeConfiguration[] lhs,
            IAdmWebUITypeConfiguration[] rhs)
        {
            if (lhs == null && rhs == null)
                return false;

            if (lhs == null || rhs == null)
                return true;

            if (lhs.Length != rhs.Length)
                return true;

            for (int i = 0; i < lhs.Length; i++)
            {
                var lth = lhs[i];
                var rth = rhs[i];
                if (lth == null || rth == null)
                    return true;

                if (!StringComparer.InvariantCultureIgnoreCase.Equals(
                    lth.WebUITypeId, rth.WebUITypeId))
                    return true;

                if (!StringComparer.InvariantCulture.Equals(
                    lth.DisplayName, rth.DisplayName))
                    return true;

                if (!StringComparer.InvariantCulture.Equals(
                    lth.ADsPath, rth.ADsPath))
                    return true;
            }

            return false;
        }

        #region IWizard implementation

        public override string Caption
        {
            get { return Strings.ApplicationTitle; }
        }

        /// <summary>
        /// Navigation is linear; the ready page falls through to the base, which ends the sequence.
        /// </summary>
        public override Type GetNextPageType()
        {
            if (CurrentPage is FileNamePage)
                return typeof(AdaxesServicePage);

            if (CurrentPage is AdaxesServicePage)
                return typeof(InterfaceTypesPage);

            if (CurrentPage is InterfaceTypesPage)
                return typeof(ReadyPage);

            return base.GetNextPageType();
        }

        public override Type GetPreviousPageType()
        {
            if (CurrentPage is AdaxesServicePage)
                return typeof(FileNamePage);

            if (CurrentPage is InterfaceTypesPage)
                return typeof(AdaxesServicePage);

            if (CurrentPage is ReadyPage)
                return typeof(InterfaceTypesPage);

            return base.GetPreviousPageType();
        }

        #endregion

        #region IMigrateConfigurationWizard implementation

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public AdaxesServiceInfo AdaxesServiceInfo
        {
            get { return adaxesServiceInfo; }
        }

        public IEnumerable<IAdmWebUITypeConfiguration> ServiceWebConfigs
        {
            get { return serviceWebConfigs; }
        }

        public string DefaultConfigurationType
        {
            get { return defaultConfigurationType; }
            set { defaultConfigurationType = value; }
        }

        public string ConfigurationType
        {
            get { return configurationType; }
            set { configurationType = value; }
        }

        /// <summary>
        /// Always re-reads the service's configurations, but remaps only when they or the file
        /// changed. On the first call the old name is null, so the file counts as changed and
        /// matching runs. A repeat call with the same file and configurations leaves destinations
        /// as they are.
        /// </summary>
        public void SetAdaxesServiceInfo(AdaxesServiceInfo adaxesServiceInfoArg)
        {
            adaxesServiceInfo = adaxesServiceInfoArg;
            var oldConfigs = this.serviceWebConfigs;
            this.serviceWebConfigs =
                ReadWebConfigList(
                    adaxesServiceInfo.Service,
                    adaxesServiceInfo.Username,
                    adaxesServiceInfo.Password);

            var configsChanged = AreConfigsDifferent(
                    oldConfigs,
                    this.serviceWebConfigs);

            var oldFileName = lastCheckedFileName;
            lastCheckedFileName = this.fileName;

            // The comparison is culture-aware and case-insensitive, unlike the ordinal comparison
            // FileNamePage uses for the same name.
            var fileNameChanged = !StringComparer.CurrentCultureIgnoreCase.Equals(
                oldFileName, this.fileName);

            if ((configsChanged || fileNameChanged) && this.serviceWebConfigs != null)
            {
                // Each map item with a source name takes the first configuration whose CN matches
                // it (ordinal, case-insensitive). Items without a match keep their earlier
                // DestinationConfig.
                foreach (var map in this.ConfigMap)
                {
                    var sourceConfigName = map.SourceConfigName;
                    if (!String.IsNullOrEmpty(sourceConfigName))
                    {
                        foreach (var config in this.serviceWebConfigs)
                        {
                            if (config != null)
                            {
                                var configCN = (string)config.Get("CN");
                                if (StringComparer.OrdinalIgnoreCase.Equals(sourceConfigName, configCN))
                                {
                                    map.DestinationConfig = new DestinationConfigItem(config);
                                    break;
                                }                                
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// The list is created on first access, so callers never get null.
        /// </summary>
        public List<ConfigurationMapItem> ConfigMap
        {
            get
            {
                if (configMap == null)
                    configMap = new List<ConfigurationMapItem>();

                return configMap;
            }
        }

        #endregion
    }
}
