/*
 * Export parameters for a set of approval requests selected by query filters.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;

namespace Daldalio.Adaxes.Web.Core.Export;

public class ApprovalRequestsExportOperationParams : ExportOperationParams
{
    public ApprovalRequestQueryParamsDto QueryParams { get; set; }
}
