/*
 * Describes a Microsoft 365 license change as display data in up to two item groups. A revoke-all
 * request short-circuits into one Licenses group holding a single revoke item. Otherwise the
 * licenses pass lists per-license enable or disable items, and the apps pass merges service
 * assignments across all licenses into sorted enable and disable items under an Apps group. Each
 * group is added to its parent only when it received items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils.DisplayData;

using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal static class ModifyM365LicensesFormatter
{
    public static void BuildDisplayData(AdmM365AccountProperties properties,
        BuildDisplayDataContext context)
    {
        if (properties.RevokeAllLicenses)
        {
            var itemGroupBuilder = context.ResultBuilder.CreateItemGroup(
                ActionNameTemplates.O365Licenses);

            itemGroupBuilder.AddItem(
                ActionNameTemplates.O365RevokeAllLicenses);

            itemGroupBuilder.AddToParent();

            return;
        }

        BuildLicensesDisplayData(properties.Licenses, context);
        BuildAppsDisplayData(properties.Licenses, context);
    }

    private static void BuildLicensesDisplayData(
        IAdmM365License[] licenses, BuildDisplayDataContext context)
    {
        if (licenses == null)
        {
            return;
        }

        if (context == null)
        {
            return;
        }

        var itemGroupBuilder = context.ResultBuilder.CreateItemGroup(
            ActionNameTemplates.O365Licenses);

        // Only licenses whose assigned state is marked as modified produce an item; Assigned picks
        // the enable or disable template, filled with the enclosed SKU display name.
        foreach (var license in licenses)
        {
            if (license.AssignedModificationEnabled)
            {
                var template = license.Assigned
                    ? ActionNameTemplates.O365EnableLicenseTemplate
                    : ActionNameTemplates.O365DisableLicenseTemplate;

                itemGroupBuilder.AddItem(
                    string.Format(null, template,
                        context.Formatter.EnclosePropertyName(license.Sku.DisplayName)));
            }
        }

        if (!itemGroupBuilder.IsEmpty())
        {
            itemGroupBuilder.AddToParent();
        }
    }

    private static void BuildAppsDisplayData(
        IAdmM365License[] licenses, BuildDisplayDataContext context)
    {
        if (licenses == null)
        {
            return;
        }

        if (context == null)
        {
            return;
        }

        // Case-insensitive sets collapse a service that appears in several licenses into one
        // entry, so "Teams" and "teams" count once.
        var enabledApps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var disabledApps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (IAdmM365License license in licenses)
        {
            var services = license.Services;
            if (services == null || services.Length == 0)
            {
                continue;
            }

            foreach (IAdmM365ServiceAssignment assignment in services)
            {
                if (assignment is not null && assignment.AssignedModificationEnabled)
                {
                    if (assignment.Assigned)
                    {
                        enabledApps.Add(assignment.Service.ServiceDisplayName);
                    }
                    else
                    {
                        disabledApps.Add(assignment.Service.ServiceDisplayName);
                    }
                }
            }
        }

        // A service enabled in any license is dropped from the disabled set, so enabling wins: if
        // one license enables Teams and another disables it, only an enable item appears. Only
        // disabledApps changes here, so iterating enabledApps stays valid.
        foreach (var item in enabledApps)
        {
            if (disabledApps.Contains(item))
            {
                disabledApps.Remove(item);
            }
        }

        BuildAppsDisplayData(enabledApps, disabledApps, context);
    }

    /// <summary>
    /// Items are added in two sorted runs, every enable item before any disable item, each run
    /// ordered by List.Sort with the default string comparer.
    /// </summary>
    private static void BuildAppsDisplayData(
        IReadOnlyCollection<string> enabledApps, IReadOnlyCollection<string> disabledApps,
        BuildDisplayDataContext context)
    {
        var itemGroupBuilder = context.ResultBuilder.CreateItemGroup(
            ActionNameTemplates.Apps);

        if (enabledApps.Count > 0)
        {
            var sortedEnabledApps = enabledApps.ToList();
            sortedEnabledApps.Sort();

            foreach (var app in sortedEnabledApps)
            {
                itemGroupBuilder.AddItem(
                    string.Format(null, ActionNameTemplates.EnableTemplate,
                        context.Formatter.EnclosePropertyValue(app)));
            }
        }

        if (disabledApps.Count > 0)
        {
            var sortedDisabledApps = disabledApps.ToList();
            sortedDisabledApps.Sort();

            foreach (var app in sortedDisabledApps)
            {
                itemGroupBuilder.AddItem(
                    string.Format(null, ActionNameTemplates.DisableTemplate,
                        context.Formatter.EnclosePropertyValue(app)));
            }
        }

        if (!itemGroupBuilder.IsEmpty())
        {
            itemGroupBuilder.AddToParent();
        }
    }
}
