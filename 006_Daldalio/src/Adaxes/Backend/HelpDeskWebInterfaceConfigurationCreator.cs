/*
 * Builds the built-in "HelpDesk" web interface configuration by overriding the hooks of
 * BuiltinWebInterfaceConfigurationCreator. Some hooks build their settings from scratch: actions,
 * home page items and charts, navigation, search types and reports. Others take the object the
 * base class produced and patch a few flags: the browsing filter, the Exchange settings for four
 * mailbox kinds, and the components passed to InitComponents. The class holds no fields, so each
 * hook stands alone. They share only the inherited helpers, such as CreateReportArguments and
 * CreateReportScopeEverywhere, and a common set of report ids that reappear in the reports list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Backend;

/// <summary>
/// Silences two analyzer rules for the whole class, so unused private members and parameters here
/// raise no warnings.
/// </summary>
[SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "Framework reference")]
[SuppressMessage("Code Quality", "IDE0060:Remove unused parameter",
    Justification = "Arguments of protected and private methods are intentionally unused"
                    + " and reserved for equivalently structured interface/base calls/overrides")]
internal class HelpDeskWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
{
    /// <summary>
    /// The identity properties below are plain constants; the class computes none of them.
    /// </summary>
    protected override string Name => "HelpDesk";

    /// <summary>
    /// This id and BuiltInObjectId read two different constants from WebInterfaceConstants, so
    /// swapping them would swap what each one identifies.
    /// </summary>
    protected override Guid BuiltinConfigId => WebInterfaceConstants.HelpDeskConfigurationId;

    protected override Guid BuiltInObjectId => WebInterfaceConstants.HelpDeskBuiltInConfigurationId;

    /// <summary>
    /// Returns a key-style string in the same "Configuration." form used for the titles in this
    /// class, not literal display text.
    /// </summary>
    protected override string Description => "Configuration.DescriptionBuiltinHelpDesc";

    /// <summary>
    /// Puts every action inside the single user-management group and leaves the top-level Actions
    /// list empty.
    /// </summary>
    protected override ActionsSettingsDto CreateActions()
    {
        // Approval settings come from a default-constructed DTO, so none of their values are set
        // here.
        var actions = new ActionsSettingsDto
        {
            Actions = [],
            Groups =
            [
                CreateUserManagementGroup()
            ],
            ApprovalsSettings = new MyApprovalsRequestsSettingsDto()
        };

        return actions;
    }

    /// <summary>
    /// Lists five home page content items, and every one is created with Enabled = false.
    /// </summary>
    protected override HomePageContentSettingsDto CreateHomePageContent()
    {
        // The three report items call CreateReportArguments with false as the second argument,
        // while every chart below passes true.
        var supportedContentItems = new HomePageContentSettingsDto
        {
            Items =
            [
                new ReportHomePageContentItemDto
                {
                    // Each report item passes its own fixed identifier string to
                    // CreateReportScopeEverywhere; the strings are all different and should stay
                    // that way when items are added.
                    Enabled = false,
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidLockedUsers,
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidLockedUsers,
                        false,
                        CreateReportScopeEverywhere("5e7a2c9f-1d48-4e83-9b6a-3c2f8d1a4e88")),
                    ColumnsCustomization = new ColumnsCustomizationDto()
                },

                new ReportHomePageContentItemDto
                {
                    Enabled = false,
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords,
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords,
                        false,
                        CreateReportScopeEverywhere("9a2d6f1c-7b35-4c8e-8f4a-6d1e3b9c2f99"),
                        new Tuple<string, object?>[]
                        {
                            new("param-HideDisabledAndExpired", 1)
                        }),
                    ColumnsCustomization = new ColumnsCustomizationDto()
                },

                new ReportHomePageContentItemDto
                {
                    Enabled = false,
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon,
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon,
                        false,
                        CreateReportScopeEverywhere("2c8e1a4d-5f97-4b63-9a2e-7c3d1f8a5b10"),
                        new Tuple<string, object?>[]
                        {
                            new("param-HideDisabledAndExpired", 1)
                        }),
                    ColumnsCustomization = new ColumnsCustomizationDto()
                },

                new MyManagedObjectsHomePageContentItemDto
                {
                    Enabled = false,
                    Title = "Configuration.MyManagedObjectsPaneTitle",
                    ColumnsCustomization = new ColumnsCustomizationDto()
                },

                new BusinessUnitsHomePageContentItemDto
                {
                    Enabled = false,
                    Title = "Configuration.BusinessUnits",
                    ColumnsCustomization = new ColumnsCustomizationDto()
                }
            ]
        };

        // The order of the collection initializer is the order of Items: three report panes, then
        // managed objects, then business units.
        return supportedContentItems;
    }

    /// <summary>
    /// Defines eight charts, each with Enabled = true, inside a container whose own Enabled is
    /// false.
    /// </summary>
    protected override HomePageChartsSettingsDto CreateHomePageCharts()
    {
        // ForceUseTotalCountChart is true for only three charts: recently created users, cannot
        // change own password, and smart card logon users.
        var supportedContentCharts = new HomePageChartsSettingsDto
        {
            Enabled = false,
            Charts =
            [
                new HomePageChartItemDto
                {
                    // Every chart's ReportId is repeated as the first argument of
                    // CreateReportArguments; when changing a chart, change both together.
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidUsers,
                    ForceUseTotalCountChart = false,
                    Title = "Configuration.UsersChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidUsers,
                        true,
                        CreateReportScopeEverywhere("6f1b3d8a-2e64-4e9c-8a5f-1d7c2b3a9e21")),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedUsers,
                    ForceUseTotalCountChart = true,
                    Title = "Configuration.RecentlyCreatedUsersChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedUsers,
                        true,
                        CreateReportScopeEverywhere("1d9a4c7e-8b52-4f63-9c1a-4e2f7b8d3a32")),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange,
                    ForceUseTotalCountChart = false,
                    Title = "Configuration.LastPasswordChangeChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange,
                        true,
                        CreateReportScopeEverywhere("7b3e1f2a-9c64-4b85-8d2a-5f1c9e3a6d43"),
                        new Tuple<string, object?>[]
                        {
                            new("param-Highlight", 0)
                        }),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword,
                    ForceUseTotalCountChart = true,
                    Title = "Configuration.CannotChangeOwnPasswordChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword,
                        true,
                        CreateReportScopeEverywhere("d2f4a7c9-1e63-4b8d-9a2f-6c1e3b7a5d01")),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers,
                    ForceUseTotalCountChart = true,
                    Title = "Configuration.SmartCardLogonUsersChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers,
                        true,
                        CreateReportScopeEverywhere("4a9e2d7c-8b15-4f63-9c7a-2e1d6b3f8a12")),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration,
                    ForceUseTotalCountChart = false,
                    Title = "Configuration.AccountExpirationChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration,
                        true,
                        CreateReportScopeEverywhere("c7a1e4d9-5f28-4b6c-8e3a-9d2f1a7b6c23")),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
                    ForceUseTotalCountChart = false,
                    Title = "Configuration.LogonHoursChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
                        true,
                        CreateReportScopeEverywhere("1e8c3a5d-7b94-4f62-9a1e-3c7d2f8b4a34")),
                    Enabled = true
                },

                new HomePageChartItemDto
                {
                    ReportId = WellKnownBuiltinConfigObjects.ReportGuidLogonComputers,
                    ForceUseTotalCountChart = false,
                    Title = "Configuration.LogonComputersChartTitle",
                    ReportArguments = CreateReportArguments(
                        WellKnownBuiltinConfigObjects.ReportGuidLogonComputers,
                        true,
                        CreateReportScopeEverywhere("9b2d6f1a-4c73-4e85-8a2d-5f1c7b3a9e45")),
                    Enabled = true
                }
            ]
        };

        // Each chart id also appears in the SpecificReports list built by CreateReports.
        return supportedContentCharts;
    }

    /// <summary>
    /// Sets all navigation flags explicitly, so nothing is left to the DTO's defaults.
    /// </summary>
    protected override NavigationSettingsDto CreateNavigation()
    {
        // All four path flags are off. Browsing is on for search and object selection. In the main
        // menu, plain browsing and the directory node are off, but the business units node is on.
        var navigation = new NavigationSettingsDto
        {
            PathsEnabled = false,
            PathsInMouseoverPopups = false,
            PathInObjectSelection = false,
            PathsInObjectViews = false,
            BrowsingEnabled = true,
            BrowsingInSearch = true,
            BrowsingInObjectSelection = true,
            BrowsingInMainMenu = false,
            BrowsingInMainMenuDirectoryNode = false,
            BrowsingInMainMenuBusinessUnitsNode = true
        };

        return navigation;
    }

    /// <summary>
    /// Starts from the base filter and extends it, so anything the base adds is kept.
    /// </summary>
    protected override BrowsingFilterSettingsDto CreateBrowsingFilter()
    {
        // The base filter must exist first, because the next call works on this instance.
        var browsingFilter = base.CreateBrowsingFilter();

        // Called for its effect on browsingFilter; any value it might return is not used.
        AddMailboxObjectTypesForBrowsing(browsingFilter);

        return browsingFilter;
    }

    /// <summary>
    /// Only "user" and "group" get special criteria here; the match ignores case, so "User" or
    /// "GROUP" take the same branches, and any other type falls through to the base.
    /// </summary>
    protected override CompoundCriteriaItem? GetTypeCriteriaForBrowsingFilter(string objectType)
    {
        // For a user, the result is a Not compound that wraps one "ne true" test on
        // isCriticalSystemObject.
        if (string.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase))
        {
            // We use SimpleCriteriaItem and not a TypeCriteriaItem as UI needs
            // to display the attribute name in the filter tooltip.

            // Double negation for CompoundCriteriaItem.
            return new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.Not,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        // The name is given as a string, so it must match the directory attribute
                        // name exactly.
                        Property = "isCriticalSystemObject", // IADs.IsCriticalSystemObject
                        Operator = "ne",
                        Values = { true }
                    }
                }
            };
        }

        // Groups use the inherited not-system-groups criteria instead of building one inline.
        if (string.Equals(objectType, "group", StringComparison.OrdinalIgnoreCase))
        {
            return CreateNotSystemGroupsCriteria();
        }

        // For example, "computer" reaches this line and gets whatever the base class returns for
        // it.
        return base.GetTypeCriteriaForBrowsingFilter(objectType);
    }

    /// <summary>
    /// The Exchange overrides here change the object the base built, so they assume Delegation and
    /// its FullAccessSettings are not null; otherwise setting the flag throws
    /// NullReferenceException.
    /// </summary>
    protected override ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForMailbox()
    {
        // Only one flag differs from the base for a regular mailbox; everything else is kept as
        // the base set it.
        var result = base.CreateExchangePropertiesSettingsForMailbox();
        // Hide "Show default delegates" checkbox by default.
        result.Delegation.FullAccessSettings.DoNotShowDefaultDelegatesEnabled = true;

        return result;
    }

    /// <summary>
    /// Unlike the other mailbox kinds, the shared mailbox turns off delegation options instead of
    /// only hiding the default delegates checkbox.
    /// </summary>
    protected override ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForSharedMailbox()
    {
        var result = base.CreateExchangePropertiesSettingsForSharedMailbox();
        // Help Desk users don't manage mailbox permissions.
        result.Delegation.SendAsEnabled = false;
        // SendAs and FullAccess are both turned off, so the full access sub-settings changed below
        // apply to a feature this configuration disables.
        result.Delegation.FullAccessEnabled = false;

        // Set to false here, whereas the regular, linked and resource mailbox overrides set it to
        // true.
        result.Delegation.FullAccessSettings.DoNotShowDefaultDelegatesEnabled = false;
        // Auto-mapping control is also turned off, so no full access option stays on for shared
        // mailboxes.
        result.Delegation.FullAccessSettings.AllowControlAutoMappingFeatureEnabled = false;

        return result;
    }

    /// <summary>
    /// Same adjustment as for the regular mailbox: the base result with the default delegates
    /// checkbox hidden.
    /// </summary>
    protected override ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForLinkedMailbox()
    {
        var result = base.CreateExchangePropertiesSettingsForLinkedMailbox();
        // Hide "Show default delegates" checkbox by default.
        result.Delegation.FullAccessSettings.DoNotShowDefaultDelegatesEnabled = true;

        return result;
    }

    /// <summary>
    /// The recipient type is passed unchanged to the base, so each resource kind keeps its base
    /// settings, and only the default delegates flag is forced on afterwards.
    /// </summary>
    protected override ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForResourceMailbox(
        ExchangePropertiesRecipientType type)
    {
        // The type argument affects only what the base builds; this method adds no type-specific
        // branch.
        var result = base.CreateExchangePropertiesSettingsForResourceMailbox(type);
        // Hide "Show default delegates" checkbox by default.
        result.Delegation.FullAccessSettings.DoNotShowDefaultDelegatesEnabled = true;

        return result;
    }

    /// <summary>
    /// Decides enablement by operation type alone and never consults the base implementation.
    /// </summary>
    protected override bool IsOperationEnabled(OperationDtoBase operation)
    {
        // Six operation types are excluded: memberships, linked mailbox creation, adding users by
        // template, mail forwarding, mailbox permissions and mailbox statistics.
        if (operation.Type == OperationType.ManageMemberships ||
            operation.Type == OperationType.AddLinkedMailbox ||
            operation.Type == OperationType.AddUserByTemplate ||
            operation.Type == OperationType.ManageMailForwarding ||
            operation.Type == OperationType.ManageMailboxPermissions ||
            operation.Type == OperationType.ManageMailboxStatistics)
        {
            // For example, an operation whose Type is ManageMailboxPermissions returns false here.
            return false;
        }

        // Every other type, including types added to OperationType later, is enabled by default.
        return true;
    }

    /// <summary>
    /// Seven search object types in a fixed order; the two boolean arguments go to the inherited
    /// factories, whose meaning is defined there.
    /// </summary>
    protected override SearchObjectTypeDto[] CreateAdvancedSearchSettings()
    {
        // Group and computer pass false as the second flag here but true in the quick search list;
        // every other entry matches the quick search list.
        return
        [
            CreatePeopleSearchType(true, true),
            CreateGroupSearchType(true, false),
            CreateComputerSearchType(true, false),
            CreateServiceAccountsSearchType(false, false),
            CreateOUSearchType(false, false),
            CreateResourcesSearchType(true, true),
            CreateLinkedMailboxesSearchType(false, false)
        ];
    }

    /// <summary>
    /// Same seven types in the same order as the advanced search list, so the two lists can be
    /// compared line by line.
    /// </summary>
    protected override SearchObjectTypeDto[] CreateQuickSearchSettings()
    {
        // Service accounts, OUs and linked mailboxes get false for both flags in both lists.
        return
        [
            CreatePeopleSearchType(true, true),
            CreateGroupSearchType(true, true),
            CreateComputerSearchType(true, true),
            CreateServiceAccountsSearchType(false, false),
            CreateOUSearchType(false, false),
            CreateResourcesSearchType(true, true),
            CreateLinkedMailboxesSearchType(false, false)
        ];
    }

    /// <summary>
    /// Reports are always enabled for this configuration, whatever the settings built below
    /// contain.
    /// </summary>
    protected override bool IsReportsEnabled()
    {
        return true;
    }

    /// <summary>
    /// Reports are shown through an explicit allow-list, and overviews are switched off.
    /// </summary>
    protected override ReportsSettingsDto CreateReports()
    {
        // OverviewsMode is All with an empty SpecificOverviews list, but Overviews itself is
        // false. Scheduling and self-scheduling are off; recent and pinned reports are on.
        var reports = new ReportsSettingsDto
        {
            Overviews = false,
            SpecificOverviews = [],
            OverviewsMode = ReportVisibilityMode.All,
            Reports = true,
            ReportsMode = ReportVisibilityMode.ShowSpecific,
            ScheduledReports = false,
            SelfScheduling = false,
            RecentReports = true,
            PinnedReports = true,

            SpecificReports =
            [
                WellKnownBuiltinConfigObjects.ReportGuidGroups,
                WellKnownBuiltinConfigObjects.ReportGuidDistributionGroups,
                WellKnownBuiltinConfigObjects.ReportGuidSecurityGroups,
                WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedGroups,
                WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedGroups,
                WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration,
                WellKnownBuiltinConfigObjects.ReportGuidDisabledUsers,
                WellKnownBuiltinConfigObjects.ReportGuidEnabledAndNotExpiredUsers,
                WellKnownBuiltinConfigObjects.ReportGuidEnabledUsers,
                WellKnownBuiltinConfigObjects.ReportGuidExpiredUsers,
                WellKnownBuiltinConfigObjects.ReportGuidLockedUsers,
                WellKnownBuiltinConfigObjects.ReportGuidNonExpiringUsers,
                WellKnownBuiltinConfigObjects.ReportGuidRecentlyExpiredUsers,
                WellKnownBuiltinConfigObjects.ReportGuidSoonToExpireUsers,
                WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword,
                WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords,
                WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange,
                WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon,
                WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
                WellKnownBuiltinConfigObjects.ReportGuidPasswordPolicies,
                WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordLongAgo,
                WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordRecently,
                WellKnownBuiltinConfigObjects.ReportGuidSoonToExpirePasswords,
                WellKnownBuiltinConfigObjects.ReportGuidUsers,
                WellKnownBuiltinConfigObjects.ReportGuidDialinSettings,
                WellKnownBuiltinConfigObjects.ReportGuidLastLogon,
                WellKnownBuiltinConfigObjects.ReportGuidLogonComputers,
                WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
                WellKnownBuiltinConfigObjects.ReportGuidNeverLoggedUsers,
                WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedUsers,
                WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedUsers,
                WellKnownBuiltinConfigObjects.ReportGuidRecentlyLoggedUsers,
                WellKnownBuiltinConfigObjects.ReportGuidRemoteControlSettings,
                WellKnownBuiltinConfigObjects.ReportGuidRemoteDesktopProfiles,
                WellKnownBuiltinConfigObjects.ReportGuidUsersEnabledForSkypeForBusiness,
                WellKnownBuiltinConfigObjects.ReportGuidUsersNotEnabledForSkypeForBusiness,
                WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers,
                WellKnownBuiltinConfigObjects.ReportGuidUserProfilePaths
            ]
        };

        return reports;
    }

    /// <summary>
    /// Changes only two flags on the passed-in components object and leaves every other value as
    /// received.
    /// </summary>
    protected override void InitComponents(ComponentsSettingsDto components)
    {
        // Set directly on the argument, so the change is visible to whoever passed the object in;
        // nothing is returned.
        components.FavoritesEnabled = true;
        components.ServiceNotificationsEnabled = true;
    }

    /// <summary>
    /// Builds the one enabled action group: reset password, unlock, update user, add to group,
    /// remove from group, enable and disable, in that order.
    /// </summary>
    private static ActionGroupDto CreateUserManagementGroup()
    {
        // The group's DisplayName and each action's DisplayName are key-style strings, like the
        // titles elsewhere in this class.
        var group = new ActionGroupDto
        {
            Enabled = true,
            DisplayName = "Configuration.UserManagementActionGroupTitle",
            Actions =
            [
                new ResetPasswordActionDto
                {
                    // Each action has its own fixed Id string, and no two actions in this group
                    // share one; new actions need a new, distinct Id.
                    Id = "ae2b31b8-210f-4f93-af39-23683ffe43fc",
                    DisplayName = "Configuration.ResetPasswordActionTitle",
                    Enabled = true,
                    IconIndex = -1,
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        MultipleSelectionEnabled = true,
                        CriteriaSettings = new CriteriaSettingsDto
                        {
                            Mode = CriteriaSettingsMode.Specific,
                            Default = new CriteriaItemSettingsDto(),
                            Specific = new ObjectTypesCriteriaSettingsDto
                            {
                                ObjectTypes =
                                [
                                    new ObjectTypeCriteriaSettingsDto
                                    {
                                        // Reset password is the only action that sets Default
                                        // criteria and marks its user type as Enabled with
                                        // explicit empty Criteria. Unlock and update user use a
                                        // default CriteriaSettingsDto, and the last four set only
                                        // Type.
                                        Type = "user",
                                        Enabled = true,
                                        Criteria = new CriteriaItemSettingsDto()
                                    }
                                ]
                            }
                        },
                        ColumnsSettings = new ColumnsCustomizationDto()
                    },
                    ParametersCustomization = new ResetPasswordSettingsCustomizationDto
                    {
                        CustomizedValue = CreateResetPasswordOperationSettings()
                    },
                    CustomMessageCustomization = new CustomMessageCustomizationDto
                    {
                        CustomizedValue = new ConfigurableTextDto()
                    }
                },

                new UnlockAccountActionDto
                {
                    Id = "a3da046b-5e5a-4d64-9f4d-a48fe1348ce3",
                    DisplayName = "Configuration.UnlockAccountActionTitle",
                    Enabled = true,
                    IconIndex = -1,
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        MultipleSelectionEnabled = true,
                        CriteriaSettings = new CriteriaSettingsDto(),
                        ColumnsSettings = new ColumnsCustomizationDto()
                    }
                },

                new ModifyObjectActionDto
                {
                    Id = "366c3fb2-f754-450c-a27a-f8c8f4118c49",
                    DisplayName = "Configuration.UpdateUser",
                    Enabled = true,
                    IconIndex = -1,
                    ObjectType = "user",
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        Type = TargetObjectSelectionType.Select,
                        CriteriaSettings = new CriteriaSettingsDto(),
                        ColumnsSettings = new ColumnsCustomizationDto()
                    },
                    FormCustomization = new FormCustomizationDto
                    {
                        PredefinedFields = []
                    }
                },

                new AddGroupMemberActionDto
                {
                    Id = "84c4a750-3511-4ba7-b5b1-51884d400b16",
                    DisplayName = "Configuration.AddToGroupActionTitle",
                    Enabled = true,
                    IconIndex = -1,
                    GroupSelection = new TargetGroupSelectionDto
                    {
                        Type = TargetGroupSelectionType.Select,
                        MultipleSelectionEnabled = true,
                        Criteria = new CriteriaItemSettingsDto(),
                        ColumnsSettings = new ColumnsCustomizationDto()
                    },
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        MultipleSelectionEnabled = true,
                        CriteriaSettings = new CriteriaSettingsDto
                        {
                            Mode = CriteriaSettingsMode.Specific,
                            Specific = new ObjectTypesCriteriaSettingsDto
                            {
                                ObjectTypes =
                                [
                                    new ObjectTypeCriteriaSettingsDto
                                    {
                                        // Unlike the reset password entry, this type entry sets
                                        // only Type, so Enabled and Criteria stay at the DTO's
                                        // defaults.
                                        Type = "user"
                                    }
                                ]
                            }
                        },
                        ColumnsSettings = new ColumnsCustomizationDto()
                    }
                },

                new RemoveGroupMemberActionDto
                {
                    Id = "a33efd08-8780-472c-949c-185653597dd9",
                    DisplayName = "Configuration.RemoveFromGroupActionTitle",
                    Enabled = true,
                    IconIndex = -1,
                    GroupSelection = new TargetGroupSelectionDto
                    {
                        Type = TargetGroupSelectionType.Select,
                        MultipleSelectionEnabled = true,
                        Criteria = new CriteriaItemSettingsDto(),
                        ColumnsSettings = new ColumnsCustomizationDto()
                    },
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        MultipleSelectionEnabled = true,
                        CriteriaSettings = new CriteriaSettingsDto
                        {
                            Mode = CriteriaSettingsMode.Specific,
                            Specific = new ObjectTypesCriteriaSettingsDto
                            {
                                ObjectTypes =
                                [
                                    new ObjectTypeCriteriaSettingsDto
                                    {
                                        // Mirrors the add-to-group action: same group selection
                                        // and the same user-only object selection with only Type
                                        // set.
                                        Type = "user"
                                    }
                                ]
                            }
                        },
                        ColumnsSettings = new ColumnsCustomizationDto()
                    }
                },

                new EnableAccountActionDto
                {
                    Id = "26b52701-9946-45cb-a4f9-0acce655ec9f",
                    DisplayName = "Configuration.EnableUserActionTitle",
                    Enabled = true,
                    IconIndex = -1,
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        MultipleSelectionEnabled = true,
                        CriteriaSettings = new CriteriaSettingsDto
                        {
                            Mode = CriteriaSettingsMode.Specific,
                            Specific = new ObjectTypesCriteriaSettingsDto
                            {
                                ObjectTypes =
                                [
                                    new ObjectTypeCriteriaSettingsDto
                                    {
                                        // Enable and disable share an identical object selection
                                        // limited to type "user"; they differ only in Id,
                                        // DisplayName and DTO class.
                                        Type = "user"
                                    }
                                ]
                            }
                        },
                        ColumnsSettings = new ColumnsCustomizationDto()
                    }
                },

                new DisableAccountActionDto
                {
                    Id = "45f13fc8-83ed-4c2e-9938-d46f2c982a04",
                    DisplayName = "Configuration.DisableUserActionTitle",
                    Enabled = true,
                    IconIndex = -1,
                    ObjectSelection = new TargetObjectSelectionDto
                    {
                        MultipleSelectionEnabled = true,
                        CriteriaSettings = new CriteriaSettingsDto
                        {
                            Mode = CriteriaSettingsMode.Specific,
                            Specific = new ObjectTypesCriteriaSettingsDto
                            {
                                ObjectTypes =
                                [
                                    new ObjectTypeCriteriaSettingsDto
                                    {
                                        // The last action in the group, so it appears after enable
                                        // in the Actions order.
                                        Type = "user"
                                    }
                                ]
                            }
                        },
                        ColumnsSettings = new ColumnsCustomizationDto()
                    }
                }
            ]
        };

        // A new group instance is built on every call, so callers can change the result without
        // affecting later calls.
        return group;
    }
}
