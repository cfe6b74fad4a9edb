/*
 * Request parameters for listing a group's members: the group key, whether indirect members are
 * included, and optional criteria that are ANDed into the member search.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;

public class GroupMembersDataProviderParamsDto : ListViewDataProviderParamsDto
{
    /// <summary>
    /// Discriminator value under which the base DTO registers this type.
    /// </summary>
    public const string TypeName = "GroupMembers";

    [Required]
    public DirectoryObjectKey Group { get; set; }

    public bool IndirectMembers { get; set; }

    public CriteriaSettingsDto? CriteriaSettings { get; set; }
}
