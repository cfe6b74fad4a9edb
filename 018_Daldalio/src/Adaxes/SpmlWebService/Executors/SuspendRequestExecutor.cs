/*
 * Suspends an account by reading userAccountControl from the given object, setting bit 0x2,
 * writing the value back with Put and committing it with SetInfo. Null arguments throw
 * ArgumentNullException before any directory access, and failures are wrapped in a SuspendResponse
 * that carries the error code, message and request ID.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Messages.Suspend;
    using System;

    /// <summary>
    /// Disables an account by setting the disable bit in userAccountControl. All other flags are
    /// kept.
    /// </summary>
    public class SuspendRequestExecutor : BaseSuspendRequestExecutor
    {
        private const string UserAccountControlProperty = "userAccountControl";
        private const int AccountDisableFlag = 0x2;

        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new SuspendResponse(errorCode, errorMessage, requestId);
        }

        protected override Response ExecuteSuspendOperation(Request request, IADs obj)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Get must yield a boxed int here; any other type makes this unboxing cast throw
            // InvalidCastException before anything is written.
            var uac = (int) obj.Get(UserAccountControlProperty);

            // Example: 0x200 becomes 0x202. An already-disabled account is written back unchanged.
            var newUac = uac | AccountDisableFlag;

            obj.Put(UserAccountControlProperty, newUac);
            // SetInfo writes the cached Put to the directory; without it the new value would stay
            // only in the local property cache.
            obj.SetInfo();

            return new SuspendResponse(StatusCode.Success, request.RequestId);
        }

        protected override bool IsSupportedRequest(Request request)
        {
            return request as SuspendRequest != null;
        }
    }
}
