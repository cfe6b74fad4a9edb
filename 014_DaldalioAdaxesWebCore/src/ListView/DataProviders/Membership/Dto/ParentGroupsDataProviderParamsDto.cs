/*
 * Request parameters for listing the groups an object belongs to: the object's key, whether
 * indirect memberships are included, and optional criteria ANDed into the search.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;

public class ParentGroupsDataProviderParamsDto : ListViewDataProviderParamsDto
{
    public const string TypeName = "ParentGroups";

    public DirectoryObjectKey DirectoryObject { get; set; }

    public bool IndirectMembership { get; set; }

    public CriteriaSettingsDto? CriteriaSettings { get; set; }
}
