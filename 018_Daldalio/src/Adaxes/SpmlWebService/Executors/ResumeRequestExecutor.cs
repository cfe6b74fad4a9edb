/*
 * Re-enables a directory account for an SPML resume request by clearing the disable bit in its
 * userAccountControl value and saving the object.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Messages.Suspend;
    using System;

    public class ResumeRequestExecutor : BaseSuspendRequestExecutor
    {
        private const string UserAccountControlProperty = "userAccountControl";
        private const int AccountDisableFlag = 0x2;

        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new ResumeResponse(errorCode, errorMessage, requestId);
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

            var uac = (int) obj.Get(UserAccountControlProperty);

            // Only the disable bit is cleared and all other flags are kept; for example, 0x202
            // becomes 0x200. A value without that bit is written back unchanged.
            var newUac = uac & ~AccountDisableFlag;

            obj.Put(UserAccountControlProperty, newUac);
            // SetInfo commits the cached Put to the directory.
            obj.SetInfo();

            return new ResumeResponse(StatusCode.Success, request.RequestId);
        }

        protected override bool IsSupportedRequest(Request request)
        {
            // Accepts only ResumeRequest instances, including subclasses.
            return request as ResumeRequest != null;
        }
    }
}
