/*
 * Answers every ValidatePasswordRequest with an UnsupportedOperation failure built through
 * CreateFailureResponse, so no directory object is bound or checked. ExecuteImpl returns null for
 * requests of any other type.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.SpmlWebService.Resources;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Messages.Password;
    using Daldalio.Spml2Library.Utils;

    /// <summary>
    /// Always refuses ValidatePasswordRequest with UnsupportedOperation and echoes the request ID.
    /// </summary>
    public class ValidatePasswordRequestExecutor : BaseExecutor
    {
        protected override Response ExecuteImpl(Request request)
        {
            var valiatePasswordRequest = request as ValidatePasswordRequest;
            if (valiatePasswordRequest == null)
            {
                // Null means the request is of another type, not a failure.
                return null;
            }

            // nameof fixes the type name at compile time, so the template always receives the
            // string ValidatePasswordRequest.
            var errorMessage = ExceptionHelper.FormatMessage(Strings.ErrorRequestIsNotSupportedTemplate, nameof(ValidatePasswordRequest));
            return CreateFailureResponse(ErrorCode.UnsupportedOperation, errorMessage, valiatePasswordRequest.RequestId);
        }

        /// <summary>
        /// Wrapping failures in ValidatePasswordResponse keeps the reply's type matched to the
        /// request it answers.
        /// </summary>
        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new ValidatePasswordResponse(errorCode, errorMessage, requestId);
        }
    }
}
