/*
 * Reports a credential check that could not run because the current account lacks permission to
 * check it, keeping the exception that signalled it so callers can rethrow it or build an error
 * DTO.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Resources;
using System;
using System.Net;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Denotes that the verification was unsuccessful, because the current account doesn't have permissions to check the
    /// credentials.
    /// </summary>
    internal class MissingPermissionsResult : IVerifyCredentialResult
    {
        private readonly Exception exception;

        public MissingPermissionsResult(Exception exception)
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
            // Built like the invalid-credential result except for the title; the stored exception
            // must be non-null, because its message is read twice, once HTML-encoded.
            return new VerifyCredentialErrorDto()
            {
                CanContinue = false,
                Title = AccessControlStrings.MissingPermissions,
                Message = this.exception.Message,
                MessageHtml = WebUtility.HtmlEncode(this.exception.Message),
            };
        }
    }
}
