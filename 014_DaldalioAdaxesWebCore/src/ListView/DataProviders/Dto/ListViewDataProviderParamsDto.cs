/*
 * Base of the polymorphic request payload that chooses which list view data provider serves a
 * request. System.Text.Json reads the type discriminator in the JSON and builds the matching
 * derived DTO listed in the attributes below.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

/// <summary>
/// A payload whose discriminator matches none of these registrations cannot be turned into a
/// concrete type, because this base is abstract. A new provider parameter type needs its own
/// JsonDerivedType line here.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(DirectorySearchDataProviderParamsDto), DirectorySearchDataProviderParamsDto.TypeName)]
[JsonDerivedType(typeof(GroupMembersDataProviderParamsDto), GroupMembersDataProviderParamsDto.TypeName)]
[JsonDerivedType(typeof(ParentGroupsDataProviderParamsDto), ParentGroupsDataProviderParamsDto.TypeName)]
[JsonDerivedType(typeof(ReportDataProviderParamsDto), "Report")]
[JsonDerivedType(typeof(ScheduledReportsDataProviderParamsDto), "MyScheduledReports")]
[JsonDerivedType(typeof(ApproversDataProviderParamsDto), "ApprovalRequestApprovers")]
[JsonDerivedType(typeof(ApprovalRequestsDataProviderParamsDto), "ApprovalRequests")]
public abstract class ListViewDataProviderParamsDto
{
    /// <summary>
    /// Optional display name overrides, one per object GUID. This is null when the payload sends
    /// none.
    /// </summary>
    public ObjectCustomDisplayNameDto[]? CustomDisplayNames
    {
        get;
        set;
    }
}
