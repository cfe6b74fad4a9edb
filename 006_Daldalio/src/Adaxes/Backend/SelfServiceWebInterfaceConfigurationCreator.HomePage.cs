/*
 * Supplies the self-service variant of the built-in web interface configuration by overriding the
 * base creator's hooks for the home page, navigation, browsing filters, grid columns, account
 * statuses and quick filters. Most overrides build a fresh settings object from fixed values.
 * Three of them reuse the base class: the browsing filter falls back to the base criteria for
 * types it does not handle, the account status settings start from the base result, and the quick
 * filter settings are built through a base helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
    // Feature - dafault web config -in - self-service
    internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
    {
        /// <summary>
        /// Builds three content panes, all enabled. Each pane gets a new, empty
        /// ColumnsCustomizationDto rather than null, so code reading the pane never finds the
        /// customization missing.
        /// </summary>
        protected override HomePageContentSettingsDto CreateHomePageContent()
        {
            return new HomePageContentSettingsDto
            {
                Items = new HomePageContentItemDtoBase[]
                {
                    new MyDepartmentHomePageContentItemDto
                    {
                        Enabled = true,
                        Title = "Configuration.MyDepartmentPaneTitle",
                        ColumnsCustomization = new ColumnsCustomizationDto(),
                    },
                    new MyTeamHomePageContentItemDto
                    {
                        Enabled = true,
                        Title = "Configuration.MyTeamPaneTitle",
                        ColumnsCustomization = new ColumnsCustomizationDto(),
                    },
                    new MyManagedObjectsHomePageContentItemDto
                    {
                        Enabled = true,
                        Title = "Configuration.MyManagedObjectsPaneTitle",
                        ColumnsCustomization = new ColumnsCustomizationDto(),
                    },
                },
            };
        }

        /// <summary>
        /// Charts are switched off, and the chart list is an empty array rather than null, so code
        /// that enumerates Charts still works.
        /// </summary>
        protected override HomePageChartsSettingsDto CreateHomePageCharts()
        {
            return new HomePageChartsSettingsDto { Enabled = false, Charts = Array.Empty<HomePageChartItemDto>() };
        }

        /// <summary>
        /// Of the four cards, only the My Account card is turned off. The change-password card
        /// keeps its numbers as given here: 7 for PasswordExpirationDays and 3 for HighlightDays,
        /// with Highlight on and DisplayIfPasswordExpires off.
        /// </summary>
        protected override HomePageCardsSettingsDto CreateHomePageCards()
        {
            return new HomePageCardsSettingsDto()
            {
                PasswordSelfServicePane = new PasswordSelfServiceHomePageCardDto() { Enabled = true },
                MyAccountPane = new HomePageCardDto { Enabled = false },
                MultifactorAuthenticationPane = new HomePageCardDto { Enabled = true },
                ChangePasswordPane = new ChangePasswordHomePageCardDto()
                {
                    Enabled = true,
                    PasswordExpirationDays = 7,
                    DisplayIfPasswordExpires = false,
                    HighlightDays = 3,
                    Highlight = true
                }
            };
        }

        /// <summary>
        /// Every path display flag is off. BrowsingEnabled is false while the search,
        /// object-selection and two main-menu node flags are true, and the object carries that mix
        /// as written.
        /// </summary>
        protected override NavigationSettingsDto CreateNavigation()
        {
            return new NavigationSettingsDto
            {
                PathsEnabled = false,
                PathsInMouseoverPopups = false,
                PathInObjectSelection = false,
                PathsInObjectViews = false,
                BrowsingEnabled = false,
                BrowsingInSearch = true,
                BrowsingInObjectSelection = true,
                BrowsingInMainMenu = false,
                BrowsingInMainMenuDirectoryNode = true,
                BrowsingInMainMenuBusinessUnitsNode = true,
            };
        }

        /// <summary>
        /// Object types are matched without regard to case, so "User" and "GROUP" both match. A
        /// null type matches neither, because string.Equals returns false rather than throwing, and
        /// so goes to the base class.
        /// </summary>
        protected override CompoundCriteriaItem GetTypeCriteriaForBrowsingFilter(string objectType)
        {
            if (string.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase))
            {
                return new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new CompoundCriteriaItem
                        {
                            // The outer AND holds a single inner AND group, so a user passes only
                            // if all three conditions below hold.
                            LogicalOperator = LogicalOperator.And,
                            Items =
                            {
                                new SimpleCriteriaItem
                                {
                                    // Together these keep only users whose account is not
                                    // disabled, has not expired and is not flagged as a critical
                                    // system object.
                                    Property = "adm-SearchAttrAccountDisabled",
                                    Operator = "eq",
                                    Values = {false},
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "accountExpires",
                                    Operator = "expired",
                                    Values = {false},
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "isCriticalSystemObject",
                                    Operator = "ne",
                                    Values = {true},
                                },
                            },
                        }
                    },
                };
            }
            // Groups use the shared criteria from CreateNotSystemGroupsCriteria instead of
            // conditions built inline.
            if (string.Equals(objectType, "group", StringComparison.OrdinalIgnoreCase))
            {
                return CreateNotSystemGroupsCriteria();
            }

            // Every other object type gets the base class's browsing criteria unchanged.
            return base.GetTypeCriteriaForBrowsingFilter(objectType);
        }

        /// <summary>
        /// The fixed list is followed by every name in AttributeNames.LorverioCustomAttributes, so
        /// the custom attributes are always offered as browsing columns as well.
        /// </summary>
        protected override string[] GetAvailableBrowsingColumns()
        {
            // Concat keeps the fixed names first, in this order, and then appends the custom
            // attribute names. Duplicate names are not removed, and each call builds a new array.
            return new[]
            {
                "name",
                "description",
                "title",
                "mail",
                "telephoneNumber",
                "mobile",
                "accountExpires",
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
                "division",
                "employeeID",
                "employeeNumber",
                "employeeType",
                "facsimileTelephoneNumber",
                "givenName",
                "groupType",
                "homePhone",
                "homePostalAddress",
                "houseIdentifier",
                "info",
                "initials",
                "l",
                "location",
                "logonHours",
                "manager",
                "o",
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
                "roomNumber",
                "secretary",
                "seeAlso",
                "sn",
                "st",
                "street",
                "streetAddress",
                "Url",
                "userWorkstations",
                "whenCreated",
                "wWWHomePage",
                "managedBy",
                "adm-ManagedByList",
                "adm-Owners",
                "ageGroup",
                "birthday",
                "employeeHireDate",
                "employeeLeaveDateTime",
                "interests",
                "pastProjects",
                "schools",
                "skills",
                "allowExternalSenders",
                "autoSubscribeNewMembers",
                "hideFromOutlookClients",
                "responsibilities",
                "theme",
                "adm-AzureDynamicMembership",
                "adm-VirtualColumnType",
                "adm-VirtualColumnDisabled",
                "adm-VirtualColumnVisibility",
                "adm-VirtualColumnGuest"
            }
            .Concat(AttributeNames.AdaxesCustomAttributes).ToArray();
        }

        protected override ColumnsDto CreateComponentColumnSettings(GridViewComponent component)
        {
            // Each case returns a new ColumnsDto, so callers may change the result without
            // touching other components.
            switch (component)
            {
                // These three cases fall through to one shared result: five contact columns sorted
                // by name, ascending.
                case GridViewComponent.HomePageMyTeamContentItem:
                case GridViewComponent.HomePageRecentChangesChart:
                case GridViewComponent.HomePageSelectedContainerChart:
                    return new ColumnsDto(
                        new[] { "name", "title", "mail", "telephoneNumber", "mobile" },
                        new SortByDto("name", SortDirection.Asc));
                // The result table shows the same five columns, but no sort order is given here.
                case GridViewComponent.ResultTable:
                    return new ColumnsDto(new[] { "name", "title", "mail", "telephoneNumber", "mobile" });
                case GridViewComponent.ContainerCrossReferenceResultTableContainersView:
                case GridViewComponent.ContainerCrossReferenceResultTableUsersView:
                    return new ColumnsDto(new[] { "name", "description" }, new SortByDto("name", SortDirection.Asc));
                case GridViewComponent.ContainerCrossReferenceResultTableCustomMetaView:
                    // This view sorts by adm-VirtualColumnType, which is not one of its two
                    // displayed columns.
                    return new ColumnsDto(new[] { "name", "description" }, new SortByDto("adm-VirtualColumnType", SortDirection.Asc));
                // Membership grids show only the name column.
                case GridViewComponent.WSTMemberships:
                    return new ColumnsDto(new[] { "name" });

                // Any component not listed above, including any added to the enum later, gets name
                // and description with no sort.
                default:
                    return new ColumnsDto(new[] { "name", "description" });
            }
        }

        protected override AccountPasswordStatusSettingsDto CreateAccountAndPasswordStatuses()
        {
            // The other settings come from the base result. Statuses is then assigned outright,
            // not combined with |, so whatever statuses the base set are replaced by these two
            // flags.
            var ret = base.CreateAccountAndPasswordStatuses();
            ret.Statuses = AccountPasswordStatuses.NeverExpires | AccountPasswordStatuses.SelfServeCapable;
            return ret;
        }

        protected override QuickSelectFilterSettingsDto CreateQuickSelectAndFilter()
        {
            // All three quick select and filter items are turned on.
            var fields = new Dictionary<QuickSelectQuickFilterItem, bool>
            {
                { QuickSelectQuickFilterItem.DisabledUsers, true },
                { QuickSelectQuickFilterItem.VirtualColumnVisibility, true },
                { QuickSelectQuickFilterItem.VirtualColumnGuest, true },
            };

            // The base helper builds the settings from these items, with its first argument set to
            // false.
            return CreateQuickSelectAndFilter(false, fields);
        }
    }
}
