/*
 * Answers permission queries about a directory object for the web client. The string-array request
 * resolves the object and returns the property names its allowed-operations provider marks as
 * modifiable. The private helpers turn allowed property names, granted extended rights and
 * host-app settings into OperationPermissionDto entries appended to a caller-supplied list.
 * Host-app switches are checked first, and directory permissions then decide which flags are set.
 * CreatePermissionModifyProperties also trims names that the object's directory type, sync state
 * or system flags rule out.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using MediatR;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Api
{
    [ServiceRegistration(typeof(IRequestHandler<GetPermissionsRequest<OperationPermissionDto[]>, OperationPermissionDto[]>))]
    [ServiceRegistration(typeof(IRequestHandler<GetPermissionsRequest<string[]>, string[]>))]
    public partial class GetPermissionsRequestHandler : DirectoryObjectRequestHandlerBase,
        IRequestHandler<GetPermissionsRequest<OperationPermissionDto[]>, OperationPermissionDto[]>,
        IRequestHandler<GetPermissionsRequest<string[]>, string[]>
    {
        /// <summary>
        /// Source of the signed-in user's identity and user object, used to decide the caller's
        /// approval-request roles.
        /// </summary>
        private readonly IAuthenticatedUserInfoProvider authUserProvider;
        /// <summary>
        /// Configuration query service supplied at construction.
        /// </summary>
        private readonly AdaxesConfiguration.IAdaxesConfigurationQueries configurationQueries;

        public GetPermissionsRequestHandler(IDirectoryObjectRequestHandlerContext context, IAuthenticatedUserInfoProvider authUserProvider, AdaxesConfiguration.IAdaxesConfigurationQueries configurationQueries)
            : base(context)
        {
            ExceptionHelper.ThrowIfNull(authUserProvider, nameof(authUserProvider));
            ExceptionHelper.ThrowIfNull(configurationQueries, nameof(configurationQueries));

            this.authUserProvider = authUserProvider;
            this.configurationQueries = configurationQueries;
        }

        /// <summary>
        /// Looks up the object through the base class, then asks its allowed-operations provider.
        /// The result is PropertiesAllowedToModify as returned, without the host-app filtering that
        /// CreatePermissionModifyProperties applies.
        /// </summary>
        public async Task<string[]> Handle(GetPermissionsRequest<string[]> request, CancellationToken cancellationToken)
        {
            var directoryObj = await GetDirectoryObjectAsync(request.DirectoryObject);
            var allowedOps = await directoryObj.As<IDirectoryObjectAllowedOpsProvider>().GetAllowedOperations();
            return allowedOps.PropertiesAllowedToModify;
        }

        /// <summary>
        /// Adds one advanced-parameters entry when the host app allows the operation and at least
        /// one of the six capabilities is writable. Capabilities tied to several attributes need
        /// every name present; for example, with msRADIUSFramedIPAddress allowed but
        /// msRASSavedFramedIPAddress not, CanChangeStaticIP is false.
        /// </summary>
        private static void AddModifyUserAdvancedParams(List<OperationPermissionDto> result, IHostAppOperationsSettings hostAppSettings, HashSet<string> allowedProperties)
        {
            if (!hostAppSettings.ModifyUserAdvancedParams.IsAllowed)
            {
                return;
            }

            bool canChangeUserParameters = allowedProperties.Contains("userParameters");
            bool canChangeRemoteAccessPermission = allowedProperties.Contains("msNPAllowDialin");
            bool canChangeCallerId = allowedProperties.Contains("msNPCallingStationID") && allowedProperties.Contains("msNPSavedCallingStationID");
            bool canChangeCallbackOptions = allowedProperties.Contains("msRADIUSCallbackNumber") &&
                                            allowedProperties.Contains("msRASSavedCallbackNumber") &&
                                            allowedProperties.Contains("msRADIUSServiceType");
            bool canChangeStaticIP = allowedProperties.Contains("msRADIUSFramedIPAddress") && allowedProperties.Contains("msRASSavedFramedIPAddress");
            bool canChangeStaticRoutes = allowedProperties.Contains("msRADIUSFramedRoute") && allowedProperties.Contains("msRASSavedFramedRoute");

            // If no capability is writable, nothing is added, so the client sees no entry rather
            // than one with every flag false.
            if (canChangeUserParameters || canChangeRemoteAccessPermission || canChangeCallerId || canChangeCallbackOptions || canChangeStaticIP || canChangeStaticRoutes)
            {
                result.Add(new OperationPermissionUserAdvancedParamsDto
                {
                    CanChangeUserParameters = canChangeUserParameters,
                    CanChangeRemoteAccessPermission = canChangeRemoteAccessPermission,
                    CanChangeCallerId = canChangeCallerId,
                    CanChangeCallbackOptions = canChangeCallbackOptions,
                    CanChangeStaticIP = canChangeStaticIP,
                    CanChangeStaticRoutes = canChangeStaticRoutes
                });
            }
        }

        /// <summary>
        /// Adds a reset-password entry only when the host app allows it and the
        /// UserForceChangePassword extended right is granted; without that right nothing is added,
        /// even if the related properties are writable.
        /// </summary>
        private static void AddResetPasswordOperation(
            List<OperationPermissionDto> result,
            IHostAppOperationsSettings restrictor,
            HashSet<Guid> grantedExtendedRights,
            HashSet<string> allowedProperties)
        {
            if (!restrictor.ResetPassword.IsAllowed)
            {
                return;
            }

            if (grantedExtendedRights.Contains(ExtendedRights.UserForceChangePassword))
            {
                // Each option flag follows write access to a single attribute:
                // adm-CanNotChangePassword, userAccountControl and lockoutTime respectively.
                bool cannotChangePasswordAllowed = allowedProperties.Contains("adm-CanNotChangePassword");
                bool passwordNeverExpiresAllowed = allowedProperties.Contains("userAccountControl");
                bool unlockAccountAllowed = allowedProperties.Contains("lockoutTime");
                result.Add(new OperationPermissionResetPasswordDto
                {
                    CannotChangePasswordAllowed = cannotChangePasswordAllowed,
                    PasswordNeverExpiresAllowed = passwordNeverExpiresAllowed,
                    UnlockAccountAllowed = unlockAccountAllowed
                });
            }
        }

        /// <summary>
        /// Works out the caller's roles for an approval request and appends the approval operations
        /// those roles permit, plus approver management when any approver-defining property is
        /// writable.
        /// </summary>
        private async Task AddOperationsForApprovalRequests(
            AdaxesConfiguration.ApprovalRequests.IApprovalRequest approvalRequest,
            HashSet<string> allowedProperties,
            List<OperationPermissionDto> container)
        {
            // Every role starts as false and any exception while resolving roles is swallowed, so
            // a failure leaves the caller with no role-based operations.
            bool isApprover = false, isRequestor = false, isServiceAdmin = false;
            try
            {
                var authUserInfo = authUserProvider.GetAuthUserInfo();
                // A user without an object GUID gets no roles.
                if (authUserInfo.ObjectGuid != null)
                {
                    var authUser = authUserProvider.GetAuthUser();
                    isApprover = await approvalRequest.IsApproverAsync(authUser);
                    isServiceAdmin = authUserInfo.IsServiceAdministrator;
                    Guid? requestorGuid = approvalRequest.GetPropertyValue<Guid?>("adm-ApprovalRequestorGuid");
                    // Equals against a null requestor GUID is false, so when the property has no
                    // value the caller is not treated as the requestor.
                    isRequestor = authUserInfo.ObjectGuid.Value.Equals(requestorGuid);
                }
            }
            catch (Exception)
            {
            }

            // Service administrators may approve or deny even when they are not listed as
            // approvers.
            if (isApprover || isServiceAdmin)
            {
                container.Add(new OperationPermissionDto("approvalApprove"));
                container.Add(new OperationPermissionDto("approvalDeny"));
            }

            if (isRequestor)
            {
                container.Add(new OperationPermissionDto("approvalCancel"));
            }

            // For example, a requestor who is not an approver gets approvalCancel and
            // approvalResendNotifications, but not approve or deny.
            if (isRequestor || isApprover || isServiceAdmin)
            {
                container.Add(new OperationPermissionDto("approvalResendNotifications"));
            }

            // Independent of roles: write access to any one of these six approver-related
            // properties is enough to manage approvers.
            if (new[] { "adm-TrusteeApproversGuid", "adm-GroupApproversGuid", "adm-ManagerOfTrusteeIsApprover",
                "adm-OwnerOfRequestorOUIsApprover", "adm-ManagerOfTargetObjectIsApprover", "adm-OwnerOfTargetObjectOUIsApprover" }.Any(p => allowedProperties.Contains(p)))
            {
                container.Add(new OperationPermissionDto("approvalManageApprovers"));
            }
        }

        /// <summary>
        /// Builds the modify-properties entry. It filters the allowed names through the host-app
        /// modify settings for the object's class, removes names that do not apply to this object,
        /// adds the naming attribute when rename is allowed, and sets summary flags.
        /// </summary>
        private OperationPermissionModifyPropertiesDto? CreatePermissionModifyProperties(IDirectoryObject directoryObj, HashSet<string> allowedProperties, bool isRenameAllowed)
        {
            // Checked before rename handling, so an object with rename rights but no allowed
            // properties still yields null.
            if (allowedProperties.Count == 0)
            {
                return null;
            }

            string objClass = directoryObj.Class;
            // Case-insensitive, so the later Contains and Remove calls with fixed names match
            // however the source spelled them.
            var validatedAllowedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string property in allowedProperties)
            {
                if (Context.HostAppOperationsSettings.Modify.IsPropertyModificationAllowed(objClass, property))
                {
                    validatedAllowedProperties.Add(property);
                }
            }

            Daldalio.Adaxes.Directory.DirectoryType dirType = directoryObj.DirectoryType;

            if (StringComparer.OrdinalIgnoreCase.Equals(objClass, "group") && dirType == Daldalio.Adaxes.Directory.DirectoryType.AzureAD)
            {
                // For a synced AzureAD group that is not mail-enabled, editing the manager list is
                // withdrawn.
                if (validatedAllowedProperties.Contains("adm-ManagedByList") && directoryObj.GetPropertyValue<bool>("onPremisesSyncEnabled")
                    && !directoryObj.As<IExchangeRecipientOps>().IsMailEnabled)
                {
                    validatedAllowedProperties.Remove("adm-ManagedByList");
                }

                if (validatedAllowedProperties.Contains("mail"))
                {
                    var groupType = directoryObj.GetPropertyValue<Interop.Adsi.AzureADGroupType>("adm-AzureGroupType");
                    // mail is kept only for unsynced Distribution or MailEnabledSecurity groups;
                    // for example, a synced distribution group, or an unsynced group of any other
                    // type, loses it.
                    if (directoryObj.GetPropertyValue<bool>("onPremisesSyncEnabled") ||
                        ((groupType != Interop.Adsi.AzureADGroupType.Distribution) &&
                        (groupType != Interop.Adsi.AzureADGroupType.MailEnabledSecurity)))
                    {
                        validatedAllowedProperties.Remove("mail");
                    }
                }
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(objClass, "user") && dirType == Daldalio.Adaxes.Directory.DirectoryType.AzureAD)
            {
                // For AzureAD users, mail is removed when the account is synced.
                if (validatedAllowedProperties.Contains("mail") && directoryObj.GetPropertyValue<bool>("onPremisesSyncEnabled"))
                {
                    validatedAllowedProperties.Remove("mail");
                }
            }

            if (isRenameAllowed)
            {
                // Rename is expressed as write access to the class's RDN attribute. It is added
                // after the host-app filter, so those settings do not remove it.
                ObjectClass objectClass = Context.SchemaOps.GetObjectClass(objClass, false);
                validatedAllowedProperties.Add(objectClass.RdnAttribute.ItemName);
            }

            // The deletion-protection property is dropped when the object's system flags already
            // include DisallowDelete.
            if (validatedAllowedProperties.Contains("adm-ProtectedFromDeletion") && (directoryObj.GetSystemFlags() & Adaxes.Directory.ServerInfo.NtdsSystemFlags.DisallowDelete) != Adaxes.Directory.ServerInfo.NtdsSystemFlags.None)
            {
                validatedAllowedProperties.Remove("adm-ProtectedFromDeletion");
            }

            // The collection expression copies the filtered set into an array.
            string[] allowedPropsArray = [.. validatedAllowedProperties];

            // These summary flags read the unfiltered allowedProperties, so a flag can be true
            // even when the same name was dropped from the array above.
            return new OperationPermissionModifyPropertiesDto(allowedPropsArray)
            {
                UserPhoto = allowedProperties.Contains(Context.HostAppOperationsSettings.UserImageProperty),
                AccountEnableDisable = allowedProperties.Contains("userAccountControl"),
                AccountUnlock = allowedProperties.Contains("lockoutTime"),
                GroupRunRuleBasedUpdate = allowedProperties.Contains("adm-GroupMembershipUpdateNow")
            };
        }

        /// <summary>
        /// Asks the backend root DSE for allowed operations aggregated across object types. When
        /// the host app limits readable types, the lookup covers those types plus group; otherwise
        /// null is passed on.
        /// </summary>
        private Directory.IAggregateAllowedOperations GetAggregateAllowedOperations()
        {
            HashSet<string>? lookupObjectTypes = null;
            string[]? readableTypes = Context.HostAppOperationsSettings.GetReadableObjectTypes();

            if (readableTypes != null)
            {
                lookupObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                lookupObjectTypes.UnionWith(readableTypes);
                // group is always added; for example, readable types user and computer become
                // user, computer and group, and a set that already has group keeps a single copy.
                lookupObjectTypes.Add("group");
            }

            return Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse).As<IAggregateAllowedOperationsProvider>()
                .GetAggregateAllowedOperations(lookupObjectTypes != null ? [.. lookupObjectTypes] : null);
        }
    }
}
