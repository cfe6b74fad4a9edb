/*
 * Script-callable web service methods. ProcessCallbackRequest deserializes a JSON callback request
 * and hands it, with the current context, to the shared callback processor. The three
 * pending-operation methods first require an authenticated user, then look an operation up by id
 * in the shared manager. Depending on the method, they return its status, or remove it and then
 * leave or cancel it. An unknown id yields null or does nothing.
 */
using System.Web;
using System.Web.Script.Services;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common;
using System.Web.Services;

namespace Daldalio.Adaxes.Web.UI
{
    [WebService(Namespace = "http://vendor.example/web")]
    [ScriptService]
    public class GatewayService : WebService
    {
        [WebMethod(EnableSession = true)]
        public object ProcessCallbackRequest(string requestSerialized)
        {
            CallbackRequest request = JavaScriptUtils.Deserialize<CallbackRequest>(requestSerialized);
            return CallbackRequestProcessor.Instance.ProcessRequest(request, HttpContextImpl.GetCurrent(Context));
        }

        [ScriptMethod(UseHttpGet = true), WebMethod(EnableSession = true)]
        public PendingOperationStatus GetPendingOperationStatus(int operationId)
        {
            EnsureUserIsAuthenticated();
            
            try
            {
                IPendingOperation pendingOperation = PendingOperationManager.Instance.GetOperation(operationId);
                return pendingOperation.Status;
            }
            catch (CacheItemNotFoundException)
            {
                // An id the manager cannot find yields null to the caller instead of an error.
                return null;
            }
        }

        [ScriptMethod(UseHttpGet = true), WebMethod(EnableSession = true)]
        public void LeavePendingOperation(int operationId)
        {
            EnsureUserIsAuthenticated();

            try
            {
                IPendingOperation pendingOperation = PendingOperationManager.Instance.GetOperation(operationId);
                // The operation is removed from the manager before Leave is called, so a repeat
                // call with the same id finds nothing and returns quietly.
                PendingOperationManager.Instance.RemoveOperation(operationId);
                pendingOperation.Leave();
            }
            catch (CacheItemNotFoundException)
            {
            }
        }

        [WebMethod(EnableSession = true), ScriptMethod(UseHttpGet = true)]
        public void CancelPendingOperation(int operationId)
        {
            EnsureUserIsAuthenticated();

            try
            {
                IPendingOperation pendingOperation = PendingOperationManager.Instance.GetOperation(operationId);
                PendingOperationManager.Instance.RemoveOperation(operationId);
                // This follows the same remove-first order as LeavePendingOperation, but the
                // operation is cancelled instead of left.
                pendingOperation.Cancel();
            }
            catch (CacheItemNotFoundException)
            {
            }
        }

        /// <summary>
        /// Throws HTTP 401 with the localized access-denied text. Each pending-operation method
        /// calls it before any lookup, so unauthenticated calls never reach the manager.
        /// </summary>
        private void EnsureUserIsAuthenticated()
        {
            if (!Context.User.Identity.IsAuthenticated)
            {
                throw new HttpException(401, Strings.AccessDenied);
            }
        }
    }
}
