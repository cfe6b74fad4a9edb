/*
 * Export parameters that carry the single approval request to be exported.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Export;

public class ApprovalRequestExportOperationParams : ExportOperationParams
{
    public IDirectoryObject ApprovalRequest { get; set; }
}
