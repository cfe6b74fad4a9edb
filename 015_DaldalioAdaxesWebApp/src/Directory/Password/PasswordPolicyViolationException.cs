/*
 * Exception for password policy violations, with the standard message and inner-exception
 * constructors.
 */
using System;

namespace Daldalio.Adaxes.Web.App.Directory.Password;

using Daldalio.Adaxes.Web.Core.Common.Errors;

public class PasswordPolicyViolationException : ApiBaseException {
    public PasswordPolicyViolationException() { }

    public PasswordPolicyViolationException(string message) : base(message) { }

    public PasswordPolicyViolationException(string message, Exception innerException) :
        base(message, innerException) {
    }

    /// <summary>
    /// Replaces the base error code with "policyViolation" for this exception type.
    /// </summary>
    protected override string Code => "policyViolation";
}
