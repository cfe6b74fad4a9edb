/*
 * Checks an Entra ID application used for a managed domain for missing permissions.
 * GetMissingPermissions compares the granted permission names against nine fixed names from the
 * base validator, and GetValidateResult packages the missing Entra ID and Exchange Online
 * permissions and the mail recipient role into a result tagged with the Domain subject.
 */
using Microsoft.Graph.Beta;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal class AzureADDomainAppRightsValidator : EntraIdAppRightsValidator
    {
        public AzureADDomainAppRightsValidator(string appId, GraphServiceClient graphServiceClient)
            : base(appId, graphServiceClient)
        {
        }

        /// <summary>
        /// This overload also passes Exchange Online command executor parameters to the base
        /// validator.
        /// </summary>
        public AzureADDomainAppRightsValidator(string appId, GraphServiceClient graphServiceClient, ExchangeOnlinePSCommandExecutorParams executorParams)
            : base(appId, graphServiceClient, executorParams)
        {
        }

        /// <summary>
        /// Each required name absent from the granted set is appended in this fixed order. Example:
        /// a set holding everything but the group read-write permission returns a one-item list; an
        /// empty set returns all nine names.
        /// </summary>
        protected override List<string> GetMissingPermissions(HashSet<string> grantedPermissions)
        {
            var missingEntraIdPermissions = new List<string>();
            if (!grantedPermissions.Contains(AuditLogReadAllName))
                missingEntraIdPermissions.Add(AuditLogReadAllName);
            if (!grantedPermissions.Contains(SitesReadWriteAllName))
                missingEntraIdPermissions.Add(SitesReadWriteAllName);
            if (!grantedPermissions.Contains(ExchangeManageAsAppName))
                missingEntraIdPermissions.Add(ExchangeManageAsAppName);
            if (!grantedPermissions.Contains(UserPasswordProfileReadWriteAllName))
                missingEntraIdPermissions.Add(UserPasswordProfileReadWriteAllName);
            if (!grantedPermissions.Contains(RoleManagementReadWriteDirectory))
                missingEntraIdPermissions.Add(RoleManagementReadWriteDirectory);
            if (!grantedPermissions.Contains(UserAuthenticationMethodReadWriteAll))
                missingEntraIdPermissions.Add(UserAuthenticationMethodReadWriteAll);
            if (!grantedPermissions.Contains(UserReadWriteAllName))
                missingEntraIdPermissions.Add(UserReadWriteAllName);
            if (!grantedPermissions.Contains(GroupReadWriteAllName))
                missingEntraIdPermissions.Add(GroupReadWriteAllName);
            if (!grantedPermissions.Contains(UserEnableDisableAccountAll))
                missingEntraIdPermissions.Add(UserEnableDisableAccountAll);

            return missingEntraIdPermissions;
        }

        /// <summary>
        /// Copies the app name and the three missing-item fields from the data into a result whose
        /// subject is Domain.
        /// </summary>
        protected override EntraIdAppRightsValidateResult GetValidateResult(ValidateResultData data) => new(data.AppName, EntraIdAppRightsValidationSubject.Domain)
        {
            MissingEntraIdPermissions = data.MissingEntraIdPermissions,
            MissingExchangeOnlinePermissions = data.MissingExchangeOnlinePermissions,
            MissingMailRecipientRole = data.MissingMailRecipientRole
        };
    }
}
