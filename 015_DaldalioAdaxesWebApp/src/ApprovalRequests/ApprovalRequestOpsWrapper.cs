/*
 * Turns the approval request operations of IAdaxesService into task-based async calls for the web
 * app. The operations object is fetched from the service on first use and then reused by every
 * call. GetApprovalRequestStatusAsync wraps the Begin/End pair for request info in a Task, awaits
 * it and converts the result into an ApprovalRequestStatus, turning the processor into a directory
 * object reference. ExecuteOperation runs a two-string operation the same way, logs entry and
 * exit, and reports success or failure as an operation result rather than throwing.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestOpsWrapper : IApprovalRequestOpsWrapper
    {
        public ApprovalRequestOpsWrapper(IAdaxesService service, IAdsiConvert adsiConvert, ILogger logger)
        {
            this.service = service ?? throw new ArgumentNullException(nameof(service));
            this.adsiConvert = adsiConvert ?? throw new ArgumentNullException(nameof(adsiConvert));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<ApprovalRequestStatus> GetApprovalRequestStatusAsync(string requestToken)
        {
            // FromAsync calls Begin with the token and a null state object and calls End once that
            // call completes; an exception from End surfaces at the await below and is not caught
            // here, unlike ExecuteOperation.
            Task<ApprovalRequestInfo> task = Task.Factory.FromAsync(
                InnerObj.BeginGetApprovalRequestInfo, 
                InnerObj.EndGetApprovalRequestInfo, 
                requestToken, 
                null);

            ApprovalRequestInfo requestInfo = await task;

            return this.ConvertToStatus(requestInfo);
        }

        private IApprovalRequestOps2 InnerObj
        {
            get
            {
                // Fetched on first access and then cached for the wrapper's lifetime.
                if (this.innerObj == null)
                {
                    this.innerObj = this.service.GetApprovalRequestOps();
                }
                return this.innerObj;
            }
        }

        private ApprovalRequestStatus ConvertToStatus(ApprovalRequestInfo requestInfo)
        {
            Models.Directory.DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto processedBy = null;
            // A request with no processor keeps processedBy null instead of going through the
            // converter.
            if (requestInfo.ProcessedBy != null)
            {
                // The cast expects the converter to return the concrete reference type; any other
                // result throws InvalidCastException.
                processedBy = (Models.Directory.DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto)
                    this.adsiConvert.ToDirectoryObjectReference(requestInfo.ProcessedBy, this.service.ServiceContext);
            }

            return new ApprovalRequestStatus(requestInfo.ApprovalState, processedBy, requestInfo.ProcessingReason);
        }

        private async Task<OperationResult> ExecuteOperation(Action<string, string> operation, string requestToken, string reason, string methodName)
        {
            this.logger.Trace("Enter {0}", methodName);
            try
            {
                // The token and reason become the delegate's two arguments; the null is the state
                // object.
                await Task.Factory.FromAsync(operation.BeginInvoke, operation.EndInvoke, requestToken, reason, null);
                this.logger.Trace("Exit {0}", methodName);
                return adsiConvert.CreateLastOperationResult(null, null);
            }
            catch (Exception ex)
            {
                this.logger.Trace("Exit {0}. Exception {1}", methodName, ex);
                // Both paths build their result through CreateLastOperationResult, the failure
                // path passing the caught exception, so callers inspect the returned result
                // instead of catching.
                return adsiConvert.CreateLastOperationResult(null, ex);
            }
        }
        private readonly IAdaxesService service;
        private readonly IAdsiConvert adsiConvert;
        private readonly ILogger logger;
        private Daldalio.Adaxes.ApprovalRequests.IApprovalRequestOps2 innerObj;
    }
}
