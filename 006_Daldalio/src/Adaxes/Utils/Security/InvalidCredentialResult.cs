/*
 * Reports a failed credential check caused by incorrect credentials, keeping the exception that
 * signalled it so callers can rethrow it or turn it into an error DTO.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Resources;
using System;
using System.Net;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Denotes that the verification was unsuccessful, because the credentials were incorrect.
    /// </summary>
    internal class InvalidCredentialResult : IVerifyCredentialResult
    {
        private readonly Exception exception;

        public InvalidCredentialResult(Exception exception)
        {
            this.exception = exception;
        }

        public bool Succeeded => false;

        public Exception ToException(bool forLegacy)
        {
            return this.exception;
        }

        public VerifyCredentialErrorDto ToErrorDto()
        {
            // The stored exception must not be null, since its Message fills both the plain and
            // the HTML-encoded text; CanContinue is always false.
            return new VerifyCredentialErrorDto()
            {
                CanContinue = false,
                Title = AccessControlStrings.InvalidCredentials,
                Message = this.exception.Message,
                MessageHtml = WebUtility.HtmlEncode(this.exception.Message),
            };
        }
    }
}
