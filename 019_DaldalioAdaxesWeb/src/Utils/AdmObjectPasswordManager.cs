/*
 * Sets or changes passwords of directory objects for the current web request. When the affected
 * account is the signed-in user, it also reissues that user's authentication cookie with the new
 * password. ResetPassword writes the password and the account options as one batch of property
 * modifications. ChangePassword calls the object's own password-change method with the old
 * password. Both report through OperationResult and return the object's path after the operation.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Web.Utils
{
    internal sealed class AdmObjectPasswordManager
    {
        private const int dontExpirePasswordFlag = 0x10000;

        /// <summary>
        /// Supplies the current user, credential and response cookies used when the ticket is
        /// refreshed.
        /// </summary>
        private IHttpContext context;

        #region Constructors

        public AdmObjectPasswordManager(IHttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            this.context = context;
        }

        #endregion

        #region Password methods

        /// <summary>
        /// Builds the modifications in this order: password, optional pwdLastSet reset, the
        /// cannot-change flag, userAccountControl, and optional lockout reset. They are then
        /// applied in a single ModifyObject call.
        /// </summary>
        public OperationResult ResetPassword(IAdmTop targetObject, string newPassword, ResetPasswordOptions policyParams,
            bool useValueReferences, out string newPath)
        {
            try
            {
                var poModifications = new System.Collections.Generic.List<PropertyModification>();

                // Value references in the password are resolved against the target object before
                // encoding. The resolved text is also what goes into the refreshed ticket.
                if (useValueReferences && !string.IsNullOrEmpty(newPassword))
                    newPassword = ValueReferenceUtils.Resolve(newPassword, targetObject, context, false);
                var pwdModification = new PropertyModification("unicodePwd",
                    AdsiConvert.ConvertPasswordToUnicodePwd(newPassword));
                poModifications.Add(pwdModification);

                int uacValue = 0;
                int uacMask = 0;
                // A pwdLastSet of zero marks the password as needing a change at next logon.
                if (policyParams.AccountOptions.PasswordMustBeChanged)
                {
                    var pwdlastsetModification = new PropertyModification("pwdLastSet",
                        new AdsLargeInteger(0));
                    poModifications.Add(pwdlastsetModification);

                    uacMask |= dontExpirePasswordFlag;
                }

                // This modification is written on every reset, so the flag is also cleared when
                // PasswordCantBeChanged is false.
                var cantChangePwdModification =
                    new PropertyModification("adm-CanNotChangePassword",
                        policyParams.AccountOptions.PasswordCantBeChanged);
                poModifications.Add(cantChangePwdModification);

                // The mask always contains the never-expire bit, so userAccountControl is always
                // sent. uacValue carries that bit only when PasswordNeverExpires is true.
                if (policyParams.AccountOptions.PasswordNeverExpires)
                    uacValue |= dontExpirePasswordFlag;
                uacMask |= dontExpirePasswordFlag;
                if (uacMask != 0)
                {
                    var userAccountModification = new PropertyModification("userAccountControl",
                        uacValue, uacMask);
                    poModifications.Add(userAccountModification);
                }

                // Clearing lockoutTime is how the account gets unlocked when UnlockAccount is
                // requested.
                if (policyParams.UnlockAccount)
                {
                    var lockouttimeModification = new PropertyModification("lockoutTime",
                        new AdsLargeInteger());
                    poModifications.Add(lockouttimeModification);
                }

                // newPath comes from ModifyObject. Only a Success result leads to the ticket
                // refresh.
                OperationResult result = AdsiHelper.ModifyObject(targetObject, poModifications, false, out newPath);
                if (result.ResultType == OperationResultType.Success)
                {
                    var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
                    // The cookie is replaced only when the target is the signed-in user, so that
                    // user's next requests authenticate with the new password.
                    if (AdsiHelper.AreObjectsEqual(targetObject, userInfo.AdmObject))
                        ReplaceUserTicketWithNewPassword(newPassword);
                }

                return result;
            }
            catch (Exception e)
            {
                // On any exception the original path is reported and the error is wrapped in an
                // OperationResult rather than thrown.
                newPath = targetObject.ADsPath;
                return OperationResult.CreateErrorOperationResult(
                    AdsiHelper.GetObjectFullName(new AdsPath(targetObject.ADsPath)), e, null);
            }
        }

        /// <summary>Changes password</summary>
        /// <param name="targetObject">Target AD object.</param>
        /// <param name="oldPassword">Old password.</param>
        /// <param name="newPassword">New password.</param>
        /// <param name="newPath">AD path.</param>
        /// <returns>Operation results.</returns>
        public OperationResult ChangePassword(IAdmTop targetObject, string oldPassword, string newPassword,
            out string newPath)
        {
            // The cast assumes the target is a user object. Only COMException becomes an error
            // result; other exceptions reach the caller.
            OperationResult opResult;
            try
            {
                ((IADsUser) targetObject).ChangePassword(oldPassword, newPassword);
                opResult = OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(targetObject));
                newPath = AdsiHelper.RestoreObjectPath(targetObject);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                opResult = OperationResult.CreateErrorOperationResult(e, AdsiHelper.GetLastOperationInfo(targetObject));
                newPath = AdsiHelper.RestoreObjectPath(targetObject);
                return opResult;
            }

            // As in ResetPassword, a successful change on the signed-in user's own account
            // refreshes that user's ticket.
            if (opResult.ResultType == OperationResultType.Success)
            {
                var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
                if (AdsiHelper.AreObjectsEqual(targetObject, userInfo.AdmObject))
                    ReplaceUserTicketWithNewPassword(newPassword);
            }
            return opResult;
        }

        private void ReplaceUserTicketWithNewPassword(string newPassword)
        {
            // Windows-authenticated users return here unchanged: no ticket or cookie is issued for
            // them.
            if (context.CurrentUser.AuthenticationType == Security.AuthenticationType.Windows)
                return;

            // The new ticket pairs the current user name with the new password. The cookie is
            // added to the response, and then the in-memory credential is updated so the rest of
            // this request also uses the new password.
            var ticket = AuthenticationUtils.CreateTicket(
                NetworkCredentialHelper.ExtractUserName(context.CurrentUser.Credential), newPassword, context);
            var cookie = AuthenticationUtils.CreateCookieForTicket(ticket, context);
            context.Response.Cookies.Add(cookie);

            context.CurrentUser.Credential.Password = newPassword;
        }

        #endregion
    }
}
