/*
 * Request to update membership for one directory object; it carries only the object key.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.GroupMembership
{
  public class UpdateMembershipRequest
    : DirectoryObjectRequestBase
  {
    public UpdateMembershipRequest(DirectoryObjectKey directoryObject)
      : base(directoryObject)
    {
    }
  }
}
