/*
 * Rebuilds the operations section of a web interface configuration so that each operation carries
 * per-object-type and grid display settings matching the object types the configuration knows
 * about. ModifyConfiguration first gathers the known object types from the browsing filter and
 * from forms and views into a case-insensitive map. Then, for each kept operation, it works out
 * the allowed object types, builds view customizations from them, filters the grid defaults built
 * in the constructor, and recomputes the enabled flag. Legacy and undefined operation types are
 * dropped, and the recipient-type list of Edit Exchange properties is trimmed. The result replaces
 * the whole Operations object on the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// Acts as a configuration modifier known by Id. Its only per-instance state is the default
    /// grid list, built once in the constructor and read by CreateGridCustomization for every
    /// operation.
    /// </summary>
    public class OperationSettingsModifier : WebUIConfigurationModifier
    {
        /// <summary>
        /// Returned by Id. It is a constant, so every instance reports the same identifier.
        /// </summary>
        private const string identifier = "OperationSettingsModifier";
        /// <summary>
        /// Object types that CreateDefaultObjectTypeCustomization treats as mailbox types. Lookups
        /// ignore case, so "ADM-ROOMMAILBOX" matches as well.
        /// </summary>
        private static readonly HashSet<string> mailboxTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "adm-LinkedMailbox",
                "adm-RoomMailbox",
                "adm-EquipmentMailbox"
            };
        /// <summary>
        /// Operation types counted by HasAtLeastOneExchangeOperation and
        /// HasAtLeastOneExchangeOperationEnabled, which together decide whether EditMailbox stays
        /// enabled.
        /// </summary>
        private static readonly HashSet<OperationType> exchangeOperations = new HashSet<OperationType>()
            {
                OperationType.CreateRemoteMailbox,
                OperationType.ModifyMailboxFeatures,
                OperationType.ModifyMailboxDelegation,
                OperationType.CreateContactWithEmail,
                OperationType.CreateMailUser,
                OperationType.CreateMailUniversalDistributionGroup,
                OperationType.EditExchangeProperties,
                OperationType.SelfMerge
            };
        /// <summary>
        /// Operation types that ModifyConfiguration skips, so they never appear in the rebuilt
        /// operation list.
        /// </summary>
        private static readonly HashSet<OperationType> legacyOperations = new HashSet<OperationType>()
            {
                OperationType.CreateLocalMailbox,
                OperationType.CreateMailOrMailEnabledObject
            };

        /// <summary>
        /// One Visible entry per qualifying grid component, built in the constructor and shared by
        /// every CreateGridCustomization call. That method filters or copies the list and replaces
        /// entries in its own copies, so the contents stay as built.
        /// </summary>
        private readonly List<OperationGridViewCustomizationDto> defaultGridCustomizations;

        public OperationSettingsModifier()
        {
            this.defaultGridCustomizations = new List<OperationGridViewCustomizationDto>();
            // Walks every enum name and keeps each component other than Undefined whose underlying
            // value is below 256. Components at or above that value get no default entry, and
            // because CreateGridCustomization only overrides entries already in its base list, an
            // operation's settings for them are dropped.
            var type = typeof(GridViewComponent);
            foreach (string name in Enum.GetNames(type))
            {
                var gridViewComponent = (GridViewComponent)Enum.Parse(type, name);
                if ((gridViewComponent != GridViewComponent.Undefined) && ((int)gridViewComponent < 256))
                {
                    this.defaultGridCustomizations.Add(new OperationGridViewCustomizationDto
                    {
                        GridViewComponent = gridViewComponent,
                        DisplayMode = OperationDisplayMode.Visible
                    });
                }
            }
        }

        /// <summary>
        /// Reports the fixed identifier constant.
        /// </summary>
        public override string Id
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// Replaces the operations settings of a WebInterfaceConfiguration with a rebuilt copy.
        /// Custom commands get a new item array, and operations are rebuilt one by one with
        /// recalculated view, grid and enabled settings.
        /// </summary>
        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            // A null argument throws, while a non-null argument of another configuration type is
            // silently ignored below.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            WebInterfaceConfiguration webInterfaceConfig = configuration as WebInterfaceConfiguration;
            // Only the concrete WebInterfaceConfiguration has the sections read below, so any
            // other subtype is returned untouched.
            if (webInterfaceConfig == null)
            {
                return;
            }

            // Custom commands
            var customCommands = webInterfaceConfig.Operations.CustomCommands;
            // The custom command items are copied into a new array, so the rebuilt settings do not
            // share the original array object, though the item objects themselves are the same.
            var groups = new CustomCommandOperationDto[customCommands.Items.Length];
            customCommands.Items.CopyTo(groups, 0);

            var operations = webInterfaceConfig.Operations.Operations;

            // Operations
            IList<OperationDtoBase> newOperations = new List<OperationDtoBase>();
            // Built once per call and reused for every operation, since the known object types do
            // not change while the operations are processed.
            IDictionary<string, PossibleObjectType> possibleObjectTypes = GetPossibleObjectTypes(webInterfaceConfig);

            // Both flags are computed over the full original list before the loop, so the
            // EditMailbox decision does not depend on where that operation sits in the list.
            // Legacy types are not Exchange types, so skipping them later does not change these
            // flags.
            bool hasAtLeastOneExchangeOperationEnabled = HasAtLeastOneExchangeOperationEnabled(operations);
            bool hasAtLeastOneExchangeOperation = HasAtLeastOneExchangeOperation(operations);

            foreach (var operation in operations)
            {
                // Legacy types and values not defined in OperationType are skipped, so they vanish
                // from the result instead of being carried over.
                if (legacyOperations.Contains(operation.Type) || !Enum.IsDefined(typeof(OperationType), operation.Type))
                {
                    continue;
                }

                // The allowed object types feed both the view customizations and, for
                // EditExchangeProperties, the recipient-type filter, so they are computed once per
                // operation.
                IList<string> allowedObjectTypes = GetAllowedObjectTypes(operation.Type, possibleObjectTypes);
                var viewCustomizations = CreateViewCustomization(operation, allowedObjectTypes);
                var gridCustomizations = CreateGridCustomization(operation);
                // Equals the operation's own Enabled flag except for EditMailbox, which also
                // depends on the two Exchange flags computed above.
                bool enabled = ModifyEnabledStateForOperation(operation, hasAtLeastOneExchangeOperation, hasAtLeastOneExchangeOperationEnabled);

                // This type is rebuilt as a new DTO because its recipient-type settings must also
                // be filtered by the allowed object types. CreateExchangeRecipientTypeSettings
                // casts the operation, so it must really be an EditExchangePropertiesOperationDto.
                if (operation.Type == OperationType.EditExchangeProperties)
                {
                    // Create new Exchange RecipientType settings only for supported object types.
                    var recipientTypeSettings = CreateExchangeRecipientTypeSettings(operation, allowedObjectTypes);

                    newOperations.Add(new EditExchangePropertiesOperationDto()
                    {
                        Enabled = enabled,
                        ObjectTypeCustomizations = viewCustomizations,
                        GridViewCustomizations = gridCustomizations,
                        RecipientTypeSettings = recipientTypeSettings
                    });
                }
                else
                {
                    // Other operation types are passed to ReplaceCustomizations with the new view
                    // settings, grid settings and recomputed enabled flag.
                    newOperations.Add(operation.ReplaceCustomizations(viewCustomizations, gridCustomizations, enabled));
                }
            }

            // The default enabled state is carried over unchanged, so only the item array is new.
            var newCustomCommands = new CustomCommandsSettingsDto()
            {
                Items = groups,
                DefaultEnabledState = customCommands.DefaultEnabledState
            };
            // The whole Operations object is replaced rather than edited in place, and only
            // Operations and CustomCommands are set on the new one.
            webInterfaceConfig.Operations = new OperationsSettingsDto()
            {
                Operations = newOperations.ToArray(),
                CustomCommands = newCustomCommands
            };
        }

        /// <summary>
        /// Used to get a dictionary with HS recognizes object types, mapped from object type -> PosibleObjectType.
        /// Possible object types are taken from browsing filter and forms and views.
        /// </summary>
        /// <param name="webInterfaceConfig">Web ui configuration.</param>
        /// <returns>Possible object types. Key - type, Value - possible representation object.</returns>
        private static IDictionary<string, PossibleObjectType> GetPossibleObjectTypes(WebInterfaceConfiguration webInterfaceConfig)
        {
            // Keys ignore case, so "User" from the browsing filter and "user" from forms and views
            // merge into one entry.
            IDictionary<string, PossibleObjectType> possibleObjectTypes = new Dictionary<string, PossibleObjectType>(StringComparer.OrdinalIgnoreCase);

            // The browsing filter runs first and sets IsContainer. Forms and views then add any
            // missing types as non-containers and set the view flags, which the browsing pass
            // never touches.
            AddTypesFromBrowsingFilter(webInterfaceConfig.BrowsingFilter.ObjectTypes, possibleObjectTypes);
            AddTypesFromFormAndView(webInterfaceConfig.FormsAndViews.ObjectTypes, possibleObjectTypes);

            return possibleObjectTypes;
        }

        /// <summary>
        /// Adds each browsing type with its container flag. A type listed again only overwrites the
        /// flag, so the last listing wins.
        /// </summary>
        private static void AddTypesFromBrowsingFilter(IEnumerable<BrowsingObjectTypeSettingsDto> objectTypesSettings,
                                                  IDictionary<string, PossibleObjectType> possibleObjectTypes)
        {
            PossibleObjectType possibleObjectType;
            foreach (var objTypeBrwsSettings in objectTypesSettings)
            {
                if (!possibleObjectTypes.TryGetValue(objTypeBrwsSettings.ObjectType, out possibleObjectType))
                {
                    possibleObjectTypes.Add(objTypeBrwsSettings.ObjectType,
                        new PossibleObjectType(objTypeBrwsSettings.ObjectType, objTypeBrwsSettings.IsContainer));
                }
                else
                {
                    possibleObjectType.IsContainer = objTypeBrwsSettings.IsContainer;
                }
            }

            // For compatibility with HS.
            if (!possibleObjectTypes.TryGetValue("domainDns", out possibleObjectType))
            {
                // Reached only when the browsing filter did not list domainDns, so a container
                // flag given there is kept as listed.
                possibleObjectTypes.Add("domainDns", new PossibleObjectType("domainDns", true));
            }
        }

        /// <summary>
        /// Sets the four view flags of each type from whether its default form or view has
        /// sections. Types seen for the first time are added as non-containers. If a type appears
        /// twice, the later entry's flags overwrite the earlier ones.
        /// </summary>
        private static void AddTypesFromFormAndView(IEnumerable<ObjectTypeConfigurationDto> objectTypesConfiguration,
                                                  IDictionary<string, PossibleObjectType> possibleObjectTypes)
        {
            foreach (var objTypeConfig in objectTypesConfiguration)
            {
                // Skip empty object type. It can occur if familyTag attribute is defined for the form.
                if (string.IsNullOrEmpty(objTypeConfig.ObjectType))
                {
                    continue;
                }

                PossibleObjectType possibleObjectType;
                if (!possibleObjectTypes.TryGetValue(objTypeConfig.ObjectType, out possibleObjectType))
                {
                    possibleObjectType = new PossibleObjectType(objTypeConfig.ObjectType, false);
                    possibleObjectTypes.Add(objTypeConfig.ObjectType, possibleObjectType);
                }

                // A view flag is true only when the default form or view has sections, as judged
                // by IsNullOrEmpty. HasCreateView, HasModifyView and HasDetailsView later gate
                // Create, Edit and Move.
                possibleObjectType.HasCreateView = !objTypeConfig.CreateForm.Default.Sections.IsNullOrEmpty();
                possibleObjectType.HasDetailsView = !objTypeConfig.ObjectView.Default.Sections.IsNullOrEmpty();
                possibleObjectType.HasModifyView = !objTypeConfig.ModifyForm.Default.Sections.IsNullOrEmpty();
                possibleObjectType.HasRenameView = !objTypeConfig.RenameForm.Default.Sections.IsNullOrEmpty();
            }
        }

        /// <summary>
        /// Returns the object types an operation may act on, by one of three rules chosen by type:
        /// keep known types with a given flag, keep all known types with some exclusions, or
        /// intersect a fixed required set with the known types. Afterwards the pseudo types
        /// adm-BusinessUnit, adm-ApprovalRequest and adm-Report are appended for some operations
        /// even when no configuration section defines them. Operation types without a case get an
        /// empty list, and so no per-object-type settings.
        /// </summary>
        private static IList<string> GetAllowedObjectTypes(OperationType operationType, IDictionary<string, PossibleObjectType> possibleObjectTypes)
        {
            IList<string> allowedObjectTypes = new List<string>();

            // Ignores case, and when it ends up non-empty it replaces whatever the switch put into
            // allowedObjectTypes.
            HashSet<string> requiredObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // These flags add pseudo types after the intersection step, so those types are kept
            // even though they are not known types.
            bool forceAddBusinessUnit = false;
            bool forceAddApprovalRequest = false;
            bool forceAddReport = false;

            switch (operationType)
            {
                // Create keeps known types that have a create form, and Edit keeps those that have
                // a modify form.
                case OperationType.Create:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.HasCreateView)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                case OperationType.Edit:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.HasModifyView)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // Keeps every known type except the two domain types, compared by name ignoring
                // case, and later adds adm-BusinessUnit.
                case OperationType.CreateDomain:
                    forceAddBusinessUnit = true;
                    // Domain(domainDns) and Built-in(builtinDomain) domains cannot be created at configuration level.
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (!StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "domainDns")
                            && !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "builtinDomain"))
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                case OperationType.EditPassword:
                case OperationType.ResetPassword:
                case OperationType.ForcePasswordReset:
                    // Required sets only list candidates; the intersection after the switch
                    // removes any that are not known types.
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;
                case OperationType.CreateMailbox:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "adm-RoomMailbox" });
                    break;
                case OperationType.CreateArchiveMailbox:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson" });
                    break;
                case OperationType.DeleteMailbox:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "computer", "adm-WebUIMyAccount", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox", "msDS-ManagedServiceAccount", "msDS-GroupManagedServiceAccount", "msDS-DelegatedManagedServiceAccount" });
                    break;
                case OperationType.CreateMailboxForExistingUser:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "computer", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox", "msDS-ManagedServiceAccount", "msDS-GroupManagedServiceAccount", "msDS-DelegatedManagedServiceAccount" });
                    break;
                case OperationType.ConvertToSharedMailbox:
                    requiredObjectTypes.UnionWith(new[] { "user", "contact", "inetOrgPerson", "group", "adm-WebUIMyAccount", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case OperationType.RemoteMailboxMoveRequest:
                    requiredObjectTypes.Add("computer");
                    break;
                case OperationType.CreatePersonalArchive:
                    requiredObjectTypes.UnionWith(new[] { "user", "contact", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;
                // Move needs types that are both containers and have a details view, while
                // RenameOrMove below needs only the container flag.
                case OperationType.Move:
                    // Containers
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.IsContainer && possibleObjectType.HasDetailsView)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                case OperationType.RenameOrMove:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.IsContainer)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                case OperationType.Rename:
                    forceAddBusinessUnit = true;
                    forceAddApprovalRequest = true;
                    // Domain(domainDns) and Built-in(builtinDomain) domains cannot be renamed at configuration level.
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (!StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "domainDns")
                            && !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "builtinDomain"))
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // Same as Rename's exclusion but also drops computer, then adds adm-BusinessUnit.
                case OperationType.SavePersonalWorkspace:
                    forceAddBusinessUnit = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (!StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "computer")
                            && !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "domainDns")
                            && !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "builtinDomain"))
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // GenerateReport, Delete and AddToFavorites keep every known type; the first two
                // also add pseudo types.
                case OperationType.GenerateReport:
                    forceAddBusinessUnit = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        allowedObjectTypes.Add(possibleObjectType.ObjectType);
                    }
                    break;
                case OperationType.Delete:
                    forceAddBusinessUnit = true;
                    forceAddApprovalRequest = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        allowedObjectTypes.Add(possibleObjectType.ObjectType);
                    }
                    break;
                case OperationType.AddToFavorites:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        allowedObjectTypes.Add(possibleObjectType.ObjectType);
                    }
                    break;
                case OperationType.AddToGroup:
                    requiredObjectTypes.UnionWith(new[] { "user", "contact", "group", "adm-WebUIMyAccount" });
                    break;
                case OperationType.CreateRemoteMailbox:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;
                case OperationType.ModifyMailboxFeatures:
                case OperationType.ModifyMailboxDelegation:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case OperationType.CreateContactWithEmail:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact", "group" });
                    break;
                case OperationType.CreateMailUser:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact" });
                    break;
                case OperationType.CreateMailUniversalDistributionGroup:
                    requiredObjectTypes.Add("group");
                    break;
                case OperationType.EditExchangeProperties:
                    requiredObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact", "group", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case OperationType.SelfMerge:
                    requiredObjectTypes.UnionWith(new[] { "user", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                // Request operations take no known types, so their list holds only
                // adm-ApprovalRequest.
                case OperationType.ApproveRequest:
                case OperationType.DenyRequest:
                case OperationType.CancelRequest:
                case OperationType.ResubmitRequest:
                case OperationType.ReassignRequest:
                case OperationType.CommentRequest:
                    forceAddApprovalRequest = true;
                    break;
                // Report operations take no known types, so their list holds only adm-Report.
                case OperationType.ExportReport:
                case OperationType.DeleteReport:
                    forceAddReport = true;
                    break;
            }

            // Keep only those object types that are supported by HS.
            if (requiredObjectTypes.Count > 0)
            {
                // The result is spelled as the stored key. For example, ResetPassword with known
                // types {User, group, computer} and required {user, inetOrgPerson,
                // adm-WebUIMyAccount} gives [User].
                allowedObjectTypes = new HashSet<string>(possibleObjectTypes.Keys, StringComparer.OrdinalIgnoreCase)
                    .Intersect(requiredObjectTypes, StringComparer.OrdinalIgnoreCase).ToList();
            }

            // The forced type is added even if nothing in the configuration defines it. The
            // case-insensitive Contains check avoids a second copy when it is already listed; for
            // example, Delete already holds every known type.
            if (forceAddBusinessUnit)
            {
                if (!allowedObjectTypes.Contains("adm-BusinessUnit", StringComparer.OrdinalIgnoreCase))
                {
                    allowedObjectTypes.Add("adm-BusinessUnit");
                }
            }

            if (forceAddApprovalRequest)
            {
                if (!allowedObjectTypes.Contains("adm-ApprovalRequest", StringComparer.OrdinalIgnoreCase))
                {
                    allowedObjectTypes.Add("adm-ApprovalRequest");
                }
            }

            if (forceAddReport)
            {
                if (!allowedObjectTypes.Contains("adm-Report", StringComparer.OrdinalIgnoreCase))
                {
                    allowedObjectTypes.Add("adm-Report");
                }
            }

            return allowedObjectTypes;
        }

        /// <summary>
        /// Builds one entry per allowed type, in allowed-type order. An existing setting for that
        /// type (first case-insensitive match) keeps its display mode and spelling, and a missing
        /// one gets a default. Settings for types that are not allowed are dropped: old {user:
        /// Hidden, computer: Visible} with allowed [user, group] gives [user: Hidden, group:
        /// default].
        /// </summary>
        private static OperationObjectTypeCustomizationDto[] CreateViewCustomization(OperationDtoBase operationDto, IList<string> allowedObjectTypes)
        {
            var oldViewCustomizationSettings = operationDto.ObjectTypeCustomizations;

            IList<OperationObjectTypeCustomizationDto> newViewCustomizationSettings = new List<OperationObjectTypeCustomizationDto>();

            foreach (string allowedObjectType in allowedObjectTypes)
            {
                var objCustomizationSettings = oldViewCustomizationSettings.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, allowedObjectType));
                if (objCustomizationSettings != null)
                {
                    // A new DTO is made rather than reusing the old object, so the result shares
                    // no entries with the input operation.
                    newViewCustomizationSettings.Add(
                        new OperationObjectTypeCustomizationDto()
                        {
                            ObjectType = objCustomizationSettings.ObjectType,
                            DisplayMode = objCustomizationSettings.DisplayMode
                        });
                }
                else
                {
                    var objectTypeCustomization = CreateDefaultObjectTypeCustomization(operationDto, allowedObjectType);
                    newViewCustomizationSettings.Add(objectTypeCustomization);
                }
            }

            return newViewCustomizationSettings.ToArray();
        }

        /// <summary>
        /// Chooses the display mode for a type that has no setting of its own. Non-mailbox types
        /// are Visible. Mailbox types are hidden, follow the operation's "user" setting, or stay
        /// Visible, depending on the operation type.
        /// </summary>
        private static OperationObjectTypeCustomizationDto CreateDefaultObjectTypeCustomization(OperationDtoBase operationDto, string objectType)
        {
            bool useUserView = false;

            // Default objectType minimum settings.
            var defaultDisplayMode = OperationDisplayMode.Visible;
            // Only the three mailbox types in mailboxTypes reach the switch; every other type
            // keeps Visible.
            if (mailboxTypes.Contains(objectType))
            {
                switch (operationDto.Type)
                {
                    // Mailbox appearance for mailbox types should not depend on the user view, just hide the operation.
                    case OperationType.DeleteMailbox:
                    case OperationType.CreateMailboxForExistingUser:
                        defaultDisplayMode = OperationDisplayMode.Hidden;
                        break;

                    case OperationType.Rename:
                    case OperationType.Edit:
                    case OperationType.Delete:
                    case OperationType.CreateDomain:
                    case OperationType.SavePersonalWorkspace:
                    case OperationType.GenerateReport:
                    case OperationType.EditExchangeProperties:
                        useUserView = true;
                        break;

                    // For these operations only adm-LinkedMailbox follows the user setting, while
                    // room and equipment mailboxes are hidden.
                    case OperationType.ConvertToSharedMailbox:
                    case OperationType.ModifyMailboxFeatures:
                    case OperationType.ModifyMailboxDelegation:
                        if (objectType.Equals("adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
                        {
                            useUserView = true;
                        }
                        else
                        {
                            defaultDisplayMode = OperationDisplayMode.Hidden;
                        }
                        break;
                    default:
                        // Visible.
                        break;
                }
            }

            // For example, Edit on adm-RoomMailbox with an existing user setting of Hidden gives
            // Hidden. With no user setting the mode stays Visible.
            if (useUserView)
            {
                // Reads the operation's original customizations, not the list being built, so an
                // old user entry is found even when user is not an allowed type.
                var settings = operationDto.ObjectTypeCustomizations.FirstOrDefault(x =>
                    StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, "user"));
                if (settings != null)
                {
                    defaultDisplayMode = settings.DisplayMode;
                }
            }

            return new OperationObjectTypeCustomizationDto()
            {
                ObjectType = objectType,
                DisplayMode = defaultDisplayMode
            };
        }

        /// <summary>
        /// Picks the default grid entries that suit the operation type, then applies the
        /// operation's own display modes to matching components. It is an instance method because
        /// it reads defaultGridCustomizations.
        /// </summary>
        private OperationGridViewCustomizationDto[] CreateGridCustomization(OperationDtoBase operationDto)
        {
            List<OperationGridViewCustomizationDto> baseCutomizations;

            switch (operationDto.Type)
            {
                // Request operations keep only these four components of the defaults.
                case OperationType.ApproveRequest:
                case OperationType.DenyRequest:
                case OperationType.CancelRequest:
                case OperationType.ResubmitRequest:
                case OperationType.ReassignRequest:
                case OperationType.CommentRequest:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent == GridViewComponent.OperatingSystem
                            || customization.GridViewComponent == GridViewComponent.ObjectTypeDescription
                            || customization.GridViewComponent == GridViewComponent.State
                            || customization.GridViewComponent == GridViewComponent.Category)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                case OperationType.Move:
                case OperationType.EditPassword:
                case OperationType.RenameOrMove:
                case OperationType.ResetPassword:
                case OperationType.AddToGroup:
                    // Returns before the override step, so these types always get an empty grid
                    // list and any grid settings on the operation are discarded.
                    return new OperationGridViewCustomizationDto[0];
                case OperationType.GenerateReport:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent != GridViewComponent.Category)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                // ScheduleReport keeps only Category, the reverse of GenerateReport, which keeps
                // everything but Category.
                case OperationType.ScheduleReport:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent == GridViewComponent.Category)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                case OperationType.CreateUser:
                case OperationType.CreateUserOnly:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent != GridViewComponent.OrganizationalUnit
                            && customization.GridViewComponent != GridViewComponent.GroupSecurityScope)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                case OperationType.RemoteMailboxMoveRequest:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent != GridViewComponent.OrganizationalUnit
                            && customization.GridViewComponent != GridViewComponent.GroupSecurityScope
                            && customization.GridViewComponent != GridViewComponent.UserMustChangePassword)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                case OperationType.DeleteMailbox:
                case OperationType.CreateMailboxForExistingUser:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent != GridViewComponent.UserMustChangePassword)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                case OperationType.CreateMailbox:
                case OperationType.CreatePersonalArchive:
                case OperationType.CreateArchiveMailbox:
                case OperationType.ForcePasswordReset:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent != GridViewComponent.UserMustChangePassword
                            && customization.GridViewComponent != GridViewComponent.UserPasswordExpired)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                // Uses the same filter as the previous group.
                case OperationType.CreateRemoteMailbox:
                case OperationType.ModifyMailboxFeatures:
                case OperationType.ModifyMailboxDelegation:
                case OperationType.CreateMailUser:
                case OperationType.SelfMerge:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent != GridViewComponent.UserMustChangePassword
                            && customization.GridViewComponent != GridViewComponent.UserPasswordExpired)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                // ReplicateNow keeps only the State component.
                case OperationType.ReplicateNow:
                    baseCutomizations = new List<OperationGridViewCustomizationDto>();
                    foreach (var customization in this.defaultGridCustomizations)
                    {
                        if (customization.GridViewComponent == GridViewComponent.State)
                        {
                            baseCutomizations.Add(customization);
                        }
                    }
                    break;
                default:
                    // Uses the field list itself. Here it is only copied into an array or into a
                    // new list, so its contents stay as built.
                    baseCutomizations = this.defaultGridCustomizations;
                    break;
            }

            // With no operation settings, the filtered defaults are returned as they are.
            if (operationDto.GridViewCustomizations.Length == 0)
            {
                return baseCutomizations.ToArray();
            }

            // Overwrite default customization settings with settings from a particulliar operation node.
            var preparedCustomization = new List<OperationGridViewCustomizationDto>(baseCutomizations);
            // Each operation setting replaces the display mode of every base entry with the same
            // component. Components missing from the base list are ignored, and a component listed
            // twice takes the later setting. Example: GenerateReport with {State: Hidden,
            // Category: Hidden} gives all defaults except Category, with State Hidden.
            foreach (var customization in operationDto.GridViewCustomizations)
            {
                for (int i = 0; i < preparedCustomization.Count; i++)
                {
                    if (customization.GridViewComponent == preparedCustomization[i].GridViewComponent)
                    {
                        // Assigns a new DTO instead of changing DisplayMode in place, because the
                        // existing entry may be an object from defaultGridCustomizations shared by
                        // all operations.
                        preparedCustomization[i] = new OperationGridViewCustomizationDto()
                        {
                            GridViewComponent = preparedCustomization[i].GridViewComponent,
                            DisplayMode = customization.DisplayMode
                        };
                    }
                }
            }

            return preparedCustomization.ToArray();
        }

        /// <summary>
        /// Keeps each operation's own Enabled flag, except EditMailbox when the list holds any
        /// Exchange operation. Then EditMailbox stays enabled only if it is enabled itself and at
        /// least one Exchange operation is enabled. Example: EditMailbox enabled and
        /// CreateRemoteMailbox present but disabled, with no other Exchange operation enabled,
        /// gives false. With no Exchange operations at all it stays true.
        /// </summary>
        private static bool ModifyEnabledStateForOperation(OperationDtoBase operationDto,
                                                           bool hasAtLeastOneExchangeOperation,
                                                           bool hasAtLeastOneExchangeOperationEnabled)
        {
            // For "edit mailbox", in HS old versions, Exchange operations could affect its presence, in newer versions
            // is does not. For backward compatibility if any of Exchange operations are present "Edit mailbox" is enabled only
            // if there is at least one enabled "Exchange" operation.
            if (operationDto.Type == OperationType.EditMailbox && hasAtLeastOneExchangeOperation)
            {
                return hasAtLeastOneExchangeOperationEnabled && operationDto.Enabled;
            }

            return operationDto.Enabled;
        }

        /// <summary>
        /// Returns true at the first enabled operation of an Exchange type. An empty list or one
        /// with only disabled Exchange operations gives false.
        /// </summary>
        private static bool HasAtLeastOneExchangeOperationEnabled(IEnumerable<OperationDtoBase> operationsDto)
        {
            foreach (var operationDto in operationsDto)
            {
                if (exchangeOperations.Contains(operationDto.Type))
                {
                    if (operationDto.Enabled)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if any Exchange type is present, whatever its Enabled flag. A true result
        /// from HasAtLeastOneExchangeOperationEnabled implies a true result here, but not the
        /// reverse.
        /// </summary>
        private static bool HasAtLeastOneExchangeOperation(IEnumerable<OperationDtoBase> operationsDto)
        {
            foreach (var operationDto in operationsDto)
            {
                if (exchangeOperations.Contains(operationDto.Type))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the operation's recipient-type entries whose mapped object types overlap the
        /// allowed types, as the same objects and in their original order. The cast throws if the
        /// operation is not an EditExchangePropertiesOperationDto. Example: allowed [user, group]
        /// keeps Mailbox and MailEnabledGroup and drops RoomMailbox.
        /// </summary>
        private static ExchangePropertiesSettingsRecipientTypeDto[] CreateExchangeRecipientTypeSettings(OperationDtoBase operationDto, IList<string> allowedObjectTypes)
        {
            var newRecipientTypeSettings = new List<ExchangePropertiesSettingsRecipientTypeDto>();

            foreach (var recipientTypeDto in ((EditExchangePropertiesOperationDto)operationDto).RecipientTypeSettings)
            {
                // Only add RecipientTypeDto if HS supports at lease one of its object type.
                var objectTypesForRecipientTypes = GetObjectTypesForRecipientTypes(recipientTypeDto.RecipientType);
                // IntersectWith uses the set's case-insensitive comparer, so "User" in the allowed
                // list still matches "user".
                objectTypesForRecipientTypes.IntersectWith(allowedObjectTypes);
                if (objectTypesForRecipientTypes.Count > 0)
                {
                    newRecipientTypeSettings.Add(recipientTypeDto);
                }
            }

            return newRecipientTypeSettings.ToArray();
        }

        /// <summary>
        /// Maps a recipient type to the object types it can apply to. A fresh set is built for each
        /// call because the caller intersects it in place. Recipient types without a case give an
        /// empty set, so their settings are always dropped.
        /// </summary>
        private static HashSet<string> GetObjectTypesForRecipientTypes(ExchangePropertiesRecipientType recipientType)
        {
            var objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            switch (recipientType)
            {
                case ExchangePropertiesRecipientType.Mailbox:
                    objectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "adm-LinkedMailbox" });
                    break;

                case ExchangePropertiesRecipientType.MailUser:
                case ExchangePropertiesRecipientType.MailEnabledUser:
                    objectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;

                case ExchangePropertiesRecipientType.MailContact:
                    objectTypes.Add("contact");
                    break;

                case ExchangePropertiesRecipientType.MailEnabledGroup:
                    objectTypes.Add("group");
                    break;

                case ExchangePropertiesRecipientType.MailEnabledObject:
                    objectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact" });
                    break;

                case ExchangePropertiesRecipientType.RoomMailbox:
                    objectTypes.Add("adm-RoomMailbox");
                    break;

                case ExchangePropertiesRecipientType.EquipmentMailbox:
                    objectTypes.Add("adm-EquipmentMailbox");
                    break;

                case ExchangePropertiesRecipientType.LinkedMailbox:
                    objectTypes.Add("adm-LinkedMailbox");
                    break;
            }
            return objectTypes;
        }

        /// <summary>
        /// Mutable record of one known object type. The name is fixed at construction, while the
        /// container flag and view flags are filled in by the browsing and forms passes.
        /// </summary>
        private class PossibleObjectType
        {
            private string objectType;

            private bool isContainer;

            private bool hasDetailsView;

            private bool hasCreateView;

            private bool hasModifyView;

            private bool hasRenameView;

            /// <summary>
            /// All view flags start false. A type known only from the browsing filter therefore has
            /// no create, modify or details view and is left out of Create, Edit and Move.
            /// </summary>
            public PossibleObjectType(string objectType, bool isContainer)
            {
                this.objectType = objectType;
                this.isContainer = isContainer;
                this.hasDetailsView = false;
                this.hasCreateView = false;
                this.hasModifyView = false;
                this.hasRenameView = false;
            }

            public string ObjectType
            {
                get { return this.objectType; }
            }

            public bool IsContainer
            {
                get { return this.isContainer; }
                // Settable so that a repeated browsing-filter entry can overwrite the flag of an
                // existing entry.
                set { this.isContainer = value; }
            }

            public bool HasDetailsView
            {
                get { return this.hasDetailsView; }
                set { this.hasDetailsView = value; }
            }

            public bool HasCreateView
            {
                get { return this.hasCreateView; }
                set { this.hasCreateView = value; }
            }

            public bool HasModifyView
            {
                get { return this.hasModifyView; }
                set { this.hasModifyView = value; }
            }

            public bool HasRenameView
            {
                get { return this.hasRenameView; }
                set { this.hasRenameView = value; }
            }
        }
    }
}
