/*
 * Declares the backup wizard contract. The HashSet of interface types is get-only and ignores
 * duplicates, so callers add to it rather than replace it.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration
{
    internal interface IBackupConfigurationWizard : IWizard
    {
        string FileName { get; set; }

        HashSet<string> InterfaceTypes { get; }
    }
}
