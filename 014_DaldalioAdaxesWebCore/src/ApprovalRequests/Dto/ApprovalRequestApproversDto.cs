using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto
{
  /// <summary>
  /// Describes who approves a request: explicitly listed approvers plus flags for approvers
  /// resolved from the initiator or the target object.
  /// </summary>
  public class ApprovalRequestApproversDto
  {
    /// <summary>
    /// Gets or sets approvers defined in the approval chain definition.
    /// </summary>
    public DirectoryObjectDto[] Approvers { get; set; } = null!;

    /// <summary>
    /// Gets or sets a value indicating whether the initiator's manager is an approver.
    /// </summary>
    public bool InitiatorManager { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the initiator's OU owners are approvers.
    /// </summary>
    public bool InitiatorOuOwners { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the object owners or manager are approvers.
    /// </summary>
    public bool ObjectOwnersOrManager { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the object's OU owners are approvers.
    /// </summary>
    public bool ObjectOuOwners { get; set; }
  }
}
