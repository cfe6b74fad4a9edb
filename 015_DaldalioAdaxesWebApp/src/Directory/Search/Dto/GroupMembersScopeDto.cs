/*
 * Search scope over the members of a group, with an option to limit it to direct members and
 * optional criteria settings.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Dto;

public class GroupMembersScopeDto : DirectorySearchScopeDto {
    public new const string TypeName = "GroupMembers";

    public DirectoryObjectKey Group { get; set; }

    /// <summary>
    /// When true, the scope covers only the group's direct members.
    /// </summary>
    public bool DirectMembersOnly { get; set; }

    public CriteriaSettingsDto CriteriaSettings { get; set; }
}
