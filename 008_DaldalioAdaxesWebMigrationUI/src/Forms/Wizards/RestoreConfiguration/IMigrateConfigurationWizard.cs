using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.UI.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    /// <summary>
    /// What the pages of the migration wizard share: the backup file, the service to migrate to
    /// with its web interface configurations, and the map of source to destination configurations.
    /// </summary>
    internal interface IMigrateConfigurationWizard : IWizard
    {
        string FileName { get; set; }

        AdaxesServiceInfo AdaxesServiceInfo { get; }

        IEnumerable<IAdmWebUITypeConfiguration> ServiceWebConfigs { get; }

        List<ConfigurationMapItem> ConfigMap { get; }

        void SetAdaxesServiceInfo(AdaxesServiceInfo adaxesServiceInfoArg);
    }
}
