/*
 * Carries the two directory object keys needed to add a member to a group: the group and the new
 * member. Both stay settable after construction and are marked required for model validation.
 */
using Daldalio.Adaxes.Models;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class AddGroupMemberRequest
  {
    private DirectoryObjectKey group;
    private DirectoryObjectKey newMember;

    public AddGroupMemberRequest(DirectoryObjectKey group, DirectoryObjectKey newMember)
    {
      this.group = group;
      this.newMember = newMember;
    }

    [Required]
    public DirectoryObjectKey Group
    {
      get { return group; }
      set { group = value; }
    }
    [Required]
    public DirectoryObjectKey NewMember
    {
      get { return newMember; }
      set { newMember = value; }
    }
  }
}
