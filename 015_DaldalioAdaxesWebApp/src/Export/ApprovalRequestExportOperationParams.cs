using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Export;

namespace Daldalio.Adaxes.Web.App.Export
{
    /// <summary>
    /// Export parameters that also carry the approval request whose data is exported.
    /// </summary>
    public class ApprovalRequestExportOperationParams : ExportOperationParams
    {
        public IDirectoryObject ApprovalRequest { get; set; }
    }
}
