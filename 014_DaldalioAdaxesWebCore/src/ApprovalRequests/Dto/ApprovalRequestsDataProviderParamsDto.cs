using System;
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto
{
  /// <summary>
  /// Represents the parameters for the list view data provider to retrieve approval requests.
  /// </summary>
  public class ApprovalRequestsDataProviderParamsDto : ListViewDataProviderParamsDto
  {
    /// <summary>
    /// Defines the type of the list view data provider to retrieve approval requests.
    /// </summary>
    public const string TypeName = "ApprovalRequests";

    /// <summary>
    /// Gets or sets the query parameters request to retrieve approval requests.
    /// </summary>
    [Required]
    public ApprovalRequestQueryParamsDto QueryParams { get; set; } = null!;
  }

  /// <summary>
  /// Encapsulates the parameters for getting approvers of an approval request.
  /// </summary>
  public class ApproversDataProviderParamsDto : ListViewDataProviderParamsDto
  {
    /// <summary>
    /// The type name for this data provider request.
    /// </summary>
    public const string TypeName = "ApprovalRequestApprovers";

    /// <summary>
    /// Gets or sets the approval request ID value to get approvers of.
    /// </summary>
    [Required]
    public Guid ApprovalRequestId { get; set; }
  }
}
