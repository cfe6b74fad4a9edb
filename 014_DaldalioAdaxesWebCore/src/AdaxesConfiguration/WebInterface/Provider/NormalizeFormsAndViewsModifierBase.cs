/*
 * Normalizes a web interface configuration in place. Enabled actions and each object type's view
 * and forms can get on-premises and Azure variants split from their Default view and filtered by
 * schema attributes, and their sections get defaults filled in for Exchange recipient types,
 * member multiple selection and managed-by parameters. ModifyConfiguration builds one context
 * holding the service schema and the options, processes actions, then forms and views, and each
 * path ends in InitViewCustomization. Derived classes supply the IAdaxesService. The nested
 * ChangesTracker compares a hash of the schema's modify timestamp with a stored snapshot so
 * callers can tell when the normalized configuration is stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// A base for <see cref="WebUIConfigurationModifier"/>s that modify web interface customizations views.
    /// </summary>
    public abstract class NormalizeFormsAndViewsModifierBase : WebUIConfigurationModifier
    {
        /// <summary>
        /// Flag set passed into every context; the only flag tested here is
        /// SplitPropertiesBasedDirectoryType, which turns on creating directory-specific view
        /// variants.
        /// </summary>
        private readonly NormalizeFormsAndViewsOptions options;
        /// <summary>
        /// Used only by the nested ChangesTracker to trace entry and exit of IsUpToDate.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Gets the value for the <see cref="WebUIConfigurationModifier.Id"/> property.
        /// </summary>
        public override string Id => "NormalizeFormsAndViewsModifier";

        /// <summary>
        /// Gets an object that tracks directory changes in the scope used by this modifier.
        /// </summary>
        /// <returns>An IDirectoryChangesTracker instance.</returns>
        public override IDirectoryChangesTracker GetChangesTracker() => new ChangesTracker(this);

        /// <summary>
        /// Gets an <see cref="IAdaxesService"/> instance for searching directory changes.
        /// </summary>
        /// <returns>An IAdaxesService instance.</returns>
        protected abstract IAdaxesService GetAdaxesService();

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalizeFormsAndViewsModifierBase"/> class
        /// with the specified options and logger.
        /// </summary>
        /// <param name="options">The existing forms and views modification options.</param>
        /// <param name="logger">A logger instance.</param>
        protected NormalizeFormsAndViewsModifierBase(NormalizeFormsAndViewsOptions options, ILogger logger)
        {
            this.options = options;
            this.logger = logger;
        }

        /// <summary>
        /// Updates <see cref="DirectoryObjectViewSettingsDto"/> directory object user interface in a web interface configuration.
        /// </summary>
        /// <param name="configuration">A web interface configuration that should be updated.</param>
        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));
            // Only web interface configurations are normalized; other types are returned untouched.
            if (configuration.Type != WebInterfaceConfigurationType.WebInterface)
                return;

            // A fresh context is built on each call, so the schema is read from the service at
            // modification time rather than at construction.
            var context = new ModifyConfigurationContext(GetAdaxesService().ServiceContext.Schema, options);
            // The cast relies on the Type check above having filtered out other configuration
            // kinds.
            var webInterfaceConfiguration = (WebInterfaceConfiguration)configuration;
            // Actions are processed before forms and views; both passes mutate the DTOs in place
            // and nothing is returned.
            ApplyModificationsToActions(webInterfaceConfiguration.Actions, context);
            ApplyModificationsToFormsAndViews(webInterfaceConfiguration.FormsAndViews, context);
        }

        /// <summary>
        /// Applies modifications to forms and views customizations of
        /// <see cref="FormsAndViewsSettingsDto"/> and its members.
        /// </summary>
        /// <param name="settings">Forms and views customizations for all objects types.</param>
        /// <param name="context">The current context for the user interface modification operation.</param>
        protected void ApplyModificationsToFormsAndViews(
            FormsAndViewsSettingsDto settings, ModifyConfigurationContext context)
        {
            // Each object type entry is handled independently through the virtual method, so
            // derived classes can extend per-type processing.
            foreach (var objectTypeSettings in settings.ObjectTypes)
                ApplyModificationsToObjectType(objectTypeSettings, context);
        }

        /// <summary>
        /// Applies modifications to forms and views customizations of <see cref="ObjectTypeConfigurationDto"/>
        /// and its members.
        /// </summary>
        /// <param name="settings">Form and view customizations for a particular object type.</param>
        /// <param name="context">The current context for the user interface modification operation.</param>
        protected virtual void ApplyModificationsToObjectType(
            ObjectTypeConfigurationDto settings, ModifyConfigurationContext context)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(context);

            // The object view and the three forms all use the entry's object type name, which the
            // context maps to a schema class (adm-WebUIMyAccount becomes user).
            InitViewCustomization(settings.ObjectView, settings.ObjectType, context);
            InitViewCustomization(settings.CreateForm, settings.ObjectType, context);
            InitViewCustomization(settings.ModifyForm, settings.ObjectType, context);
            InitViewCustomization(settings.RenameForm, settings.ObjectType, context);
        }

        /// <summary>
        /// Standalone actions are visited first, then the actions of enabled groups only; a
        /// disabled group skips every action inside it even if the action itself is enabled. A null
        /// Actions or Groups list is simply skipped.
        /// </summary>
        private static void ApplyModificationsToActions(
            ActionsSettingsDto actionsSettings, ModifyConfigurationContext context)
        {
            if (actionsSettings.Actions != null)
            {
                foreach (var action in actionsSettings.Actions)
                    ProcessAction(action, context);
            }

            if (actionsSettings.Groups != null)
            {
                foreach (var group in actionsSettings.Groups)
                {
                    if (group.Enabled)
                    {
                        foreach (var action in group.Actions)
                            ProcessAction(action, context);
                    }
                }
            }
        }

        private static void ProcessAction(ActionDtoBase actionBase, ModifyConfigurationContext context)
        {
            ViewCustomizationDto? viewCustomization = null;
            string? objectType = null;

            // Disabled actions keep their configuration exactly as stored.
            if (!actionBase.Enabled)
                return;

            // Action types not listed leave viewCustomization null, so the check at the end does
            // nothing for them.
            switch (actionBase.Type)
            {
                case ActionType.Create:
                    var createObjectAction = (CreateObjectActionDto)actionBase;
                    viewCustomization = createObjectAction.FormCustomization;
                    objectType = createObjectAction.ObjectType;
                    break;
                case ActionType.Modify:
                    var modifyObjectAction = (ModifyObjectActionDto)actionBase;
                    viewCustomization = modifyObjectAction.FormCustomization;
                    objectType = modifyObjectAction.ObjectType;
                    break;
                case ActionType.Copy:
                    var copyObjectAction = (CopyObjectActionDto)actionBase;
                    viewCustomization = copyObjectAction.FormCustomization;
                    objectType = copyObjectAction.ObjectType;
                    break;
                case ActionType.View:
                    var viewObjectAction = (ViewObjectActionDto)actionBase;
                    viewCustomization = viewObjectAction.ViewCustomization;
                    objectType = viewObjectAction.ObjectType;
                    break;
                // This type has no view to normalize; only the member selection default is set,
                // and viewCustomization stays null.
                case ActionType.ManageGroupMembers:
                    var memberAction = (ManageGroupMembersActionDto)actionBase;
                    if (memberAction.MemberManagementCustomization?.CustomizedValue != null)
                    {
                        // Multiple selection is enabled if it hasn't oter value was explicitly set in the config.
                        var memberSelection = memberAction.MemberManagementCustomization.CustomizedValue;
                        // The pattern matches only when the value is null, so an explicit false or
                        // true set by the configuration is kept.
                        if (memberSelection.MultipleSelectionEnabled is not bool multipleSelectionEnabled)
                            memberSelection.MultipleSelectionEnabled = true;
                    }
                    break;
            }

            // A customization that does not override defaults is left untouched, since its
            // customized view is not used in place of the defaults.
            if (viewCustomization is { OverrideDefaults: true })
                InitViewCustomization(viewCustomization.CustomizedView, objectType, context);
        }

        /// <summary>
        /// Example with the split flag on and a class whose DirectoryType has both OnPremise and
        /// AzureAD: missing OnPrem and Azure variants are created from Default, then Default
        /// sections are normalized with the class's full flags, OnPrem with OnPremise and Azure
        /// with AzureAD. Variants that already exist are not rebuilt from Default, only normalized.
        /// An unknown class gives a null objectClass, so no split happens and Default is normalized
        /// with None.
        /// </summary>
        private static void InitViewCustomization(
            DirectoryObjectViewDto view, string? objectType, ModifyConfigurationContext context)
        {
            var objectClass = context.GetObjectClass(objectType);
            if (context.Options.HasFlag(NormalizeFormsAndViewsOptions.SplitPropertiesBasedDirectoryType) && objectClass != null)
            {
                if (objectClass.DirectoryType.HasFlag(DirectoryTypes.OnPremise) && view.OnPrem == null)
                {
                    // Every attribute the on-premises schema query reports for the class forms the
                    // set that IsItemSuitable checks property names against.
                    var onpremObjectClassProps = context.Schema.GetQueries("OnPremiseAD")
                        .CollectAttributes(objectClass.Name, QueryAttributeOptions.GetEverything);
                    view.OnPrem = CopyView(view.Default, onpremObjectClassProps, DirectoryType.OnPremise);
                }

                if (objectClass.DirectoryType.HasFlag(DirectoryTypes.AzureAD) && view.Azure == null)
                {
                    // Same as the on-premises branch, but using the AzureAD query, so an item kept
                    // in one variant may be dropped in the other.
                    var azureObjectClassProps = context.Schema.GetQueries("AzureAD")
                        .CollectAttributes(objectClass.Name, QueryAttributeOptions.GetEverything);
                    view.Azure = CopyView(view.Default, azureObjectClassProps, DirectoryType.AzureAD);
                }
            }

            // Default is always normalized, whatever the split flag; the directory types passed
            // here decide how managed-by parameters are converted.
            InitViewCustomizationSections(view.Default.Sections, objectType, objectClass?.DirectoryType ?? DirectoryTypes.None);

            if (view.OnPrem != null)
                InitViewCustomizationSections(view.OnPrem.Sections, objectType, DirectoryTypes.OnPremise);
            if (view.Azure != null)
                InitViewCustomizationSections(view.Azure.Sections, objectType, DirectoryTypes.AzureAD);
        }

        /// <summary>
        /// Builds a directory-specific variant of a view. Properties sections are rebuilt with only
        /// the items suitable for the directory, and a section left with no items is dropped. Every
        /// other section is added as the same object, so later normalization of the variant's
        /// Exchange, members or member-of sections also changes those sections in Default. Example
        /// for AzureAD: a section holding an attribute in the Azure set and wkfield-computerRole
        /// keeps only the first; if neither survived, the whole section would be omitted.
        /// </summary>
        private static DirectoryObjectViewSettingsDto CopyView(
            DirectoryObjectViewSettingsDto view, ISet<string> objectClassProps, DirectoryType directoryType)
        {
            List<DirectoryObjectViewSectionDtoBase> newSections = [];
            if (view.Sections != null)
            {
                foreach (var section in view.Sections)
                {
                    if (section.Type == SectionType.Properties)
                    {
                        var item = (DirectoryPropertiesSectionDto)section;
                        // Only these section settings are carried over to the rebuilt section; its
                        // items are filled in below.
                        var newSection = new DirectoryPropertiesSectionDto
                        {
                            Id = item.Id,
                            Title = item.Title,
                            Description = item.Description,
                            Editable = item.Editable,
                            HiddenByDefault = item.HiddenByDefault,
                        };
                        if (item.Items != null)
                        {
                            // Each kept item is copied, so normalizing the variant's parameters
                            // leaves the Default view's items as they are.
                            newSection.Items = [.. item.Items
                                .Where(item => IsItemSuitable(item, objectClassProps, directoryType))
                                .Select(item => new DirectoryPropertiesSectionItemDto { Name = item.Name, Parameters = item.Parameters })];
                        }
                        // A source section with null items leaves Items null here, so it is
                        // dropped just like one whose items were all filtered out.
                        if (newSection.Items != null && newSection.Items.Length > 0)
                            newSections.Add(newSection);
                    }
                    else
                    {
                        newSections.Add(section);
                    }
                }
            }
            // Only the navigation links flag and the sections are carried into the new view
            // settings.
            return new DirectoryObjectViewSettingsDto
            {
                NavigationLinksEnabled = view.NavigationLinksEnabled,
                Sections = [.. newSections],
            };
        }

        /// <summary>
        /// Well-known pseudo-fields that are not schema attributes, with the directories they apply
        /// to; lookups ignore case. A wkfield- name not listed here counts as suitable for every
        /// directory.
        /// </summary>
        private static readonly Dictionary<string, DirectoryTypes> wkField2DirectoryTypeMap = new(StringComparer.OrdinalIgnoreCase)
        {
            { "wkfield-address", DirectoryTypes.AzureAD | DirectoryTypes.OnPremise },
            { "wkfield-passwordExpiration", DirectoryTypes.AzureAD | DirectoryTypes.OnPremise },
            { "wkfield-showCreateMailboxForm", DirectoryTypes.OnPremise },
            { "wkfield-computerRole", DirectoryTypes.OnPremise },
            { "wkfield-principalCanJoinComputer", DirectoryTypes.OnPremise },
            { "wkfield-createComputerOptions", DirectoryTypes.OnPremise },
            { "wkfield-forestName", DirectoryTypes.OnPremise },
            { "wkfield-forestFunctionalLevel", DirectoryTypes.OnPremise },
            { "wkfield-domainFunctionalLevel", DirectoryTypes.OnPremise },
        };

        /// <summary>
        /// Example: wkfield-address for AzureAD gives AzureAD|OnPremise masked with AzureAD, which
        /// is nonzero, so it is kept; wkfield-forestName for AzureAD gives zero and is dropped. The
        /// cast relies on DirectoryType values lining up with the DirectoryTypes bits. Names
        /// without the prefix must be in the schema attribute set, whose own comparer decides case
        /// handling.
        /// </summary>
        private static bool IsItemSuitable(DirectoryPropertiesSectionItemDto item, ISet<string> objectClassProps, DirectoryType directoryType)
        {
            if (item.Name.StartsWith("wkfield-", StringComparison.OrdinalIgnoreCase))
                return !wkField2DirectoryTypeMap.TryGetValue(item.Name, out var wkFieldDirectoryTypes) || (wkFieldDirectoryTypes & (DirectoryTypes)directoryType) != 0;
            return objectClassProps.Contains(item.Name);
        }

        /// <summary>
        /// Mutates sections in place; only Exchange, members, member-of and properties sections are
        /// touched, and other section types pass through unchanged.
        /// </summary>
        private static void InitViewCustomizationSections(
            IEnumerable<DirectoryObjectViewSectionDtoBase> sections, string? objectType, DirectoryTypes directoryTypes)
        {
            foreach (var section in sections)
            {
                switch (section.Type)
                {
                    case SectionType.ExchangeProperties:
                        var emailSectionItem = (ExchangePropertiesSectionDto)section;
                        // Replaces the recipient type list with exactly the types relevant to the
                        // object type, in the order GetRecipientTypesForObjectType gives.
                        emailSectionItem.RecipientTypeSettings = GetObjectTypeRecipientTypeOnly(objectType, emailSectionItem.RecipientTypeSettings);
                        break;

                    case SectionType.Members:
                        var membersSectionItem = (MembersSectionDto)section;
                        // A null setting means unset and becomes true; an explicit false is kept.
                        if (membersSectionItem.MemberManagement.MultipleSelectionEnabled == null)
                            membersSectionItem.MemberManagement.MultipleSelectionEnabled = true;
                        break;

                    case SectionType.MemberOf:
                        var memberOfSectionItem = (MemberOfSectionDto)section;
                        if (memberOfSectionItem.ManageMemberOfSettings.MultipleSelectionEnabled == null)
                            memberOfSectionItem.ManageMemberOfSettings.MultipleSelectionEnabled = true;
                        break;

                    case SectionType.Properties:
                        var propertiesItem = (DirectoryPropertiesSectionDto)section;
                        // The array is changed in place and returned as the same instance, so this
                        // assignment keeps the same array.
                        propertiesItem.Items = ModifyProperties(propertiesItem.Items, directoryTypes);
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps existing settings only for recipient types relevant to the object type and adds a
        /// disabled entry with default Exchange settings for each relevant type not present.
        /// Example for group: stored User and MailEnabledGroup entries give a one-element result
        /// holding the stored MailEnabledGroup entry. Duplicate recipient types in the input make
        /// Dictionary.Add throw, and an unrecognized object type yields an empty array.
        /// </summary>
        private static ExchangePropertiesSettingsRecipientTypeDto[] GetObjectTypeRecipientTypeOnly(
            string? objectType, ExchangePropertiesSettingsRecipientTypeDto[] recipientTypeSettings)
        {
            // Lookup keyed by recipient type so existing settings can be reused as is, keeping
            // their Enabled flag and properties.
            var tmp = new Dictionary<ExchangePropertiesRecipientType, ExchangePropertiesSettingsRecipientTypeDto>(recipientTypeSettings.Length);
            foreach (var item in recipientTypeSettings)
                tmp.Add(item.RecipientType, item);

            var recipientTypesToAdd = GetRecipientTypesForObjectType(objectType);

            var result = new List<ExchangePropertiesSettingsRecipientTypeDto>();
            foreach (var recipientType in recipientTypesToAdd)
            {
                if (!tmp.TryGetValue(recipientType, out var typeSettings))
                {
                    typeSettings = new ExchangePropertiesSettingsRecipientTypeDto
                    {
                        Enabled = false,
                        RecipientType = recipientType,
                        ExchangePropertiesSettings = ExchangePropertiesSettingsDto.CreateDefault(),
                    };
                }
                result.Add(typeSettings);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Names are compared ignoring case; adm-WebUIMyAccount is treated like a user. Null or any
        /// unlisted type matches no branch and returns an empty array.
        /// </summary>
        private static ExchangePropertiesRecipientType[] GetRecipientTypesForObjectType(string? objectType)
        {
            var result = new List<ExchangePropertiesRecipientType>();
            if (string.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase)
                || string.Equals(objectType, "inetOrgPerson", StringComparison.OrdinalIgnoreCase)
                || string.Equals(objectType, "adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
            {
                // User-like objects get three mailbox kinds, listed in this order in the resulting
                // settings.
                result.AddRange([
                        ExchangePropertiesRecipientType.User,
                        ExchangePropertiesRecipientType.LinkedMailbox,
                        ExchangePropertiesRecipientType.SharedMailbox,
                    ]);
            }
            else if (string.Equals(objectType, "contact", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(ExchangePropertiesRecipientType.MailEnabledContact);
            }
            else if (string.Equals(objectType, "group", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(ExchangePropertiesRecipientType.MailEnabledGroup);
            }
            else if (string.Equals(objectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(ExchangePropertiesRecipientType.RoomMailbox);
            }
            else if (string.Equals(objectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(ExchangePropertiesRecipientType.EquipmentMailbox);
            }
            else if (string.Equals(objectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(ExchangePropertiesRecipientType.LinkedMailbox);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only items named adm-ManagedByList (ignoring case) are changed, by reassigning their
        /// Parameters; other items are left as they are.
        /// </summary>
        private static DirectoryPropertiesSectionItemDto[] ModifyProperties(
            DirectoryPropertiesSectionItemDto[] items, DirectoryTypes directoryTypes)
        {
            foreach (var item in items)
            {
                if (string.Compare(item.Name, "adm-ManagedByList", StringComparison.OrdinalIgnoreCase) == 0)
                    item.Parameters = ModifyManagedByParameters(item.Parameters, directoryTypes);
            }
            return items;
        }

        /// <summary>
        /// Null parameters stay null. For an Azure-only section, managed-by parameters become plain
        /// DN parameters; for OnPremise or All, DN parameters become managed-by parameters. Other
        /// parameter types and other directory values, such as None or a combined set not equal to
        /// All, come back unchanged.
        /// </summary>
        private static DirectoryPropertiesSectionItemParamsDto? ModifyManagedByParameters(
            DirectoryPropertiesSectionItemParamsDto? parameters, DirectoryTypes directoryTypes)
        {
            if (parameters == null)
                return null;
            switch (directoryTypes)
            {
                case DirectoryTypes.AzureAD:
                    // The as cast plus the null-forgiving use in the converter rely on Type
                    // matching the concrete parameters class.
                    return parameters.Type == PropertiesSectionItemType.ManagedBy
                        ? ConvertManagedByParametersToDn(parameters as DirectoryPropertiesSectionItemManagedByParamsDto)
                        : parameters;

                case DirectoryTypes.OnPremise:
                case DirectoryTypes.All:
                    return parameters.Type == PropertiesSectionItemType.DirectoryObject
                        ? ConvertDnParametersToManagedBy(parameters as DirectoryPropertiesSectionItemDnParamsDto)
                        : parameters;

                default:
                    return parameters;
            }
        }

        /// <summary>
        /// Returns a new object; owner types and the hide flag have no place in DN parameters and
        /// are dropped.
        /// </summary>
        private static DirectoryPropertiesSectionItemParamsDto ConvertManagedByParametersToDn(
            DirectoryPropertiesSectionItemManagedByParamsDto? parameters)
        {
            return new DirectoryPropertiesSectionItemDnParamsDto
            {
                RootContainersEnabled = parameters!.RootContainersEnabled,
                RootContainers = parameters.RootContainers,
                CriteriaSettings = parameters.CriteriaSettings,
                ColumnsSettings = parameters.ColumnsSettings,
            };
        }

        /// <summary>
        /// DN parameters carry no owner settings, so the new managed-by parameters get External
        /// owners and the hide flag cleared as fixed defaults.
        /// </summary>
        private static DirectoryPropertiesSectionItemParamsDto ConvertDnParametersToManagedBy(
            DirectoryPropertiesSectionItemDnParamsDto? parameters)
        {
            return new DirectoryPropertiesSectionItemManagedByParamsDto
            {
                RootContainersEnabled = parameters!.RootContainersEnabled,
                RootContainers = parameters.RootContainers,
                CriteriaSettings = parameters.CriteriaSettings,
                ColumnsSettings = parameters.ColumnsSettings,
                OwnersTypes = ManagedByParamsOwnersTypes.External,
                HideManagerCanUpdateMembership = false,
            };
        }

        /// <summary>
        /// A context for modifying the web interface configuration.
        /// </summary>
        protected class ModifyConfigurationContext
        {
            /// <summary>
            /// Gets the schema of the directory source of configuration.
            /// </summary>
            public IServiceDirectorySchema Schema { get; }

            /// <summary>
            /// Gets the specified <see cref="NormalizeFormsAndViewsOptions"/>.
            /// </summary>
            public NormalizeFormsAndViewsOptions Options { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="ModifyConfigurationContext"/> class with the specified
            /// <see cref="IServiceDirectorySchema"/> and <see cref="NormalizeFormsAndViewsOptions"/>.
            /// </summary>
            /// <param name="schema">The schema of the directory source of configuration.</param>
            /// <param name="options">The specified <see cref="NormalizeFormsAndViewsOptions"/>.</param>
            public ModifyConfigurationContext(IServiceDirectorySchema schema, NormalizeFormsAndViewsOptions options)
            {
                Schema = schema;
                Options = options;
            }

            /// <summary>
            /// Returns the object class specified by the name in the <see cref="Schema"/> source without exceptions.
            /// </summary>
            /// <param name="name">Object class name.</param>
            /// <returns>
            /// An <see cref="ObjectClass"/> specified by the <paramref name="name"/> parameter or <see langword="null"/>
            /// if <paramref name="name"/> doesn't refer to an object class.
            /// </returns>
            public ObjectClass? GetObjectClass(string? name)
            {
                var objectClassName = name;
                // The My Account pseudo-type has no schema class of its own, so it is looked up as
                // user; every other name is passed through unchanged.
                if (StringComparer.OrdinalIgnoreCase.Equals(objectClassName, "adm-WebUIMyAccount"))
                    objectClassName = "user";
                return Schema.TryGetObjectClass(objectClassName);
            }
        }

        /// <summary>
        /// Reports whether a previously normalized configuration still matches the current schema;
        /// the service is fetched once when the tracker is created.
        /// </summary>
        private class ChangesTracker : IDirectoryChangesTracker
        {
            private readonly NormalizeFormsAndViewsModifierBase modifier;
            private readonly IAdaxesService service;

            public ChangesTracker(NormalizeFormsAndViewsModifierBase modifier)
            {
                this.modifier = modifier;
                service = modifier.GetAdaxesService();
            }

            /// <summary>
            /// The snapshot is the boxed schema hash returned by a previous call. Example: snapshot
            /// 42 and current hash 42 gives up to date; current hash 43 gives not up to date with
            /// 43 as the new snapshot. A null snapshot, as on a first call, always reports not up
            /// to date.
            /// </summary>
            public TrackDirectoryChangesResult IsUpToDate(object? stateSnapshot)
            {
                modifier.logger.Trace(LogStrings.EnterMethodTemplate,
                    nameof(NormalizeFormsAndViewsModifierBase) + ".ChangesTracker." + nameof(IsUpToDate));

                int modifyTimestampHash = service.ServiceContext.Schema.ModifyTimestampHash;
                // Equals(object) is true only for a boxed int with the same value, so a snapshot
                // of any other type counts as changed.
                if (stateSnapshot == null || !modifyTimestampHash.Equals(stateSnapshot))
                {
                    modifier.logger.Trace(LogStrings.ExitMethodWithResultTemplate,
                        nameof(NormalizeFormsAndViewsModifierBase) + ".ChangesTracker." + nameof(IsUpToDate), false);
                    return new TrackDirectoryChangesResult(false, modifyTimestampHash);
                }

                modifier.logger.Trace(LogStrings.ExitMethodWithResultTemplate,
                    nameof(NormalizeFormsAndViewsModifierBase) + ".ChangesTracker." + nameof(IsUpToDate), true);
                // The current hash is returned in both branches so the caller can store it as the
                // next snapshot.
                return new TrackDirectoryChangesResult(true, modifyTimestampHash);
            }
        }
    }
}
