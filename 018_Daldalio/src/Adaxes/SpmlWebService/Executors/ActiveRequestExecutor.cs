/*
 * Answers an SPML active request by reading the directory object's userAccountControl flags and
 * reporting the account as active unless the disable bit is set; failure responses are also built
 * as ActiveResponse.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Suspend;
using System;

namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    public class ActiveRequestExecutor : BaseSuspendRequestExecutor
    {
        protected override Spml2Library.Messages.Core.Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new ActiveResponse(errorCode, errorMessage, requestId);
        }

        protected override Spml2Library.Messages.Core.Response ExecuteSuspendOperation(Spml2Library.Messages.Core.Request request, IADs obj)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            object val = obj.Get("userAccountControl");
            const int ADS_UF_ACCOUNTDISABLE = 0x0002;
            // Example: a value of 514 (0x202) masked with 0x0002 gives 2, so the account counts as
            // disabled and the response reports it as not active; a value of 512 gives 0 and
            // reports active.
            bool isDisabled = (((int)val & ADS_UF_ACCOUNTDISABLE) != 0);
            return new ActiveResponse(!isDisabled, request.RequestId);
        }

        protected override bool IsSupportedRequest(Spml2Library.Messages.Core.Request request)
        {
            // Accepts only ActiveRequest instances, including derived types; any other request, or
            // null, yields false.
            ActiveRequest activeRequest = request as ActiveRequest;
            return activeRequest != null;
        }
    }
}
