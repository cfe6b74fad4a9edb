/*
 * Sets or changes a directory user's password for an SPML set-password request. ExecuteImpl
 * rejects an empty new password before binding, then binds the object named by the PSO id as an
 * IADsUser. It checks that the object's class supports the password capability, then calls either
 * SetPassword or ChangePassword depending on whether a current password was supplied. The bound
 * COM object is released in a finally block on every path after binding.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.SpmlWebService.Configuration;
    using Daldalio.Adaxes.SpmlWebService.Resources;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Messages.Password;
    using Daldalio.Spml2Library.Utils;
    using System.Runtime.InteropServices;

    public class SetPasswordRequestExecutor : BaseExecutor
    {
        protected override Response ExecuteImpl(Request request)
        {
            var passwordRequest = request as SetPasswordRequest;
            if (passwordRequest == null)
            {
                return null;
            }

            ValidateRequestWithPsoId(passwordRequest);

            // This check runs before binding, so a missing password causes no directory access.
            if (string.IsNullOrEmpty(passwordRequest.Password))
            {
                return CreateFailureResponse(ErrorCode.MalformedRequest, Strings.ErrorPasswordMustBeSpecified, passwordRequest.RequestId);
            }

            var user = (IADsUser)BindToObjectByPsoId(passwordRequest.PsoId);

            try
            {
                // The capability is checked per object class against the configured targets. A
                // class without it gets an UnsupportedOperation failure that names both the
                // capability and the class.
                if (!SpmlTargetsInfo.Instance.IsCapabilitySupportedForObjectClass(CapabilityCode.Password, user.Class))
                {
                    var errorMessage = ExceptionHelper.FormatMessage(
                        Strings.ErrorCapabilityIsNotSupportedForObjectClassTemplate,
                        CapabilityCode.Password,
                        user.Class);
                    return CreateFailureResponse(ErrorCode.UnsupportedOperation, errorMessage, passwordRequest.RequestId);
                }

                // With no current password, the new one is set outright. When a current password
                // is given, ChangePassword is used, which requires that password to match.
                if (string.IsNullOrEmpty(passwordRequest.CurrentPassword))
                {
                    user.SetPassword(passwordRequest.Password);
                }
                else
                {
                    user.ChangePassword(passwordRequest.CurrentPassword, passwordRequest.Password);
                }

                return new SetPasswordResponse(StatusCode.Success, passwordRequest.RequestId);
            }
            finally
            {
                if (Marshal.IsComObject(user))
                {
                    Marshal.ReleaseComObject(user);
                }
            }
        }

        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new SetPasswordResponse(errorCode, errorMessage, requestId);
        }
    }
}
