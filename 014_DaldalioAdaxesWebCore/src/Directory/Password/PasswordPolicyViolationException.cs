/*
 * Exception for password policy violations; it reports the error code policyViolation and offers
 * the usual three exception constructors.
 */
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.Core.Directory.Password
{
    public class PasswordPolicyViolationException : ApiBaseException
    {
        protected override string Code => "policyViolation";

        public PasswordPolicyViolationException() { }

        public PasswordPolicyViolationException(string message) : base(message) { }

        public PasswordPolicyViolationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
