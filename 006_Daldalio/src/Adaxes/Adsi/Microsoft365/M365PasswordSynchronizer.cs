/*
 * Pushes a new password for a directory account to its associated Microsoft 365 tenant. ShouldSync
 * decides whether an object qualifies and collects the tenant and the cloud object id.
 * ResetPassword then creates an API client from the tenant's parameters, sets the password and
 * disposes the client.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal class M365PasswordSynchronizer : ExternalPasswordSynchronizer
    {
        private readonly IM365ApiFactory m365ApiFactory;

        public M365PasswordSynchronizer(IM365ApiFactory m365ApiFactory)
        {
            this.m365ApiFactory = m365ApiFactory;
        }

        public M365PasswordSynchronizer() : this(M365ApiFactory.Instance)
        {
        }

        public override void ResetPassword(string newPassword, SynchronizePasswordContext context)
        {
            try
            {
                M365SyncPasswordData syncData;
                // Passing false makes a missing tenant credential throw instead of silently
                // skipping the sync.
                if (!ShouldSync(context.Object, false, out syncData))
                {
                    return;
                }

                IM365Api m365Api = m365ApiFactory.CreateApi(syncData.Tenant.GetApiParameters());
                using (m365Api)
                {
                    // The must-change-at-next-logon flag is tested as a bit in context.Options and
                    // forwarded to the API.
                    m365Api.SetUserAccountPassword(syncData.ObjectId, newPassword, (context.Options & SynchronizePasswordOptions.MustChangePwdAtNextLogon) != 0);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the exception ShouldSync throws for missing
                // credentials, is rewrapped with the reset-password message template and the same
                // HRESULT, so the original message appears inside the new one.
                throw new DirectoryComException(
                    string.Format(CultureInfo.CurrentCulture, Microsoft365Strings.ErrorResetPasswordTemplate, ex.Message), ComHresult.FromWin32(8245));
            }
        }

        /// <summary>
        /// The checks run in order, and syncData stays null on every false return. Azure AD
        /// objects, objects that are not Microsoft 365 accounts, objects with no tenant or with
        /// password sync turned off, and accounts with no cloud object id are all skipped. A tenant
        /// without credentials returns false only when suppressException is true.
        /// </summary>
        public static bool ShouldSync(IAdmObject obj, bool suppressException, out M365SyncPasswordData syncData)
        {
            syncData = null;

            if (obj.DirectoryType == DirectoryType.AzureAD)
            {
                return false;
            }

            var cloudObject = obj as IAdmM365Account;
            if (cloudObject == null)
            {
                return false;
            }

            var tenant = M365TenantManager.Instance.GetAssociatedTenant(obj);
            if (tenant == null || !tenant.SynchronizePasswords)
            {
                return false;
            }

            if (tenant.Credential == null)
            {
                if (suppressException)
                {
                    return false;
                }

                throw new DirectoryComException(
                    string.Format(CultureInfo.CurrentCulture, Microsoft365Strings.ErrorNoCredentialsForAssociatedTenantTemplate, tenant.Name), ComHresult.FromWin32(8245));
            }

            AdmM365AccountProperties properties = AdmM365AccountProperties.ToAdmM365AccountProperties(cloudObject.GetMicrosoft365Properties());
            if (string.IsNullOrEmpty(properties.ObjectId))
            {
                return false;
            }

            syncData = new M365SyncPasswordData
            {
                Tenant = tenant,
                ObjectId = properties.ObjectId
            };
            return true;
        }
    }
}
