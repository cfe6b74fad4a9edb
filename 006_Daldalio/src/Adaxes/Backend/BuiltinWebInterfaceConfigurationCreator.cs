/*
 * Builds the default settings DTO for one built-in web interface configuration.
 * CreateConfigDtoCore is where everything is put together: it fills a single
 * WebInterfaceConfigurationDto by calling, in the order the initializer lists them, hooks that
 * derived classes must supply (actions, home page content and charts, navigation, reports flag,
 * config id) and virtual hooks that have defaults here (home page header and cards, browsing
 * filter, columns, statuses, photos, quick select and filter). Sign-in sections come from static
 * calls on CommonSignInConfigurationCreator. Protected static helpers let derived classes extend
 * the browsing type list or build quick select and filter items with their own enabled states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
    /// <summary>
    /// Base class for web interface configuration creator classes that are responsible
    /// for creating built-in configurations and returning them in a DTO format.
    /// </summary>
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
    {
        #region Fields

        /// <summary>
        /// Shared icon index given to every browsing object type created in this class, including
        /// the mailbox types added by AddMailboxObjectTypesForBrowsing. It is internal, so other
        /// classes in the assembly can set or compare against the same value.
        /// </summary>
        internal const int DefaultIconIndex = -1;

        private const string defaultMailboxAlias = "%username%";

        #endregion

        #region Protected members

        /// <summary>
        /// Each derived class returns its own fixed GUID. CreateConfigDtoCore copies it straight
        /// into the DTO's Id, so two creators returning the same GUID would produce DTOs with the
        /// same Id.
        /// </summary>
        protected abstract Guid BuiltinConfigId { get; }

        /// <summary>
        /// Fixed directory object class for every configuration built by this creator. It overrides
        /// the base member, and derived classes inherit it unchanged unless they override it again.
        /// </summary>
        protected override string ObjectClass
        {
            get { return "adm-WebUITypeConfiguration"; }
        }

        /// <summary>
        /// Creates and returns a DTO of a built-in web interface configuration.
        /// </summary>
        /// <returns>A DTO of a built-in web interface configuration.</returns>
        protected override WebInterfaceConfigurationDtoBase CreateConfigDtoCore()
        {
            // C# evaluates object initializer assignments in the order they are written. The hooks
            // therefore run one after another in this order, from CreateActions through
            // CreateAdvancedParameters. An override that depends on state set by an earlier hook
            // relies on this order, so reordering the lines can change the results. DisplayName is
            // left empty, Enabled, SearchEnabled and UseCommonSignInSettings are fixed to true,
            // and PageFooter always gets a default-constructed object that no hook can replace.
            WebInterfaceConfigurationDto webInterfaceConfigurationDto = new WebInterfaceConfigurationDto							
                                                                    {
																		Id = BuiltinConfigId,
                                                                        DisplayName = string.Empty,
                                                                        Enabled = true,
                                                                        Name = this.Name,
                                                                        Actions = this.CreateActions(),
                                                                        HomePageEnabled = IsHomePageEnabled(),
                                                                        HomePageHeader = CreateHomePageHeader(),
                                                                        HomePageContent = CreateHomePageContent(),
                                                                        HomePageCharts = CreateHomePageCharts(),
                                                                        HomePageCards = CreateHomePageCards(),
                                                                        BrowsingFilter = CreateBrowsingFilter(),
                                                                        Navigation = CreateNavigation(),
                                                                        Columns = CreateColumns(),
                                                                        AccountAndPasswordStatuses = CreateAccountAndPasswordStatuses(),
                                                                        UserImages = CreateUserImages(),
                                                                        PageFooter = new PageFooterSettingsDto(),
                                                                        QuickSelectAndFilter = CreateQuickSelectAndFilter(),
                                                                        FormsAndViews = this.CreateFormsAndViews(),
                                                                        Operations = this.CreateOperations(),
                                                                        ExecutionLog = CreateExecutionLog(),
                                                                        SearchEnabled = true,
                                                                        Search = CreateSearch(),
                                                                        ReportsEnabled = IsReportsEnabled(),
                                                                        Reports = this.CreateReports(),
                                                                        Components = CreateComponents(),
                                                                        UseCommonSignInSettings = true,
                                                                        AccessControlForUsers = CommonSignInConfigurationCreator.CreateAccessControl(),
                                                                        AccessControlForWebServers = CommonSignInConfigurationCreator.CreateAccessControlForServers(),
                                                                        AutoLogon = CommonSignInConfigurationCreator.CreateAutoLogon(),
                                                                        BruteForceProtection = CommonSignInConfigurationCreator.CreateBruteForceProtection(),
                                                                        SignInUsernameSettings = CommonSignInConfigurationCreator.CreateSignInUsernameSettings(),
                                                                        IdleSignOut = CreateIdleSignOutSettings(),
																		AdvancedParameters = CreateAdvancedParameters()
                                                                };
            // The complete DTO is returned. Nothing is cached, so every call builds fresh objects
            // and calls every hook again.
            return webInterfaceConfigurationDto;
        }

        /// <summary>
        /// Creates the settings that define the actions available in a given configuration.
        /// </summary>
        protected abstract ActionsSettingsDto CreateActions();

        /// <summary>
        /// Determines whether the home page should be enabled or not.
        /// This value is used when creating the configuration settings.
        /// </summary>
        /// <returns>True if the home page should be enabled.</returns>
        protected virtual bool IsHomePageEnabled()
        {
            // Default for derived classes that do not override this. The result goes only into
            // HomePageEnabled; the header, content, charts and cards are still created whether or
            // not the page is enabled.
            return true;
        }

        /// <summary>
        /// Creates the settings for the home page header of a configuration.
        /// The home page header settings are  used when building a configuration.
        /// </summary>
        /// <returns>The settings that define a configuration's home page header.</returns>
        protected virtual HomePageHeaderSettingsDto CreateHomePageHeader()
        {
            // User info is hidden in the header by default. All other header properties keep the
            // defaults of HomePageHeaderSettingsDto.
            return new HomePageHeaderSettingsDto { DisplayUserInfo = false };
        }

        /// <summary>
        /// Created settings that define a given configuration's home page content settings.
        /// </summary>
        /// <returns>Settings that define a configuration's home page content.</returns>
        protected abstract HomePageContentSettingsDto CreateHomePageContent();

        /// <summary>
        /// Creates settings that define a configuration's home page chart settings.
        /// </summary>
        /// <returns>Settings that define a configuration's home page chart settings.</returns>
        protected abstract HomePageChartsSettingsDto CreateHomePageCharts();

        /// <summary>
        /// Creates the navigation settings of a configuration.
        /// </summary>
        /// <returns>Settings that define a configuration's navigation.</returns>
        protected abstract NavigationSettingsDto CreateNavigation();

        /// <summary>
        /// Create the home page cards setting.
        /// </summary>
        /// <returns>The home page's cards setting.</returns>
        protected virtual HomePageCardsSettingsDto CreateHomePageCards()
        {
            // All four cards start disabled. The change-password card still carries a 7-day
            // expiration window and a 3-day highlight with highlighting on, so an override that
            // only flips Enabled to true keeps these numbers.
            return new HomePageCardsSettingsDto()
            {
                PasswordSelfServicePane = new PasswordSelfServiceHomePageCardDto()
                {
                    Enabled = false
                },
                ChangePasswordPane = new ChangePasswordHomePageCardDto()
                {
                    Enabled = false,
                    PasswordExpirationDays = 7,
                    DisplayIfPasswordExpires = false,
                    HighlightDays = 3,
                    Highlight = true,
                },
                MyAccountPane = new HomePageCardDto()
                {
                    Enabled = false
                },
                MultifactorAuthenticationPane = new HomePageCardDto()
                {
                Enabled = false
                }
            };
        }

        /// <summary>
        /// Creates the settings that define how the web interface can browse the domain.
        /// </summary>
        /// <returns>Settings that define how the user can browse the domain in the web interface.</returns>
        protected virtual BrowsingFilterSettingsDto CreateBrowsingFilter()
        {
            // Fixed list of eight object types: three container types (organizationalUnit,
            // container, builtinDomain) and five leaf types, all using DefaultIconIndex. Common
            // criteria across all types are disabled. Per-type criteria are attached afterwards by
            // the loop below.
            BrowsingFilterSettingsDto result = new BrowsingFilterSettingsDto
            {
                ObjectTypes = new[]
                {
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "organizationalUnit",
                        
                        IsContainer = true, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "container",
                        
                        IsContainer = true, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "builtinDomain",
                        
                        IsContainer = true, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "computer",
                        
                        IsContainer = false, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "contact",
                        
                        IsContainer = false, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "group",
                        
                        IsContainer = false, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "user",
                        
                        IsContainer = false, IconIndex = DefaultIconIndex
                    },
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "printQueue",
                        
                        IsContainer = false, IconIndex = DefaultIconIndex
                    },
                },
                CommonCriteria = new CriteriaItemSettingsDto { Enabled = false }
            };

            // Runs only over the entries in the array built above. Types added later, for example
            // through AddMailboxObjectTypesForBrowsing after this method returns, are never passed
            // to GetTypeCriteriaForBrowsingFilter here.
            foreach (var typeSettings in result.ObjectTypes)
            {
                // Hook lookup by the object type string, such as "user" or "group". The base
                // implementation returns null for every type.
                var criteria = this.GetTypeCriteriaForBrowsingFilter(typeSettings.ObjectType);
                // A null result leaves Criteria unset on that entry, so the type is browsed
                // without a type-specific filter. With the base hook this is true of all eight
                // types.
                if (criteria != null)
                {
                    // The direct cast requires ToDto to return a CompoundCriteriaItemDto. Any
                    // other DTO type makes the cast throw InvalidCastException, and the exception
                    // leaves the whole browsing filter unbuilt.
                    typeSettings.Criteria = new CriteriaItemSettingsDto
                    {
                        Enabled = true,
                        Item = (CompoundCriteriaItemDto)criteria.ToDto()
                    };
                }
            }

            return result;
        }

        /// <summary>
        /// Per-type criteria hook for CreateBrowsingFilter. Overrides return a compound criteria
        /// item to restrict which objects of that type are shown, or null to leave the type
        /// unrestricted.
        /// </summary>
        protected virtual CompoundCriteriaItem GetTypeCriteriaForBrowsingFilter(string objectType)
        {
            return null;
        }

        /// <summary>
        /// Appends three mailbox object types to an existing browsing filter. settings.ObjectTypes
        /// must not be null, because the List constructor throws ArgumentNullException on null. The
        /// method does not check for duplicates, so a second call on the same settings appends the
        /// three types again.
        /// </summary>
        protected static void AddMailboxObjectTypesForBrowsing(BrowsingFilterSettingsDto settings)
        {
            // Order matters: the new entries follow the existing ones in this order. The appended
            // entries are leaf types with no Criteria.
            var mailboxObjectTypes = new[] { "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" };
            // Arrays cannot grow, so the existing entries are copied into a list, the new ones are
            // appended, and a new array is assigned back.
            List<BrowsingObjectTypeSettingsDto> objectTypeSettingsList = 
                new List<BrowsingObjectTypeSettingsDto>(settings.ObjectTypes);

            // Example: starting from the eight default types, the result has eleven entries, with
            // the mailbox types at indexes 8 to 10.
            foreach (var mailboxObjectType in mailboxObjectTypes)
            {
                objectTypeSettingsList.Add(
                    new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = mailboxObjectType,
                        
                        IsContainer = false, IconIndex = DefaultIconIndex
                    });
            }

            // Replaces the array reference on the passed settings object. Code still holding the
            // old array does not see the added types.
            settings.ObjectTypes = objectTypeSettingsList.ToArray();
        }

        /// <summary>
        /// Creates the settings that specify the columns that are available for browsing, and the columns
        /// to be shown in the data table components.
        /// </summary>
        /// <returns>The settings that describe the columns to be shown in the web interface.</returns>
        private BrowsingColumnsSettingsDto CreateColumns()
        {
            // One column set per grid component, built by walking every enum value.
            var componentColumns = new List<ComponentColumnsDto>();
            // Enum.GetValues returns the declared values in ascending numeric order, so the
            // component column array follows the enum's numbering. A new enum member is picked up
            // automatically and gets columns from CreateComponentColumnSettings.
            foreach (GridViewComponent component in Enum.GetValues(typeof(GridViewComponent)))
            {
                switch (component)
                {
                    // These three values produce no entry in ComponentColumns at all. They do not
                    // get an empty column set.
                    case GridViewComponent.Unspecified:
                    case GridViewComponent.DomainObjects:
                    case GridViewComponent.Users:
                        // skip the above types - they are not used, or use their own column set
                        break;
                    // Every other component gets columns from the virtual
                    // CreateComponentColumnSettings, so derived classes can change per-component
                    // columns without touching this loop.
                    default:
                        {
                            componentColumns.Add(new ComponentColumnsDto
                            {
                                Component = component,
                                Columns = CreateComponentColumnSettings(component)
                            });
                        }
                        break;
                }
            }

            // AvailableColumns is the full pool offered for browsing. ComponentColumns holds the
            // columns each component actually shows. The names in the per-component sets, such as
            // "adm-VirtualColumnParent", also appear in the default pool.
            BrowsingColumnsSettingsDto result = new BrowsingColumnsSettingsDto
            {
                AvailableColumns = GetAvailableBrowsingColumns(),
                ComponentColumns = componentColumns.ToArray(),
            };
            return result;
        }

        /// <summary>
        /// Builds the pool in three parts, in this order: the overridable attribute list, then the
        /// fixed virtual column names, then AttributeNames.AdaxesCustomAttributes. No duplicates
        /// are removed, so an override of GetAvailableBrowsingColumnAttributes that returns a name
        /// from the other two parts makes it appear twice.
        /// </summary>
        protected virtual string[] GetAvailableBrowsingColumns()
        {
            var result = new List<string>();
            // The only overridable part of the pool. Derived classes change which plain attributes
            // are offered, while the virtual and custom columns are always added after them.
            result.AddRange(GetAvailableBrowsingColumnAttributes());
            // Virtual column names are added unconditionally. The grouping comments mark which
            // ones apply to users or groups, but every configuration gets all of them in its pool.
            result.AddRange(new[]
                                {
                                    // virtual columns
                                    "adm-VirtualColumnParent",
                                    "adm-VirtualColumnDomain",
                                    "adm-VirtualColumnType",
                                    "adm-VirtualColumnAccountExpired",
                                    "adm-VirtualColumnAccountLockedOut",
                                    "adm-VirtualColumnPasswordExpired",

                                    // for users only
                                    "adm-VirtualColumnUseAes",
                                    "adm-VirtualColumnReadOnlyDomainController",
                                    "adm-VirtualColumnCannotBeDelegated",
                                    "adm-VirtualColumnDisabled",
                                    "adm-VirtualColumnKerberosPreAuthNotRequired",
                                    "adm-VirtualColumnMustChangePassword",
                                    "adm-VirtualColumnPasswordNeverExpires",
                                    "adm-VirtualColumnPasswordNotRequired",
                                    "adm-VirtualColumnReversiblePassword",
                                    "adm-VirtualColumnSmartcardRequired",
                                    "adm-VirtualColumnTrustedForDelegation",
                                    "adm-VirtualColumnUseDesEncryptionTypes",

                                    // for groups only
                                    "adm-VirtualColumnGroupTypeNoScope",
                                    "adm-VirtualColumnGroupScope",
                                    "adm-VirtualColumnGroupTypeAndScope",

                                    "adm-VirtualColumnComputerType",

                                    "adm-VirtualColumnAuthenticatorApps",
                                    "adm-VirtualColumnGroupMembershipType",
                                    "adm-VirtualColumnGroupMembershipUpdateSchedule",
                                    "adm-VirtualColumnGroupMembershipLastUpdateDuration",
                                    "adm-VirtualColumnVisibility",
                                    "adm-VirtualColumnDirectoryType",
                                    "adm-VirtualColumnGuest",
                                });
            // The custom attribute names come last, so their positions depend on how many entries
            // the two earlier parts contributed.
            result.AddRange(AttributeNames.AdaxesCustomAttributes);

            // A new array is returned on every call.
            return result.ToArray();
        }

        /// <summary>
        /// Returns the list of available columns for the Browsing tab.
        /// </summary>
        /// <returns>The list of available column attributes for the Browsing tab.</returns>
        protected virtual string[] GetAvailableBrowsingColumnAttributes()
        {
            // Default plain attribute list for the browsing column pool. A new array is built on
            // every call, so callers may modify the result without affecting later calls.
            return new[]                 
            {
                "name",
                "description",
                "title",
                "mail",
                "telephoneNumber",
                "mobile",
                "accountExpires",
                "altRecipient",
                "assistant",
                "c",
                "carLicense",
                "co",
                "company",
                "countryCode",
                "department",
                "departmentNumber",
                "directReports",
                "displayName",
                "distinguishedName",
                "division",
                "employeeID",
                "employeeNumber",
                "employeeType",
                "extensionAttribute1",
                "extensionAttribute2",
                "extensionAttribute3",
                "extensionAttribute4",
                "extensionAttribute5",
                "extensionAttribute6",
                "extensionAttribute7",
                "extensionAttribute8",
                "extensionAttribute9",
                "extensionAttribute10",
                "extensionAttribute11",
                "extensionAttribute12",
                "extensionAttribute13",
                "extensionAttribute14",
                "extensionAttribute15",
                "facsimileTelephoneNumber",
                "givenName",
                "homeDirectory",
                "homeDrive",
                "homeMDB",
                "homePhone",
                "homePostalAddress",
                "houseIdentifier",
                "info",
                "initials",
                "l",
                "lastLogonTimestamp",
                "location",
                "logonHours",
                "mailNickname",
                "manager",
                "msDS-User-Account-Control-Computed",
                "o",
                "operatingSystem",
                "operatingSystemVersion",
                "otherFacsimileTelephoneNumber",
                "otherHomePhone",
                "otherMobile",
                "otherTelephone",
                "personalTitle",
                "physicalDeliveryOfficeName",
                "physicalLocationObject",
                "postalAddress",
                "postalCode",
                "postOfficeBox",
                "preferredLanguage",
                "profilePath",
                "proxyAddresses",
                "pwdLastSet",
                "roomNumber",
                "sAMAccountName",
                "secretary",
                "seeAlso",
                "sn",
                "st",
                "street",
                "streetAddress",
                "Url",
                "userAccountControl",
                "userWorkstations",
                "whenChanged",
                "whenCreated",
                "wWWHomePage",
                "msExchResourceCapacity",
                "adm-GroupMembershipLastUpdateDate",
                "managedBy",
                "adm-ManagedByList",
                "adm-Owners",
                "ageGroup",
                "birthday",
                "costCenter",
                "creationType",
                "employeeHireDate",
                "employeeLeaveDateTime",
                "interests",
                "pastProjects",
                "schools",
                "skills",
                "allowExternalSenders",
                "autoSubscribeNewMembers",
                "hideFromOutlookClients",
                "renewedDateTime",
                "responsibilities",
                "theme",
                "adm-AzureId",
                "onPremisesDomainName",
                "onPremisesLastSyncDateTime",
                "adm-AzureDynamicMembership",
                "onPremisesSecurityIdentifier",
                "onPremisesImmutableId",
                "onPremisesObjectGuid",
                "onPremisesSyncEnabled",
            };
        }

        /// <summary>
        /// Creates the settings that define which columns are supposed to be shown for the given component.
        /// </summary>
        /// <param name="component">The component for which to create the settings.</param>
        /// <returns>The created settings object.</returns>
        protected virtual ColumnsDto CreateComponentColumnSettings(GridViewComponent component)
        {
            // Sets of column names with an optional sort. Cases without a SortByDto pass only the
            // column array to the ColumnsDto constructor.
            switch (component)
            {
                // Object selection shows name, parent and description, sorted ascending by name.
                case GridViewComponent.ObjectSelection:
                    return new ColumnsDto(new[] { "name", "adm-VirtualColumnParent", "description" }, new SortByDto("name", SortDirection.Asc));
                // Profile manager lookup shows only the name column and has no sort.
                case GridViewComponent.ProfilesManagersLookup:
                    return new ColumnsDto(new[] { "name" });
                // Location selection shows the same three columns as object selection but sorts by
                // the type virtual column, which is not one of its shown columns.
                case GridViewComponent.LocationSelection:
                    return new ColumnsDto(new[] { "name", "adm-VirtualColumnParent", "description" }, new SortByDto("adm-VirtualColumnType", SortDirection.Asc));
                // Both user pickers share one set of five columns: name, title, mail,
                // telephoneNumber and mobile, sorted by name.
                case GridViewComponent.UserSelection:
                case GridViewComponent.UsersLookupPage:
                    return new ColumnsDto(new[] { "name", "title", "mail", "telephoneNumber", "mobile" }, new SortByDto("name", SortDirection.Asc));
                // Computer selection and contact lookup show name and description sorted by name.
                // The default case below shows the same two columns without a sort.
                case GridViewComponent.ComputerSelection:
                case GridViewComponent.ContactsLookup:
                    return new ColumnsDto(new[] { "name", "description" }, new SortByDto("name", SortDirection.Asc));
                // Reached by every component without its own case that CreateColumns did not skip.
                // These get name and description with no sort order.
                default:
                    return new ColumnsDto(new[] { "name", "description" });
            }
        }

        /// <summary>
        /// Creates the settings that specify how account and password statuses are handled for a given configuration.
        /// </summary>
        /// <returns>Account and password status handling configuration settings.</returns>
        protected virtual AccountPasswordStatusSettingsDto CreateAccountAndPasswordStatuses()
        {
            // By default all statuses are enabled. Account expiration uses a 7-day window and
            // password expiration a 3-day window.
            return new AccountPasswordStatusSettingsDto
                       {
                           Enabled = true,
                           AccountExpirationDays = 7,
                           PasswordExpirationDays = 3,
                           Statuses = AccountPasswordStatuses.All
                       };
        }

        /// <summary>
        /// Creates configuration settings that specify how photos are handled for a given configuration.
        /// </summary>
        /// <returns>Configuration settings that specify how photos are handled.</returns>
        protected virtual UserImagesSettingsDto CreateUserImages()
        {
            // Custom photo property support is off. The other photo settings keep the DTO's
            // defaults.
            return new UserImagesSettingsDto
                       {
                           CustomPropertyEnabled = false
                       };
        }

        /// <summary>
        /// Creates the settings that specify what 'quick select' and 'quick filter' items are available on the Browsing tab.
        /// </summary>
        /// <returns>The settings that specify what 'quick select' and 'quick filter' items are available on the Browsing tab.</returns>
        protected virtual QuickSelectFilterSettingsDto CreateQuickSelectAndFilter()
        {
            // Default overload: enableItems is true and the dictionary is empty, so no item has an
            // override. Every one of the twelve quick select and filter items ends up enabled.
            return CreateQuickSelectAndFilter(true, new Dictionary<QuickSelectQuickFilterItem, bool>());
        }

        /// <summary>
        /// Builds the fixed list of twelve items. Each item is enabled if checkStates has a value
        /// for it, and otherwise takes enableItems. checkStates must not be null, because the
        /// lookup calls TryGetValue on it.
        /// </summary>
        protected static QuickSelectFilterSettingsDto CreateQuickSelectAndFilter(bool enableItems, Dictionary<QuickSelectQuickFilterItem, bool> checkStates)
        {
            // Priorities go from 10 to 120 in steps of 10, in the order listed. The first five
            // items (users through containers) have InMore false, and the remaining seven have
            // InMore true.
            var quickSelectQuickFilterItems = new[]
            {
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.Users,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.Users, enableItems, checkStates),
                    Priority = 10,
                    InMore = false,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.Groups,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.Groups, enableItems, checkStates),
                    Priority = 20,
                    InMore = false,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.Computers,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.Computers, enableItems, checkStates),
                    Priority = 30,
                    InMore = false,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.OUs,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.OUs, enableItems, checkStates),
                    Priority = 40,
                    InMore = false,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.Containers,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.Containers, enableItems, checkStates),
                    Priority = 50,
                    InMore = false,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.Contacts,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.Contacts, enableItems, checkStates),
                    Priority = 60,
                    InMore = true,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.PrinterQueues,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.PrinterQueues, enableItems, checkStates),
                    Priority = 70,
                    InMore = true,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.YourManagedObjects,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.YourManagedObjects, enableItems, checkStates),
                    Priority = 80,
                    InMore = true,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.DisabledUsers,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.DisabledUsers, enableItems, checkStates),
                    Priority = 90,
                    InMore = true,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.LockedUsers,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.LockedUsers, enableItems, checkStates),
                    Priority = 100,
                    InMore = true,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.ExpiredUserAccounts,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.ExpiredUserAccounts, enableItems, checkStates),
                    Priority = 110,
                    InMore = true,
                },
                new QuickSelectFilterItemDto
                {
                    Id = QuickSelectQuickFilterItem.ExpiredUserPasswords,
                    Enabled = GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem.ExpiredUserPasswords, enableItems, checkStates),
                    Priority = 120,
                    InMore = true,
                },
            };

            // SelectItems and FilterItems are given the same array instance. Changing an item or
            // element through one property also changes what the other shows, so the two lists
            // cannot be set apart without creating a separate array first.
            return new QuickSelectFilterSettingsDto { SelectItems = quickSelectQuickFilterItems, FilterItems = quickSelectQuickFilterItems };
        }

        /// <summary>
        /// An explicit entry in checkStates always wins, whether it is true or false. defaultValue
        /// is used only when the item is missing. Example: with defaultValue false and checkStates
        /// containing Users set to true, Users returns true and LockedUsers returns false.
        /// </summary>
        protected static bool GetQuickSelectAndFilterItemValue(QuickSelectQuickFilterItem item, bool defaultValue, Dictionary<QuickSelectQuickFilterItem, bool> checkStates)
        {
            bool value;
            if (checkStates.TryGetValue(item, out value))
            {
                return value;
            }

            return defaultValue;
        }

        #region Operations

        /// <summary>
        /// Per-operation decision left to each derived class. It receives the operation DTO and
        /// returns whether that operation is enabled in this configuration.
        /// </summary>
        protected abstract bool IsOperationEnabled(OperationDtoBase operation);

        #endregion

        /// <summary>
        /// Creates the settings that define advanced search settings for the current configuration.
        /// </summary>
        /// <returns>Settings that define advanced search settings for the current configuration.</returns>
        protected abstract SearchObjectTypeDto[] CreateAdvancedSearchSettings();

        /// <summary>
        /// Creates the settings that define quick search settings for the current configuration.
        /// </summary>
        /// <returns>Settings that define quick search settings for the current configuration.</returns>
        protected abstract SearchObjectTypeDto[] CreateQuickSearchSettings();

        /// <summary>
        /// Determines whether the reports functionality should be enabled for the current configuration or not.
        /// This value is used when creating the configuration settings.
        /// </summary>
        /// <returns>True if the reports functionality should be enabled; otherwise false.</returns>
        protected abstract bool IsReportsEnabled();

        /// <summary>
        /// Returns nothing, so implementations fill in the ComponentsSettingsDto passed to them
        /// instead of returning a new one.
        /// </summary>
        protected abstract void InitComponents(ComponentsSettingsDto components);

        #endregion
    }
}
