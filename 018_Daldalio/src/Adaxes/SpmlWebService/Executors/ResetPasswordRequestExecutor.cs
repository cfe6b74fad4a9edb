/*
 * Rejects every SPML reset-password request. ExecuteImpl recognises the request type and always
 * answers with an UnsupportedOperation failure built as a ResetPasswordResponse, with a message
 * that names the request type.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.SpmlWebService.Resources;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Messages.Password;
    using Daldalio.Spml2Library.Utils;

    public class ResetPasswordRequestExecutor : BaseExecutor
    {
        protected override Response ExecuteImpl(Request request)
        {
            var passwordRequest = request as ResetPasswordRequest;
            if (passwordRequest == null)
            {
                // Other request types get null instead of the unsupported-operation failure.
                return null;
            }

            var errorMessage = ExceptionHelper.FormatMessage(Strings.ErrorRequestIsNotSupportedTemplate, nameof(ResetPasswordRequest));
            return CreateFailureResponse(ErrorCode.UnsupportedOperation, errorMessage, passwordRequest.RequestId);
        }

        /// <summary>
        /// Failures are built as ResetPasswordResponse so the reply type matches the request.
        /// </summary>
        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new ResetPasswordResponse(errorCode, errorMessage, requestId);
        }
    }
}
