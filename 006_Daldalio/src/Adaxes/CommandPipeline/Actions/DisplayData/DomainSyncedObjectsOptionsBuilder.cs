/*
 * Maps the management type of domain-synced object options to a localized description, adding the
 * joined domain list for the specific-domains case.
 */
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal static class DomainSyncedObjectsOptionsBuilder
{
    /// <summary>
    /// Returns null for any management type not handled by the switch.
    /// </summary>
    internal static string? BuildOptionsDescription(IAdmDomainSyncedObjectManagementOptions syncedObjectManagementOptions, BuildDisplayDataContext context)
    {
        switch (syncedObjectManagementOptions.ManagementType)
        {
            case ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGENOTHING:
                return Strings.DomainSyncedObjectManagementNothing;

            case ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGEALLDOMAINS:
                return Strings.DomainSyncedObjectManagementManageAll;

            case ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGESPECIFICDOMAINS:
                var template = Strings.DomainSyncedObjectManagementSpecificTemplate;
                // The managed domains are cast to a string list and joined with ", " before they
                // are formatted into the template.
                var domains = ((IList<string>)syncedObjectManagementOptions.ManagedDomains).Join(", ", true);
                return string.Format(CultureInfo.CurrentCulture, template, domains);
        }

        return null;
    }
}
