/*
 * Declares the restore wizard contract: the source file name and its BackupFileType, a settable
 * ConfigurationTypeMapItem list, and the default and chosen configuration types.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
    internal interface IRestoreConfigurationWizard : IWizard
    {
        string FileName { get; set; }

        BackupFileType FileType { get; set; }

        List<ConfigurationTypeMapItem> Map { get; set; }

        string DefaultConfigurationType { get; set; }

        string ConfigurationType { get; set; }
    }
}
