using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Exports the approval requests that the query parameters match.
	/// </summary>
	public class ExportDataApprovalRequestsDto : ExportDataDto
	{
		public ApprovalRequestQueryParamsDto Params { get; set; }
	}
}
