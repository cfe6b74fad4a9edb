/*
 * Serves an authorized API route that reports which operations the caller may perform on a
 * directory object, and it is active only under the web interface configuration type. The public
 * endpoint loads the object by key, asks it for its allowed operations and returns the modifiable
 * property names. Private helpers turn restrictor settings, granted extended rights and
 * allowed-property sets into DirectoryObjectOperationInfo entries, adding each entry to a
 * caller-supplied list. These cover advanced user parameters, password reset and approval-request
 * actions, and one helper builds a filtered modify entry. The property that holds user photos is
 * fixed once, in the constructor, from the active configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations;
using Daldalio.Adaxes.Web.App.Utils;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Schema;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    [Authorize]
    [Route("api/directoryObjects/allowedOperations")]
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
    [ApiController]
    public class AllowedOperationsController : DirectoryControllerBase
    {
        private readonly IDirectorySchemaOps schemaOps;
        private readonly IAuthenticatedUserInfoProvider authUserProvider;
        /// <summary>
        /// Name of the attribute holding the user photo, either the configured custom property or
        /// thumbnailPhoto.
        /// </summary>
        private readonly string userImageProperty;

        /// <summary>
        /// Construction fails if schemaOps is null or if the active configuration is not a
        /// WebInterfaceConfiguration; authUserProvider is stored as given.
        /// </summary>
        public AllowedOperationsController(
            IDirectoryObjectProvider directoryObjectProvider, 
            IHostAppOperationsSettings configurationRestrictor,
            IDirectorySchemaOps schemaOps, 
            WebInterfaceConfigurationBase activeConfiguration,
            IAuthenticatedUserInfoProvider authUserProvider)
            : base(directoryObjectProvider, configurationRestrictor)
        {
            if (schemaOps == null)
            {
                throw new ArgumentNullException(nameof(schemaOps));
            }

            // The as-cast yields null both for a null argument and for any other
            // WebInterfaceConfigurationBase subtype, so both cases throw ArgumentNullException.
            var configuration = activeConfiguration as WebInterfaceConfiguration;
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(activeConfiguration));
            }

            this.schemaOps = schemaOps;
            this.authUserProvider = authUserProvider;
            // The custom property is used only when CustomPropertyEnabled is set and true; null or
            // false falls back to thumbnailPhoto.
            userImageProperty = configuration.UserImages.CustomPropertyEnabled.HasValue && configuration.UserImages.CustomPropertyEnabled.Value
                                    ? configuration.UserImages.CustomProperty
                                    : "thumbnailPhoto";
        }

        [HttpGet("allowedProperties")]
        public async Task<ModifyObjectOperationInfo> GetAllAllowedProperties(DirectoryObjectKey directoryObject)
        {
            var directoryObj = await GetDirectoryObjectAsync(directoryObject);
            // The object is cast to its allowed-operations provider, so the object type must
            // support IDirectoryObjectAllowedOpsProvider.
            var allowedOperations = await directoryObj.As<IDirectoryObjectAllowedOpsProvider>().GetAllowedOperations();

            // The raw list is returned as is, without the per-class restrictor filtering and Azure
            // AD rules that CreateModifyOperationInfo applies.
            return new ModifyObjectOperationInfo(allowedOperations.PropertiesAllowedToModify);
        }

        /// <summary>
        /// Nothing is added unless the restrictor allows advanced parameters and at least one of
        /// six capability groups is available. A group that spans several attributes needs all of
        /// them. For example, allowing userParameters and msNPCallingStationID without
        /// msNPSavedCallingStationID gives one entry with only canChangeUserParameters true.
        /// </summary>
        private static void AddModifyUserAdvancedParams(List<DirectoryObjectOperationInfo> result, IAppConfigurationRestrictor restrictor, HashSet<string> allowedProperties)
        {
            if (!restrictor.ModifyUserAdvancedParams.IsAllowed)
            {
                return;
            }

            bool canChangeUserParameters = allowedProperties.Contains("userParameters");
            bool canChangeRemoteAccessPermission = allowedProperties.Contains("msNPAllowDialin");
            bool canChangeCallerId = allowedProperties.Contains("msNPCallingStationID") && allowedProperties.Contains("msNPSavedCallingStationID");
            bool canChangeCallbackOptions = allowedProperties.Contains("msRADIUSCallbackNumber") && allowedProperties.Contains("msRASSavedCallbackNumber") && allowedProperties.Contains("msRADIUSServiceType");
            bool canChangeStaticIP = allowedProperties.Contains("msRADIUSFramedIPAddress") && allowedProperties.Contains("msRASSavedFramedIPAddress");
            bool canChangeStaticRoutes = allowedProperties.Contains("msRADIUSFramedRoute") && allowedProperties.Contains("msRASSavedFramedRoute");
            // If every flag is false, no entry is added at all rather than an entry with all flags
            // false.
            if (canChangeUserParameters || canChangeRemoteAccessPermission || canChangeCallerId || canChangeCallbackOptions || canChangeStaticIP || canChangeStaticRoutes)
            {
                result.Add(new EditUserAdvancedParametersOperationInfo(
                    canChangeUserParameters,
                    canChangeRemoteAccessPermission,
                    canChangeCallerId,
                    canChangeCallbackOptions,
                    canChangeStaticIP,
                    canChangeStaticRoutes));
            }
        }

        /// <summary>
        /// A reset entry needs both the restrictor permission and the UserForceChangePassword
        /// extended right. Its three sub-flags depend only on property rights:
        /// adm-CanNotChangePassword, userAccountControl and lockoutTime.
        /// </summary>
        private static void AddResetPasswordOperation(List<DirectoryObjectOperationInfo> result, IAppConfigurationRestrictor restrictor,
            HashSet<Guid> grantedExtendedRights, HashSet<string> allowedProperties)
        {
            if (!restrictor.ResetPassword.IsAllowed)
            {
                return;
            }

            if (grantedExtendedRights.Contains(ExtendedRights.UserForceChangePassword))
            {
                bool cannotChangePasswordAllowed = allowedProperties.Contains("adm-CanNotChangePassword");
                bool passwordNeverExpiresAllowed = allowedProperties.Contains("userAccountControl");
                bool unlockAccountAllowed = allowedProperties.Contains("lockoutTime");
                result.Add(new ResetPasswordOperationInfo(cannotChangePasswordAllowed, passwordNeverExpiresAllowed, unlockAccountAllowed));
            }
        }

        /// <summary>
        /// Adds approval-request actions based on the current user's role in the request: approver,
        /// requestor or service administrator. It also adds the manage-approvers action based only
        /// on property rights.
        /// </summary>
        private async Task AddOperationsForApprovalRequests(
            IApprovalRequest approvalRequest,
            HashSet<string> allowedProperties,
            List<DirectoryObjectOperationInfo> container)
        {
            bool isApprover = false;
            bool isRequestor = false;
            bool isServiceAdmin = false;
            // Any failure while reading the user or checking approvers is swallowed and leaves all
            // three roles false. In that case only the manage-approvers check below can still add
            // an entry.
            try
            {
                var currentUserInfo = this.authUserProvider.GetAuthUserInfo();
                // A user without an object GUID gets no role, so only the property-based check
                // below applies.
                if (currentUserInfo.ObjectGuid.HasValue)
                {
                    var currentUser = this.authUserProvider.GetAuthUser();
                    isApprover = await approvalRequest.IsApproverAsync(currentUser);
                    isServiceAdmin = currentUserInfo.IsServiceAdministrator;
                    Guid? requestorGuid = approvalRequest.GetPropertyValue<Guid?>("adm-ApprovalRequestorGuid");
                    // If the request has no requestor GUID, the boxed null never equals a Guid, so
                    // isRequestor stays false.
                    isRequestor = currentUserInfo.ObjectGuid.Value.Equals(requestorGuid);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Approve and deny are offered together, to approvers and to service administrators
            // alike.
            if (isApprover || isServiceAdmin)
            {
                container.Add(new DirectoryObjectOperationInfo(DirectoryObjectOperationInfo.ApprovalApprove));
                container.Add(new DirectoryObjectOperationInfo(DirectoryObjectOperationInfo.ApprovalDeny));
            }

            // Only the requestor may cancel; an approver or service administrator who is not the
            // requestor does not get this action.
            if (isRequestor)
            {
                container.Add(new DirectoryObjectOperationInfo(DirectoryObjectOperationInfo.ApprovalCancel));
            }

            // Resending notifications is open to any of the three roles.
            if (isRequestor || isApprover || isServiceAdmin)
            {
                container.Add(new DirectoryObjectOperationInfo(DirectoryObjectOperationInfo.ApprovalResendNotifications));
            }

            // Having the right to change any one of these six approver settings is enough to add
            // the manage-approvers action, whatever the user's role.
            var allApprovers = new[]
            {
                "adm-TrusteeApproversGuid",
                "adm-GroupApproversGuid",
                "adm-ManagerOfTrusteeIsApprover",
                "adm-OwnerOfRequestorOUIsApprover",
                "adm-ManagerOfTargetObjectIsApprover",
                "adm-OwnerOfTargetObjectOUIsApprover",
            };

            if (allApprovers.Any(p => allowedProperties.Contains(p)))
            {
                container.Add(new DirectoryObjectOperationInfo(DirectoryObjectOperationInfo.ApprovalManageApprovers));
            }
        }

        /// <summary>
        /// Builds the modify entry from the object's allowed properties, or returns null when the
        /// set is empty. The steps run in this order: restrictor filtering, Azure AD group and user
        /// rules, adding the naming attribute for rename, then the deletion-protection rule.
        /// </summary>
        private ModifyObjectOperationInfo CreateModifyOperationInfo(IDirectoryObject directoryObj, HashSet<string> allowedProperties, bool isRenameAllowed)
        {
            if (allowedProperties.Count == 0)
            {
                return null;
            }

            var configurationRestrictor = HostAppOperationsSettings;
            var directoryObjClass = directoryObj.Class;
            // The result set ignores case, so the later Contains and Remove calls match properties
            // whatever their casing.
            var filteredProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in allowedProperties)
            {
                // Keeps only properties the host settings permit for this object's class.
                if (configurationRestrictor.Modify.IsPropertyModificationAllowed(directoryObjClass, property))
                {
                    filteredProperties.Add(property);
                }
            }

            DirectoryType directoryType = directoryObj.DirectoryType;
            // Extra rules for Azure AD groups; the class name match ignores case.
            if (StringComparer.OrdinalIgnoreCase.Equals(directoryObjClass, "group") && directoryType == DirectoryType.AzureAD)
            {
                if (filteredProperties.Contains("adm-ManagedByList"))
                {
                    // For a group synced from on-premises, the managed-by list stays editable only
                    // if the group is mail-enabled.
                    var onPremisesSyncEnabled = directoryObj.GetPropertyValue<bool>("onPremisesSyncEnabled");
                    if (onPremisesSyncEnabled)
                    {
                        var exchangeRecipient = directoryObj.As<IExchangeRecipientOps>();
                        if (!exchangeRecipient.IsMailEnabled)
                        {
                            filteredProperties.Remove("adm-ManagedByList");
                        }
                    }
                }

                if (filteredProperties.Contains("mail"))
                {
                    var groupType = directoryObj.GetPropertyValue<Interop.Adsi.AzureADGroupType>("adm-AzureGroupType");
                    var onPremisesSyncEnabled = directoryObj.GetPropertyValue<bool>("onPremisesSyncEnabled");
                    // Mail is removed for synced groups, and for unsynced groups unless their type
                    // is Distribution or MailEnabledSecurity. For example, an unsynced
                    // Distribution group keeps mail.
                    if (onPremisesSyncEnabled || (groupType != Interop.Adsi.AzureADGroupType.Distribution && groupType != Interop.Adsi.AzureADGroupType.MailEnabledSecurity))
                    {
                        filteredProperties.Remove("mail");
                    }
                }
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(directoryObjClass, "user") &&
                directoryType == DirectoryType.AzureAD &&
                filteredProperties.Contains("mail"))
            {
                // A synced Azure AD user loses the mail property; an unsynced one keeps it.
                var onPremisesSyncEnabled = directoryObj.GetPropertyValue<bool>("onPremisesSyncEnabled");
                if (onPremisesSyncEnabled)
                {
                    filteredProperties.Remove("mail");
                }
            }

            // Rename is allowed
            if (isRenameAllowed)
            {
                // When rename is allowed, the class's RDN attribute is added after the restrictor
                // filter, so it appears even if the restrictor would reject it.
                ObjectClass objectClass = this.schemaOps.GetObjectClass(directoryObjClass, false);
                filteredProperties.Add(objectClass.RdnAttribute.ItemName);
            }

            if (filteredProperties.Contains("adm-ProtectedFromDeletion"))
            {
                var systemFlags = directoryObj.GetSystemFlags();
                // Objects that carry the DisallowDelete system flag cannot have their deletion
                // protection toggled.
                if ((systemFlags & NtdsSystemFlags.DisallowDelete) != 0)
                {
                    filteredProperties.Remove("adm-ProtectedFromDeletion");
                }
            }

            // The four flags are read from the unfiltered allowedProperties rather than the
            // filtered set. So userAccountControl removed by the restrictor still sets
            // AccountEnableDisable to true.
            return new ModifyObjectOperationInfo(filteredProperties.ToArray())
            {
                UserPhoto = allowedProperties.Contains(this.userImageProperty),
                AccountEnableDisable = allowedProperties.Contains("userAccountControl"),
                AccountUnlock = allowedProperties.Contains("lockoutTime"),
                GroupRunRuleBasedUpdate = allowedProperties.Contains("adm-GroupMembershipUpdateNow"),
            };
        }
    }
}
