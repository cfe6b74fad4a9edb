/*
 * Supplies the default building blocks that the web-interface configuration creators put together:
 * search object types, report visibility settings, components, report arguments with a location
 * scope, a criteria tree that excludes system groups, and idle sign-out settings. Each helper
 * returns a newly built object and keeps no state between calls. The one shared dependency is
 * ServiceContext.Instance, which CreateReportArguments passes when it converts report arguments to
 * a DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Reports;

namespace Daldalio.Adaxes.Backend
{
internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
{
/// <summary>
/// Covers room mailboxes and equipment mailboxes in a single search entry; visible sets whether the
/// entry is shown, and searchByDefault becomes Default.
/// </summary>
protected static SearchObjectTypeDto CreateResourcesSearchType(bool visible, bool searchByDefault)
{
return new SearchObjectTypeDto
{
ObjectTypes = new[] { Ldap.ObjectClassNames.AdmRoomMailbox, Ldap.ObjectClassNames.AdmEquipmentMailbox },
Visible = visible,
Default = searchByDefault
};
}

protected static SearchObjectTypeDto CreateLinkedMailboxesSearchType(bool visible, bool searchByDefault)
{
return new SearchObjectTypeDto
{
ObjectTypes = new[] { Ldap.ObjectClassNames.AdmLinkedMailbox },
Visible = visible,
Default = searchByDefault
};
}

protected static SearchObjectTypeDto CreateServiceAccountsSearchType(bool visible, bool searchByDefault)
{
// ToArray copies the service account class list into a new array, so later changes to the DTO's
// array leave the shared list unchanged.
return new SearchObjectTypeDto
{
ObjectTypes = Ldap.ObjectClassNames.ServiceAccountTypes.ToArray(),
Visible = visible,
Default = searchByDefault
};
}

/// <summary>
/// Uses HideSpecific mode with empty id lists for both overviews and reports, so the list of hidden
/// items starts empty; derived creators can override this to hide some.
/// </summary>
protected virtual ReportsSettingsDto CreateReports()
{
return new ReportsSettingsDto
{
Overviews = true,
SpecificOverviews = Array.Empty<Guid>(),
OverviewsMode = ReportVisibilityMode.HideSpecific,
Reports = true,
ReportsMode = ReportVisibilityMode.HideSpecific,
SpecificReports = Array.Empty<Guid>(),
ScheduledReports = true,
SelfScheduling = true,
RecentReports = true,
PinnedReports = true
};
}

protected ComponentsSettingsDto CreateComponents()
{
var components = ComponentsSettingsDto.CreateDefault();
// InitComponents changes in place the object that CreateDefault built, so it has to run before the
// result is returned.
InitComponents(components);
return components;
}

protected static ReportArgumentsDto CreateReportArguments(
Guid reportId, bool preloadDataForChart, Interop.Adsi.Reports.IAdmReportScope scope,
IEnumerable<Tuple<string, object>> parameterValues = null)
{
// The "D" format with the invariant culture gives the hyphenated GUID text, and this text does not
// depend on the thread's current culture.
var reportArguments = Management.WebInterface.WebInterfaceCommonConfigHelper
.CreateDefaultReportArguments(reportId.ToString("D", System.Globalization.CultureInfo.InvariantCulture));
reportArguments.Scope = scope;
reportArguments.PreloadDataForChart = preloadDataForChart;
// A null parameterValues keeps the default parameter values; otherwise each pair is applied in the
// order given, as name then value.
if (parameterValues != null)
{
foreach (var pair in parameterValues)
{
reportArguments.SetParameterValue(pair.Item1, pair.Item2);
}
}

return reportArguments.ToDto(true, ServiceContext.Instance);
}
protected static Interop.Adsi.Reports.IAdmReportScope CreateReportScopeEverywhere(string id)
{
// Creates a location-type scope with the caller's ID, then gives it exactly one base object,
// created by the scope itself.
var scope = new AdmReportScope(Interop.Adsi.Reports.ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION)
{
ID = id
};

var baseObject = scope.CreateBaseObject();
scope.BaseObjects = new[] { baseObject };
return scope;
}

protected static CompoundCriteriaItem CreateNotSystemGroupsCriteria()
{
// The outer And wraps an inner And that holds two conditions, so a group matches only when its
// group type is not "system" and IsCriticalSystemObject is not true.
var countCriteria = new CompoundCriteriaItem
{
LogicalOperator = LogicalOperator.And,
Items =
{
new CompoundCriteriaItem
{
LogicalOperator = LogicalOperator.And,
Items =
{
new SimpleCriteriaItem
{
Property = CriteriaProperties.GroupType,
Operator = CriteriaOperators.NotEqual,
Values = { "system" }
},
new SimpleCriteriaItem
{
Property = Ldap.AttributeNames.IsCriticalSystemObject,
Operator = CriteriaOperators.NotEqual,
Values = { true }
}
}
}
}
};
return countCriteria;
}

private static IdleSignOutSettingsDto CreateIdleSignOutSettings()
{
// Idle sign-out starts disabled, but the period is already set, so turning on Enabled alone is
// enough to make it take effect.
return new IdleSignOutSettingsDto
{
Enabled = false,
IdlePeriod = 60
};
}
}
}
