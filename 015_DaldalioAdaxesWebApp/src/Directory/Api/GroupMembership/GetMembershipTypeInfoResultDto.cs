/*
 * Result of a membership type lookup: the type info, whether the group is synced, and its sync
 * source object.
 */
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.GroupMembership
{
  public class GetMembershipTypeInfoResultDto
  {
    public MembershipTypeInfoDto MembershipTypeInfo { get; set; }

    public bool IsSyncedGroup { get; set; }

    public DirectoryObjectDto SyncSource { get; set; }
  }
}
