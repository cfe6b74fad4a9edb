/*
 * Search scope that targets the members of the business unit identified by a directory object key.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Dto;

public class BusinessUnitMembersScopeDto : DirectorySearchScopeDto {
    public new const string TypeName = "BusinessUnitMembers";

    public DirectoryObjectKey BusinessUnit { get; set; }
}
