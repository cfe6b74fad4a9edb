/*
 * Builds the actions and action groups that the signed-in user may see in the web interface, as
 * the MediatR handler for an empty request that returns ActionsSettingsDto. Handle stores the
 * authenticated user, then walks the enabled actions of the top-level list and of enabled groups
 * to gather the directory object references they point at. It resolves them with a single
 * ResolveAll call and only then filters the actions. The visibility checks read resolved
 * references back through TryGet, so the collect and resolve steps must come first. Each action
 * must pass access control and then a type-specific check that combines selection visibility,
 * schema directory types, Exchange organization types and the backend's aggregate allowed
 * operations.
 */
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.App.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Configuration.Api
{
    /// <summary>
    /// Registered under the MediatR handler interface so the mediator can find it for
    /// GetEmptyRequest&lt;ActionsSettingsDto&gt;.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<ActionsSettingsDto>, ActionsSettingsDto>))]
    public class GetActionsSettingsRequestHandler : IRequestHandler<GetEmptyRequest<ActionsSettingsDto>, ActionsSettingsDto>
    {
        /// <summary>
        /// Held as the base type and cast to WebInterfaceConfiguration where Actions or Operations
        /// are read. That cast throws InvalidCastException for any other subclass.
        /// </summary>
        private readonly WebInterfaceConfigurationBase configuration;
        private readonly IDirectoryObjectProvider directoryObjectProvider;
        private readonly IHostAppOperationsSettings hostAppSettings;
        private readonly IAccessControlChecker accessControlChecker;
        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
        private readonly ITopLevelDirectoryObjectProvider topLevelObjectsProvider;
        private readonly IManagedDomainsUtils managedDomainsUtils;
        private readonly IDirectorySchemaOps schemaOps;
        /// <summary>
        /// Owned by this handler and built in the constructor around the injected resolver.
        /// References added during collection stay in it for as long as the instance lives.
        /// </summary>
        private readonly DirectoryObjectRefBulkResolver objectRefResolver;

        /// <summary>
        /// Lazily filled caches for this handler instance. Each is computed on first use through
        /// its property or getter and then reused by every later check, including later Handle
        /// calls on the same instance.
        /// </summary>
        private IDirectoryObject backendRootDse;
        private bool? hasTenants;
        private DirectoryTypes? defaultDirectoryTypes;
        private ExchangeOrgTypes? exchangeOrganizationTypes;
        private IAggregateAllowedOperations aggregateAllowedOps;
        /// <summary>
        /// Set at the start of Handle. The CurrentUser branches read it for the user's DN and
        /// domain name, so it must be assigned before collection and filtering.
        /// </summary>
        private AuthenticatedUserAccountInfo authUserInfo;


        public GetActionsSettingsRequestHandler(
            WebInterfaceConfigurationBase configuration,
            IDirectoryObjectProvider directoryObjectProvider,
            IHostAppOperationsSettings hostAppSettings,
            IAccessControlChecker accessControlChecker,
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            ITopLevelDirectoryObjectProvider topLevelObjectsProvider,
            IManagedDomainsUtils managedDomainsUtils,
            IDirectorySchemaOps schemaOps,
            IDirectoryObjectReferenceResolver objectRefResolver)
        {
            this.configuration = configuration;
            this.directoryObjectProvider = directoryObjectProvider;
            this.hostAppSettings = hostAppSettings;
            this.accessControlChecker = accessControlChecker;
            this.authUserInfoProvider = authUserInfoProvider;
            this.topLevelObjectsProvider = topLevelObjectsProvider;
            this.managedDomainsUtils = managedDomainsUtils;
            this.schemaOps = schemaOps;
            // Wraps the injected single-reference resolver so that references can be queued with
            // Add, resolved together with ResolveAll and then looked up with TryGet.
            this.objectRefResolver = new DirectoryObjectRefBulkResolver(objectRefResolver);
        }


        public Task<ActionsSettingsDto> Handle(GetEmptyRequest<ActionsSettingsDto> request, CancellationToken cancellationToken)
        {
            // Must come first, because CollectObjectRefsToResolve reads authUserInfo.ObjectDN for
            // CurrentUser selections.
            authUserInfo = authUserInfoProvider.GetAuthUserInfo();
            
            var src = ((WebInterfaceConfiguration)configuration).Actions;
            // Queues every reference that the later visibility checks will look up. A reference
            // that is never queued can't be found by TryGet, so its action would be treated as not
            // visible.
            CollectObjectRefsToResolve(src);
            // Resolves all queued references in one pass. After this, FilterActions and
            // GetDirectoryTypes only read results and never add to the resolver.
            objectRefResolver.ResolveAll(new CreateDirectoryObjectDtoParameters());

            // Ungrouped actions are filtered in the same way as group members, but they are kept
            // as a flat list.
            var actions = FilterActions(src.Actions);
            var groups = new List<ActionGroupDto>(src.Groups.Length);
            foreach (var srcGroup in src.Groups)
            {
                // Disabled groups are dropped without being evaluated, which matches the
                // collection step that also skips them.
                if (!srcGroup.Enabled)
                    continue;
                var groupActions = FilterActions(srcGroup.Actions);
                // A group whose actions are all filtered out is omitted rather than sent empty.
                // For example, a group of two actions where both fail access control does not
                // appear.
                if (groupActions.Count == 0)
                    continue;
                // Every group that gets here is enabled, so Enabled is set to true directly.
                groups.Add(new ActionGroupDto
                {
                    Enabled = true,
                    DisplayName = srcGroup.DisplayName,
                    Actions = groupActions.ToArray(),
                });
            }
            var actionsDto = new ActionsSettingsDto
            {
                Actions = actions.ToArray(),
                Groups = groups.ToArray(),
                ApprovalsSettings = src.ApprovalsSettings,
            };
            // The work is synchronous, so the result is wrapped in an already completed task and
            // the cancellation token is never checked.
            return Task.FromResult(actionsDto);
        }


        private IDirectoryObject BackendRootDse =>
            backendRootDse ??= directoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);

        /// <summary>
        /// Requests the allowed operations for the object types that the host settings report as
        /// readable. The result is cached, so all visibility checks in the instance share one
        /// backend answer.
        /// </summary>
        private IAggregateAllowedOperations AggregateAllowedOps =>
            aggregateAllowedOps ??=
                BackendRootDse.As<IAggregateAllowedOperationsProvider>().GetAggregateAllowedOperations(
                    hostAppSettings.GetReadableObjectTypes());

        /// <summary>
        /// True when the default domain reports Microsoft 365 tenants. The value is computed once
        /// and then cached.
        /// </summary>
        private bool HasTenants
        {
            get
            {
                if (!hasTenants.HasValue)
                {
                    try
                    {
                        var localDomain = directoryObjectProvider.GetWellKnownObject<IM365Container>(
                            WellKnownDirectoryObject.DefaultDomain);
                        hasTenants = localDomain.HasTenants();
                    }
                    catch (Exception)
                    {
                        // Any failure while reading the default domain is treated as having
                        // tenants and is cached too. As a result, a failing lookup never hides the
                        // Microsoft 365 action on its own.
                        hasTenants = true;
                    }
                }

                return hasTenants.Value;
            }
        }

        /// <summary>
        /// Gives the directory types that a location selection can reach. A forced default
        /// container uses only that container's type. Otherwise enabled root containers are used,
        /// and when roots are disabled the null value means all top-level objects.
        /// </summary>
        private DirectoryTypes GetDirectoryTypes(LocationSelectionDto selection)
        {
            if (selection.DefaultContainerEnabled && selection.DefaultContainerForceUse)
            {
                return GetDirectoryTypes(new[]
                {
                    selection.DefaultContainer,
                });
            }

            var roots = selection.RootContainersEnabled ? selection.RootContainers : null;
            return GetDirectoryTypes(roots);
        }
        
        /// <summary>
        /// Gives the directory types that a target-object selection can reach.
        /// </summary>
        private DirectoryTypes GetDirectoryTypes(TargetObjectSelectionDto selection)
        {
            switch (selection.Type)
            {
                case TargetObjectSelectionType.Select:
                    {
                        var roots = selection.RootContainersEnabled ? selection.RootContainers : null;
                        return GetDirectoryTypes(roots);
                    }
                case TargetObjectSelectionType.CurrentUser:
                    {
                        // A user without a domain name, or with a domain that managedDomainsUtils
                        // doesn't return, yields 0. With 0, schema and OnPremise checks fail for
                        // this selection.
                        string domainName = authUserInfo.DomainName;
                        if (string.IsNullOrEmpty(domainName))
                            return 0;
                        var managedDomain = managedDomainsUtils.GetDomain(domainName);
                        if (managedDomain == null)
                            return 0;
                        // Casts the managed domain's type value straight to the DirectoryTypes
                        // flags.
                        return (DirectoryTypes)managedDomain.DomainType;
                    }
                case TargetObjectSelectionType.Specific:
                    return GetDirectoryTypes(new[]
                    {
                        selection.SpecificObject,
                    });
                // Any other selection type falls back to the cached top-level directory types.
                default:
                    return GetDirectoryTypes((DirectoryRootDto[])null);
            }
        }

        /// <summary>
        /// Null and empty mean different things here. Null stands for all top-level objects, while
        /// an empty array takes the reference path and yields 0, because no containers contribute.
        /// </summary>
        private DirectoryTypes GetDirectoryTypes(DirectoryRootDto[] customRoots = null)
        {
            if (customRoots == null)
            {
                return GetTopLevelObjectDirectoryTypes();
            }
            return GetDirectoryTypes(Array.ConvertAll(customRoots, x => x.Container));
        }

        /// <summary>
        /// ORs together the directory types of the references that were resolved, and silently
        /// skips those that weren't. For example, one resolved OnPremise container and one
        /// unresolved AzureAD container give just OnPremise.
        /// </summary>
        private DirectoryTypes GetDirectoryTypes(DirectoryObjectReferenceDto[] objRefs)
        {
            DirectoryTypes result = 0;
            foreach (var objRef in objRefs)
            {
                if (objectRefResolver.TryGet(objRef, out var objDto))
                {
                    result |= (DirectoryTypes)objDto.DirectoryType;
                }
            }
            return result;
        }

        private DirectoryTypes GetTopLevelObjectDirectoryTypes()
        {
            // Cached after the first call, so repeated null-root lookups do not go back to the
            // top-level provider.
            return defaultDirectoryTypes ??= topLevelObjectsProvider.GetDirectoryTypes();
        }

        private ExchangeOrgTypes ExchangeOrganizationTypes =>
            exchangeOrganizationTypes ??= GetExchangeOrganizationTypes();

        /// <summary>
        /// ORs the Exchange organization types available across managed OnPremise and AzureAD
        /// domains. The result is None when no domain reports any, and it is cached through
        /// ExchangeOrganizationTypes.
        /// </summary>
        private ExchangeOrgTypes GetExchangeOrganizationTypes()
        {
            var result = ExchangeOrgTypes.None;
            var managedDomains = managedDomainsUtils.GetDomains(DirectoryTypes.OnPremise | DirectoryTypes.AzureAD, true);
            foreach (var domain in managedDomains)
            {
                result |= domain.AvailableExchangeOrganizationTypes;
            }
            return result;
        }

        private void CollectObjectRefsToResolve(ActionsSettingsDto settings)
        {
            CollectObjectRefsToResolve(settings.Actions);
            // Only enabled groups are walked, which mirrors the skip in Handle.
            foreach (var group in settings.Groups)
            {
                if (!group.Enabled)
                    continue;
                CollectObjectRefsToResolve(group.Actions);
            }
        }

        private void CollectObjectRefsToResolve(ActionDtoBase[] actions)
        {
            // A missing action array adds nothing.
            if (actions == null)
                return;
            foreach (var action in actions)
            {
                // Disabled actions are never filtered later, so their references are not queued.
                if (!action.Enabled)
                    continue;
                CollectObjectRefsToResolve(action);
            }
        }

        private void CollectObjectRefsToResolve(ActionDtoBase action)
        {
            // The first matching case wins, so an action that derives from
            // TargetObjectActionDtoBase never reaches the CreateObjectActionDto or
            // ManageGroupMembersActionDto cases.
            switch (action)
            {
                case TargetObjectActionDtoBase targetObjectAction:
                    {
                        // The target selection is queued for every target-object action before the
                        // more specific subtypes add their own references.
                        CollectObjectRefsToResolve(targetObjectAction.ObjectSelection);
                        {
                            if (action is TargetObjectContainerActionDtoBase targetObjectContainerAction)
                            {
                                CollectObjectRefsToResolve(targetObjectContainerAction.LocationSelection);
                                // Returns early, so a container action does not also take the
                                // group-selection check below.
                                return;
                            }
                        }

                        if (action is TargetObjectGroupActionDtoBase targetObjectGroupAction)
                        {
                            CollectObjectRefsToResolve(targetObjectGroupAction.GroupSelection);
                        }
                        break;
                    }
                case CreateObjectActionDto createObjectAction:
                    CollectObjectRefsToResolve(createObjectAction.LocationSelection);
                    break;

                case ManageGroupMembersActionDto manageGroupAction:
                    CollectObjectRefsToResolve(manageGroupAction.GroupSelection);
                    break;
            }
        }

        private void CollectObjectRefsToResolve(TargetObjectSelectionDto selection)
        {
            if (selection == null)
                return;
            switch (selection.Type)
            {
                case TargetObjectSelectionType.Select:
                    CollectObjectRefsToResolve(
                        selection.RootContainersEnabled,
                        selection.RootContainers);
                    break;

                case TargetObjectSelectionType.CurrentUser:
                    {
                        // Queues the user's own object by DN, so that the CurrentUser visibility
                        // check later finds it resolved. When the user has no DN, nothing is added
                        // and that check returns false.
                        string userDn = authUserInfo.ObjectDN;
                        if (userDn != null)
                        {
                            var objRef = new ConcreteDirectoryObjectReferenceDto(new DNDirectoryObjectKey(userDn));
                            AddObjectRefToResolve(objRef);
                        }
                        break;
                    }

                case TargetObjectSelectionType.Specific:
                    AddObjectRefToResolve(selection.SpecificObject);
                    break;
            }
        }

        private void CollectObjectRefsToResolve(LocationSelectionDto selection)
        {
            if (selection == null)
                return;
            // Must match the rule in DetermineIsVisible(LocationSelectionDto). A forced default
            // container is the only reference needed, and root containers are ignored in that
            // case.
            if (selection.DefaultContainerEnabled && selection.DefaultContainerForceUse)
            {
                AddObjectRefToResolve(selection.DefaultContainer);
            }
            else
            {
                CollectObjectRefsToResolve(selection.RootContainersEnabled, selection.RootContainers);
            }
        }

        private void CollectObjectRefsToResolve(TargetGroupSelectionDto selection)
        {
            if (selection == null)
                return;
            switch (selection.Type)
            {
                case TargetGroupSelectionType.Select:
                    CollectObjectRefsToResolve(
                        selection.RootContainersEnabled,
                        selection.RootContainers);
                    break;

                case TargetGroupSelectionType.Specific:
                    AddObjectRefToResolve(selection.SpecificGroup);
                    break;
            }
        }

        /// <summary>
        /// Queues root containers only when they are enabled. When roots are disabled, visibility
        /// depends on browsable top-level objects and needs no references.
        /// </summary>
        private void CollectObjectRefsToResolve(bool enabled, DirectoryRootDto[] roots)
        {
            if (!enabled || (roots == null))
                return;
            foreach (var root in roots)
            {
                AddObjectRefToResolve(root.Container);
            }
        }

        /// <summary>
        /// Null references are skipped here, and the matching DetermineIsVisible overload treats a
        /// null reference as not visible.
        /// </summary>
        private void AddObjectRefToResolve(DirectoryObjectReferenceDto objRef)
        {
            if (objRef == null)
                return;
            objectRefResolver.Add(objRef);
        }

        /// <summary>
        /// Keeps the enabled actions that pass DetermineIsVisible, in their original order, and
        /// reuses the same action objects instead of copying them.
        /// </summary>
        private List<ActionDtoBase> FilterActions(IList<ActionDtoBase> source)
        {
            var result = new List<ActionDtoBase>(source.Count);
            foreach (var action in source)
            {
                if (!action.Enabled)
                    continue;
                bool visible = DetermineIsVisible(action);
                if (visible)
                {
                    result.Add(action);
                }
            }
            return result;
        }

        /// <summary>
        /// Access control is checked first for every action type. After that, the type-specific
        /// check runs, and any ActionType without a case here is shown.
        /// </summary>
        private bool DetermineIsVisible(ActionDtoBase action)
        {
            var accessControlSettings =
                new SettingsWithReferencedObjects<AccessControlSettingsDto>(action.AccessControl, configuration.ReferencedObjects);
            if (!accessControlChecker.IsAccessAllowed(authUserInfo, accessControlSettings))
                return false;

            // Each case casts to the class that its Type implies. An action whose Type doesn't
            // match its class throws InvalidCastException.
            switch (action.Type)
            {
                case ActionType.Create:
                    {
                        var createObjectAction = (CreateObjectActionDto)action;
                        return DetermineIsVisible(createObjectAction);
                    }
                case ActionType.Modify:
                    {
                        var modifyObjectAction = (ModifyObjectActionDto)action;
                        return DetermineIsVisible(modifyObjectAction);
                    }
                case ActionType.Copy:
                    {
                        var copyObjectAction = (CopyObjectActionDto)action;
                        return DetermineIsVisible(copyObjectAction);
                    }
                case ActionType.View:
                    {
                        var viewObjectAction = (ViewObjectActionDto)action;
                        return DetermineIsVisible(viewObjectAction);
                    }
                case ActionType.ResetPassword:
                    // ResetPassword needs only a visible target selection plus the right to force
                    // a password change.
                    if (!DetermineIsVisible((TargetObjectActionDtoBase)action))
                        return false;
                    return AggregateAllowedOps.CanExtendedRightOperationBeExecuted(
                        ExtendedRights.UserForceChangePassword);
                case ActionType.ChangePassword:
                    // ChangePassword ignores the action's own selection and is hidden unless the
                    // top-level directory types include OnPremise.
                    if (((GetDirectoryTypes((DirectoryRootDto[])null) & DirectoryTypes.OnPremise) == 0))
                        return false;
                    return AggregateAllowedOps.CanExtendedRightOperationBeExecuted(
                        ExtendedRights.UserChangePassword);
                case ActionType.EnableAccount:
                case ActionType.DisableAccount:
                    // Enable and disable share one rule: the target must be visible and
                    // userAccountControl must be modifiable on at least one possible object type.
                    if (!DetermineIsVisible((TargetObjectActionDtoBase)action))
                        return false;
                    return IsChangedAccountStatusActionAllowed((TargetObjectActionDtoBase)action);
                case ActionType.UnlockAccount:
                    return DetermineIsVisible((UnlockAccountActionDto)action);
                case ActionType.Move:
                    return DetermineIsVisible((MoveObjectActionDto)action);
                case ActionType.AddGroupMember:
                case ActionType.RemoveGroupMember:
                    return DetermineIsVisible((TargetObjectGroupActionDtoBase)action);
                case ActionType.ManageGroupMembers:
                    return DetermineIsVisible((ManageGroupMembersActionDto)action);
                case ActionType.Delete:
                    return DetermineIsVisible((DeleteObjectActionDto)action);
                case ActionType.CreateExchangeMailbox:
                    return DetermineIsVisible((CreateExchangeMailboxActionDto)action);
                case ActionType.EditExchangeProperties:
                    return DetermineIsVisible((ModifyExchangePropertiesActionDto)action);
                case ActionType.MoveExchangeMailbox:
                    return DetermineIsVisible((MoveExchangeMailboxActionDto)action);
                case ActionType.EditMicrosoft365Properties:
                    return DetermineIsVisible((ModifyM365PropertiesActionDto)action);
                case ActionType.SendSms:
                    return DetermineIsVisible((SendSmsActionDto)action);
                case ActionType.CustomCommand:
                    return DetermineIsVisible((CustomCommandActionDto)action);
                case ActionType.RestoreDeletedObject:
                    return DetermineIsVisible((RestoreDeletedObjectActionDto)action);
                case ActionType.ConvertMailbox:
                    return DetermineIsVisible((ConvertMailboxActionDto)action);
                case ActionType.ResetMfa:
                    return DetermineIsVisible((ResetMfaActionDto)action);
            }
            return true;
        }

        private bool DetermineIsVisible(ResetMfaActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            return AggregateAllowedOps.CanExtendedRightOperationBeExecuted(
                ExtendedRights.ResetMultifactorAuthentication);
        }

        /// <summary>
        /// A create action needs a visible location, an object class whose directory type overlaps
        /// the location's directory types, and permission to create that type.
        /// </summary>
        private bool DetermineIsVisible(CreateObjectActionDto action)
        {
            if (!DetermineIsVisible(action.LocationSelection))
                return false;
            var directoryTypes = GetDirectoryTypes(action.LocationSelection);
            if (!IsObjectTypeInSchema(action.ObjectType, directoryTypes))
                return false;
            return AggregateAllowedOps.CanObjectOfTypeBeCreated(action.ObjectType);
        }

        private bool DetermineIsVisible(ModifyObjectActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            var directoryTypes = GetDirectoryTypes(action.ObjectSelection);
            if (!IsObjectTypeInSchema(action.ObjectType, directoryTypes))
                return false;
            return AggregateAllowedOps.CanPropertyOfObjectTypeBeModified(action.ObjectType, null);
        }

        /// <summary>
        /// A copy action needs both the source selection and the destination location to be
        /// visible, and the object class must exist in the directory types of each side.
        /// </summary>
        private bool DetermineIsVisible(CopyObjectActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            if (!DetermineIsVisible(action.LocationSelection))
                return false;
            var selectedDirectoryTypes = GetDirectoryTypes(action.ObjectSelection);
            var destinationDirectoryTypes = GetDirectoryTypes(action.LocationSelection);
            if (!IsObjectTypeInSchema(action.ObjectType, selectedDirectoryTypes) ||
                !IsObjectTypeInSchema(action.ObjectType, destinationDirectoryTypes))
            {
                return false;
            }
            return AggregateAllowedOps.CanObjectOfTypeBeCreated(action.ObjectType);
        }

        /// <summary>
        /// Unlike create and modify, view asks for no allowed operation, so only access control,
        /// selection visibility and the schema decide it.
        /// </summary>
        private bool DetermineIsVisible(ViewObjectActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            var directoryTypes = GetDirectoryTypes(action.ObjectSelection);
            if (!IsObjectTypeInSchema(action.ObjectType, directoryTypes))
                return false;
            return true;
        }

        /// <summary>
        /// When the selection does not narrow the possible object types (null), the action is shown
        /// if any object can be moved. Otherwise, one movable type among the candidates is enough.
        /// </summary>
        private bool DetermineIsVisible(MoveObjectActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            if (!DetermineIsVisible(action.LocationSelection))
                return false;
            var possibleObjectTypes = GetPossibleObjectTypes(action.ObjectSelection, null);
            if (possibleObjectTypes == null)
                return AggregateAllowedOps.CanAnyObjectBeMoved();
            foreach (var objectType in possibleObjectTypes)
            {
                if (AggregateAllowedOps.CanObjectOfTypeBeMoved(objectType))
                {
                    return true;
                }
            }

            return false;
        }

        private bool DetermineIsVisible(TargetObjectGroupActionDtoBase action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            if (!DetermineIsVisible(action.GroupSelection))
                return false;
            // Adding and removing members both depend on whether the member property of group
            // objects may be modified.
            return IsPropertyModificationAllowed(new[] { "group" }, "member");
        }
        
        /// <summary>
        /// Only the group selection is checked here, because this action has no separate target
        /// object.
        /// </summary>
        private bool DetermineIsVisible(ManageGroupMembersActionDto action)
        {
            if (!DetermineIsVisible(action.GroupSelection))
                return false;
            return IsPropertyModificationAllowed(new[] { "group" }, "member");
        }

        /// <summary>
        /// Mirrors the target-object case for group selections. A Select type uses root containers,
        /// a Specific type uses the chosen group, and any other type is not visible.
        /// </summary>
        private bool DetermineIsVisible(TargetGroupSelectionDto selection)
        {
            switch (selection.Type)
            {
                case TargetGroupSelectionType.Select:
                    return DetermineIsVisible(
                        selection.RootContainersEnabled,
                        selection.RootContainers);

                case TargetGroupSelectionType.Specific:
                    return DetermineIsVisible(selection.SpecificGroup);
            }
            return false;
        }

        private bool DetermineIsVisible(UnlockAccountActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            // Unlocking is offered only when the selection reaches OnPremise directories. For
            // example, a selection whose resolved roots are all AzureAD gives 0 here and hides the
            // action.
            if (((GetDirectoryTypes(action.ObjectSelection) & DirectoryTypes.OnPremise) == 0))
                return false;
            // Falls back to user and inetOrgPerson when the selection does not narrow the types,
            // and needs lockoutTime to be modifiable on at least one of them.
            return IsPropertyModificationAllowed(
                GetPossibleObjectTypes(action.ObjectSelection, new[] { "user", "inetOrgPerson" }),
                "lockoutTime");
        }

        /// <summary>
        /// Follows the same pattern as move: with no narrowed types, any deletable object is
        /// enough, and otherwise one deletable candidate type is enough.
        /// </summary>
        private bool DetermineIsVisible(DeleteObjectActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            var possibleObjectTypes = GetPossibleObjectTypes(action.ObjectSelection, null);
            if (possibleObjectTypes == null)
                return AggregateAllowedOps.CanAnyObjectBeDeleted();
            foreach (var objectType in possibleObjectTypes)
            {
                if (AggregateAllowedOps.CanObjectOfTypeBeDeleted(objectType))
                {
                    return true;
                }
            }
            return false;
        }

        private bool DetermineIsVisible(CreateExchangeMailboxActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            // Mailbox creation needs an on-premises Exchange organization in at least one managed
            // domain.
            if (((ExchangeOrganizationTypes & ExchangeOrgTypes.OnPremise) == 0))
                return false;
            return AggregateAllowedOps.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX);
        }

        private bool DetermineIsVisible(ConvertMailboxActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;

            // Any Exchange organization type is enough for conversion. Only None hides the action.
            if (ExchangeOrganizationTypes == ExchangeOrgTypes.None)
            {
                return false;
            }

            // Per-action customized settings take precedence. Otherwise the settings of the first
            // ConvertMailbox operation in the configuration are used, and First throws
            // InvalidOperationException if there is none.
            var settings = action.SettingsCustomization.OverrideDefaults
                ? action.SettingsCustomization.CustomizedValue
                : ((ConvertMailboxOperationDto)((WebInterfaceConfiguration)configuration).Operations.Operations.First(
                    o => o.Type == OperationType.ConvertMailbox)).Settings;

            // AllTypes tries every ConvertMailboxType value. A null SpecificTypes becomes an empty
            // array, so the loop never runs and the action is hidden.
            var targetMailboxTypes = settings.AllTypes
                ? Enum.GetValues(typeof(ConvertMailboxType)).Cast<ConvertMailboxType>().ToArray()
                : settings.SpecificTypes ?? Array.Empty<ConvertMailboxType>();

            foreach (var targetMailboxType in targetMailboxTypes)
            {
                if (AggregateAllowedOps.CanConvertMailbox(targetMailboxType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Used where an action needs nothing beyond a visible target selection, such as reset
        /// password and the enable or disable account checks.
        /// </summary>
        private bool DetermineIsVisible(TargetObjectActionDtoBase action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            return true;
        }

        private bool DetermineIsVisible(ModifyM365PropertiesActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;

            // O365AccountBlocked, O365AccountLicenses, O365AccountLocation
            var attributes = new[]
            {
                "adm-O365AccountBlocked",
                "adm-O365AccountLicenses",
                "adm-O365AccountLocation",
            };
            var objectTypes = new[]
            {
                "user",
                "inetOrgPerson",
            };
            // One modifiable Microsoft 365 attribute on user or inetOrgPerson is enough. Tenant
            // presence is checked only after that, so HasTenants is not evaluated when no
            // attribute can be modified.
            bool anyIsAllowed = false;
            foreach (var attribute in attributes)
            {
                if (IsPropertyModificationAllowed(objectTypes, attribute))
                {
                    anyIsAllowed = true;
                    break;
                }
            }
            if (!anyIsAllowed)
                return false;
            
            return HasTenants;
        }

        private bool DetermineIsVisible(ModifyExchangePropertiesActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;

            // Each recipient type chooses which Exchange organization types count. Mail-enabled
            // contacts also restrict the search to OnPremise domains only.
            ExchangeOrgTypes orgTypes;
            var forestTypes = DirectoryTypes.OnPremise | DirectoryTypes.AzureAD;
            switch (action.RecipientType)
            {                   
                case ExchangePropertiesRecipientType.UserMailbox:
                    orgTypes = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.Online | ExchangeOrgTypes.External;
                    break;
                case ExchangePropertiesRecipientType.MailEnabledUser:
                    orgTypes = ExchangeOrgTypes.OnPremise;
                    break;
                case ExchangePropertiesRecipientType.MailEnabledContact:
                    orgTypes = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.External;
                    forestTypes = DirectoryTypes.OnPremise;
                    break;
                default:
                    orgTypes = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.External;
                    break;
            }

            // Unlike ExchangeOrganizationTypes, this queries the managed domains on every call,
            // because the set of domains depends on the recipient type. For example, for
            // MailEnabledUser a domain that reports only Online does not match.
            var managedDomains = managedDomainsUtils.GetDomains(forestTypes, true);
            bool conditionSatisfied = false;
            foreach (var domain in managedDomains)
            {
                if ((domain.AvailableExchangeOrganizationTypes & orgTypes) != 0)
                {
                    conditionSatisfied = true;
                    break;
                }
            }
            if (!conditionSatisfied)
                return false;

            return AggregateAllowedOps.CanAnyExchangePropertyBeModified();
        }

        private bool DetermineIsVisible(MoveExchangeMailboxActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;

            // A mailbox move needs either an on-premises or an online Exchange organization.
            var targetOrgTypes = ExchangeOrgTypes.OnPremise | ExchangeOrgTypes.Online;
            if ((ExchangeOrganizationTypes & targetOrgTypes) == 0)
                return false;

            return AggregateAllowedOps.CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
        }

        private bool DetermineIsVisible(SendSmsActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            // The extended right is checked before the backend SMS settings query, so that query
            // runs only for users who hold the right.
            if (!AggregateAllowedOps.CanExtendedRightOperationBeExecuted(
                ExtendedRights.SendSms))
                return false;
            var sendSmsOps = BackendRootDse.As<ISendSmsOps>();
            if (!sendSmsOps.IsSmsSettingsConfigured())
                return false;
            return true;
        }

        private bool DetermineIsVisible(CustomCommandActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            // Holding the right to run all custom commands is enough. Otherwise the right for this
            // action's specific command id is required.
            return AggregateAllowedOps.CanExtendedRightOperationBeExecuted(ExtendedRights.ExecuteAllCustomCommands) ||
                   AggregateAllowedOps.CanExtendedRightOperationBeExecuted(action.CustomCommandId);
        }

        /// <summary>
        /// Follows the same pattern as move and delete, using the restore permissions.
        /// </summary>
        private bool DetermineIsVisible(RestoreDeletedObjectActionDto action)
        {
            if (!DetermineIsVisible(action.ObjectSelection))
                return false;
            var possibleObjectTypes = GetPossibleObjectTypes(action.ObjectSelection, null);
            if (possibleObjectTypes == null)
                return AggregateAllowedOps.CanAnyObjectBeRestored();
            foreach (var objectType in possibleObjectTypes)
            {
                if (AggregateAllowedOps.CanObjectOfTypeBeRestored(objectType))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// True as soon as one object type allows the property to be modified. Every caller passes
        /// a non-null list, either directly or through a non-null fallback given to
        /// GetPossibleObjectTypes.
        /// </summary>
        private bool IsPropertyModificationAllowed(IList<string> objectTypes, string propertyName)
        {
            foreach (var objType in objectTypes)
            {
                if (AggregateAllowedOps.CanPropertyOfObjectTypeBeModified(objType, propertyName))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Narrows the object types an action can hit. CurrentUser always gives user and
        /// inetOrgPerson, a resolved Specific object gives its own type, and criteria settings with
        /// listed types give those types. Every other case returns the caller's fallback, which can
        /// be null.
        /// </summary>
        private IList<string> GetPossibleObjectTypes(TargetObjectSelectionDto targetObjectSelection, string[] allPossibleObjectTypes)
        {
            if (targetObjectSelection.Type == TargetObjectSelectionType.CurrentUser)
            {
                return new[]
                {
                    "user",
                    "inetOrgPerson",
                };
            }
            else if (targetObjectSelection.Type == TargetObjectSelectionType.Specific)
            {
                if (targetObjectSelection.SpecificObject == null)
                {
                    return allPossibleObjectTypes;
                }
                if (objectRefResolver.TryGet(targetObjectSelection.SpecificObject, out var objDto))
                {
                    return new[]
                    {
                        objDto.ObjectType
                    };
                }
                return allPossibleObjectTypes;
            }
            else
            {
                // Reached for Select and any other selection type. An empty or missing criteria
                // type list counts as no narrowing.
                if (targetObjectSelection.CriteriaSettings?.Specific?.ObjectTypes?.Length > 0)
                {
                    return targetObjectSelection.CriteriaSettings.Specific.ObjectTypes
                        .Select(objectTypeSettings => objectTypeSettings.Type).ToList();
                }

                return allPossibleObjectTypes;
            }
        }
        
        private bool DetermineIsVisible(TargetObjectSelectionDto selection)
        {
            // A Select type is visible through its root containers, and CurrentUser and Specific
            // are visible only when their reference resolved. Any other type is not visible.
            switch (selection.Type)
            {
                case TargetObjectSelectionType.Select:
                    return DetermineIsVisible(
                        selection.RootContainersEnabled,
                        selection.RootContainers);

                case TargetObjectSelectionType.CurrentUser:
                    {
                        // Builds the reference from the user's DN in the same way as during
                        // collection, so that the lookup mirrors what was queued.
                        string userDn = authUserInfo.ObjectDN;
                        if (userDn == null)
                            return false;
                        var objRef = new ConcreteDirectoryObjectReferenceDto(new DNDirectoryObjectKey(userDn));
                        return DetermineIsVisible(objRef);
                    }

                case TargetObjectSelectionType.Specific:
                    return DetermineIsVisible(selection.SpecificObject);
            }
            return false;
        }
        
        private bool DetermineIsVisible(LocationSelectionDto selection)
        {
            // Must follow the same forced-default rule as collection. Otherwise a reference that
            // was never queued would be looked up and fail.
            if (selection.DefaultContainerEnabled && selection.DefaultContainerForceUse)
            {
                return DetermineIsVisible(selection.DefaultContainer);
            }
            return DetermineIsVisible(selection.RootContainersEnabled, selection.RootContainers); 
        }
        
        /// <summary>
        /// With roots disabled, visibility depends on whether the top-level provider returns any
        /// browsable objects, and a null result counts as none. With roots enabled but null or
        /// empty, nothing is visible. Otherwise one resolved root is enough.
        /// </summary>
        private bool DetermineIsVisible(bool enabled, DirectoryRootDto[] roots)
        {
            if (!enabled)
            {
                return topLevelObjectsProvider.GetForBrowse(null)?.Count > 0;
            }

            if ((roots == null) || roots.Length == 0)
                return false;
            foreach (var root in roots)
            {
                if (DetermineIsVisible(root.Container))
                    return true;
            }
            return false;
        }

        private bool DetermineIsVisible(DirectoryObjectReferenceDto objRef)
        {
            if (objRef == null)
                return false;
            return objectRefResolver.TryGet(objRef, out _);
        }
        
        /// <summary>
        /// The type must exist in the schema and its class's directory type must overlap the
        /// available types. For example, a class typed OnPremise checked against AzureAD alone
        /// gives 0, so the result is false.
        /// </summary>
        private bool IsObjectTypeInSchema(string typeName, DirectoryTypes availableDirectoryTypes)
        {
            var objectClass = schemaOps.GetObjectClass(typeName, true);
            if (objectClass == null)
                return false;
            if ((objectClass.DirectoryType & availableDirectoryTypes) == 0)
                return false;
            return true;
        }

        private bool IsChangedAccountStatusActionAllowed(TargetObjectActionDtoBase actionBase)
        {
            // The fallback used when the selection doesn't narrow the object types, so that
            // enabling or disabling checks each of these classes for userAccountControl.
            string[] allPossibleObjectTypes = new[]
            {
                "user", "computer", "inetOrgPerson", 
                "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox"
            };
            var objectTypes = GetPossibleObjectTypes(actionBase.ObjectSelection, allPossibleObjectTypes);
            return IsPropertyModificationAllowed(objectTypes, "userAccountControl");
        }
    }
}
