/*
 * Checks that an app has the five permissions a Microsoft 365 tenant needs and reports the result
 * as a tenant-level validation. The reading of granted permissions and the use of these overrides
 * are handled by the base validator.
 */
using System.Collections.Generic;
using Microsoft.Graph.Beta;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal class M365TenantAppRightsValidator : EntraIdAppRightsValidator
    {
        public M365TenantAppRightsValidator(string appId, GraphServiceClient graphServiceClient)
            : base(appId, graphServiceClient)
        {
        }

        public M365TenantAppRightsValidator(string appId, GraphServiceClient graphServiceClient, ExchangeOnlinePSCommandExecutorParams executorParams)
            : base(appId, graphServiceClient, executorParams)
        {
        }

        /// <summary>
        /// Returns the required permissions that are missing, in this order: Exchange
        /// manage-as-app, password profile, authentication methods, user read-write and license
        /// assignment. The list is empty when all five are granted.
        /// </summary>
        protected override List<string> GetMissingPermissions(HashSet<string> grantedPermissions)
        {
            var missingPermissions = new List<string>();
            if (!grantedPermissions.Contains(ExchangeManageAsAppName))
            {
                missingPermissions.Add(ExchangeManageAsAppName);
            }
            if (!grantedPermissions.Contains(UserPasswordProfileReadWriteAllName))
            {
                missingPermissions.Add(UserPasswordProfileReadWriteAllName);
            }
            if (!grantedPermissions.Contains(UserAuthenticationMethodReadWriteAll))
            {
                missingPermissions.Add(UserAuthenticationMethodReadWriteAll);
            }
            if (!grantedPermissions.Contains(UserReadWriteAllName))
            {
                missingPermissions.Add(UserReadWriteAllName);
            }
            if (!grantedPermissions.Contains(LicenseAssignmentReadWriteAll))
            {
                missingPermissions.Add(LicenseAssignmentReadWriteAll);
            }
            return missingPermissions;
        }

        /// <summary>
        /// Copies the missing Entra ID permissions, the missing Exchange Online permissions and the
        /// mail recipient role flag into a result whose subject is the tenant.
        /// </summary>
        protected override EntraIdAppRightsValidateResult GetValidateResult(ValidateResultData data)
        {
            return new EntraIdAppRightsValidateResult(data.AppName, EntraIdAppRightsValidationSubject.Tenant)
            {
                MissingEntraIdPermissions = data.MissingEntraIdPermissions,
                MissingExchangeOnlinePermissions = data.MissingExchangeOnlinePermissions,
                MissingMailRecipientRole = data.MissingMailRecipientRole,
            };
        }
    }
}
