/*
 * Sets a new password on an Azure AD user through Microsoft Graph, then mirrors the change into
 * the local backend store. An empty password is rejected before any call is made. When the caller
 * passes null for the must-change flag, it is taken from the object's current userAccountControl.
 * After the patch, an awaiter watches LastPasswordChangeDateTime, and if that value changes it is
 * saved along with the password profile.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    /// <summary>
    /// Azure implementation of ResetPassword operation
    /// </summary>
    internal static class ResetPasswordAzureADExecutor
    {
        public static void Execute(Adsi.AdsPath objectPath, string newPassword, bool? mustChangePwdAtNextLogon,
            AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            ExceptionHelper.ThrowIfNull(objectPath, "objectPath");

            if (string.IsNullOrEmpty(newPassword))
            {
                throw new Adsi.Exceptions.DirectoryComException(DirectoryStrings.ErrorEmptyPassword,
                    Interop.ComHresult.FromWin32(Interop.Win32Error.ERROR_PASSWORD_RESTRICTION));
            }

            var data = new AzureADOperationData(objectPath, connector, context) { Options = AzureADOperationDataOptions.AllowHiddenObjects };

            bool mustChangePasswordNextSignIn = mustChangePwdAtNextLogon ?? IsMustChangePasswordEnabled(data.Object);

            // Built before the patch is sent. A change counts only when the new timestamp is
            // non-null and differs from the previous one.
            var awaiter = new AzureADUserChangePropertyAwaiter<DateTimeOffset?>(
                data,
                u => u.LastPasswordChangeDateTime,
                (prevValue, newValue) => newValue != null && newValue != prevValue
            );

            var parameters = new User { PasswordProfile = new PasswordProfile { Password = newPassword, ForceChangePasswordNextSignIn = mustChangePasswordNextSignIn } };
            data.Client.Users[data.ObjectId]
            .PatchAsync(parameters)
            .ToComException()
            .ExecuteSync();

            // The patch payload is reused as the object to sync into the store, so it needs the
            // object id.
            parameters.Id = data.ObjectId;
            Expression<Func<User, object>> propsToSave = u => new {u.PasswordProfile};
            // If the timestamp changed within the wait, it is synced too; otherwise only the
            // password profile is written to the store.
            if (awaiter.WaitForValueChange(out var newLastModified))
            {
                parameters.LastPasswordChangeDateTime = newLastModified;
                propsToSave = u => new { u.PasswordProfile, u.LastPasswordChangeDateTime };
            }

            AzureADPropertySyncer.SyncUserToBackendStore(data, parameters, propsToSave, true);
        }

        /// <summary>
        /// Tests the highest bit of userAccountControl (int.MinValue is 0x80000000). A missing
        /// attribute reads as 0, so the flag is off.
        /// </summary>
        private static bool IsMustChangePasswordEnabled(Adsi.IAdmObject obj)
        {
            return (Adsi.Utils.AdsiHelper.GetAttributeValue<int>(obj, "userAccountControl", 0, false)
                & int.MinValue) != 0;
        }
    }
}
