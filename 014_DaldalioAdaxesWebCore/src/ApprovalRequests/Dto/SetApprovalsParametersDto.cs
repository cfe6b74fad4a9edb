using System;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto
{
  /// <summary>
  /// Changes to an approval setup. Approvers holds collection modifications rather than a full
  /// list, and each null flag leaves that setting as it is, so only the set values are applied.
  /// </summary>
  public class SetApprovalsParametersDto
  {
    /// <summary>
    /// <para>
    /// Gets or sets additional approvers required for the workflow.
    /// </para>
    /// </summary>
    public CollectionModificationsDto<DirectoryObjectKey>? Approvers { get; set; }

    /// <summary>
    /// <para>
    /// Gets or sets a flag specifying whether to include the initiator's manager as one of approvers.
    /// </para>
    /// <para>
    /// A <see langword="null" /> value means that the property is not set.
    /// </para>
    /// </summary>
    public Boolean? InitiatorManager { get; set; }

    /// <summary>
    /// <para>
    /// Gets or sets a flag specifying whether to include the initiator's OU owners as approvers.
    /// </para>
    /// <para>
    /// A <see langword="null" /> value means that the property is not set.
    /// </para>
    /// </summary>
    public Boolean? InitiatorOuOwners { get; set; }

    /// <summary>
    /// <para>
    /// Gets or sets a flag specifying whether to include the object's owners or manager as approvers.
    /// </para>
    /// <para>
    /// A <see langword="null" /> value means that the property is not set.
    /// </para>
    /// </summary>
    public Boolean? ObjectOwnersOrManager { get; set; }

    /// <summary>
    /// <para>
    /// Gets or sets a flag specifying whether to include the object's OU owners as approvers.
    /// </para>
    /// <para>
    /// A <see langword="null" /> value means that the property is not set.
    /// </para>
    /// </summary>
    public Boolean? ObjectOuOwners { get; set; }
  }
}
