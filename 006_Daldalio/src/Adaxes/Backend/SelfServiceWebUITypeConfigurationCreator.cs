/*
 * Supplies the default Self Service Web UI configuration by overriding the hooks of
 * BuiltinWebUITypeConfigurationCreator. Each Init overload fills a settings object it is handed,
 * in place. The Create and Get methods build and return new objects: column lists, column
 * settings, object-type configurations, search lists and operation visibility arrays. The
 * object-type builders share one pattern: set a view's navigation flag, gather sections in a fresh
 * list, then copy that list into the view. Several overrides call the base implementation first
 * and then assign selected properties, so the values set here are the ones that stay.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.HomePage;
using Daldalio.Adaxes.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI.Search;
using Daldalio.Adaxes.Management.WebUI.Sections;
using Daldalio.Adaxes.Utils.ColumnValues;
using ACTIONS_TARGETOBJECT_SELECTION_ENUM = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETOBJECTSELECTION_ENUM;

namespace Daldalio.Adaxes.Backend
{
    /// <summary>
    /// Represents Self Service Web UI configuration creator, that supplies default settings and configurations for Self Service Web UI
    /// </summary>
    internal class SelfServiceWebUITypeConfigurationCreator : BuiltinWebUITypeConfigurationCreator
    {
        /// <summary>
        /// Gets Web UI configuration creator name
        /// </summary>
        protected override string Name
        {
            // The name is a fixed literal, so every instance of this creator reports the same
            // value.
            get { return "SelfService"; }
        }

        /// <summary>
        /// Gets Web UI configuration type id
        /// </summary>
        protected override System.Guid WebUITypeId
        {
            // Reads the type id from the shared WebUIConfigurationConstants rather than a literal.
            // Other code that uses SelfServiceConfigurationId therefore stays in step with this
            // property.
            get { return Adaxes.Management.WebUI.WebUIConfigurationConstants.SelfServiceConfigurationId; }
        }

        /// <summary>
        /// Gets built in Web UI configuration id
        /// </summary>
        protected override Guid BuiltInObjectId
        {
            // This uses a different constant from WebUITypeId. That property identifies the
            // configuration type, and this one the built-in configuration object. Swapping the two
            // would report the type id where the object id is expected.
            get { return Adaxes.Management.WebUI.WebUIConfigurationConstants.SelfServiceBuiltInConfigurationId; }
        }

        /// <summary>
        /// Initializes Web UI actions settings
        /// </summary>
        protected override void Init(AdmWebUIActionsSettings settings)
        {
            // Group filter for the join and leave actions below. Group-type filtering is on, and
            // security groups are switched off while distribution groups of local, global and
            // universal scope are switched on. Both actions receive this same instance, so a later
            // change to it affects both.
            AdmWebUIGroupFilterSettings filter = new AdmWebUIGroupFilterSettings();
            filter.SearchForSecurityGroupsEnabled = false;
            filter.SearchForDistributionGroupsEnabled = true;
            filter.GroupTypeFilterEnabled = true;
            filter.SearchForLocalGroupsEnabled = true;
            filter.SearchForGlobalGroupsEnabled = true;
            filter.SearchForUniversalGroupsEnabled = true;

            // Join action, built with a Guid literal, dotted key strings for the title and
            // description, then null and true. Its Guid differs from those of the leave and view
            // actions, which keeps the three actions distinct in settings.Actions.
            AdmWebUIAddGroupMemberAction joinGroupCustomCommandAction = new AdmWebUIAddGroupMemberAction(new Guid("868B28A5-47BA-475A-928B-D24CA16A0634"), "Configuration.JoinGroupActionTitle", "Configuration.JoinGroupActionDescription", null, true);
            // The target object is fixed to the current user, so the user being added is not
            // chosen in the action. Turning off multiple selection limits each run to one group,
            // picked through the shared distribution-group filter.
            joinGroupCustomCommandAction.TargetObjectSelection.SelectionType = ACTIONS_TARGETOBJECT_SELECTION_ENUM.ADM_WEBUI_TARGETOBJECT_SELECTION_CURRENTUSER;
            joinGroupCustomCommandAction.TargetGroupSelection.MultipleSelectionEnabled = false;
            joinGroupCustomCommandAction.TargetGroupSelection.FilterSettings = filter;
            settings.Actions.Add(joinGroupCustomCommandAction);

            // The leave action mirrors the join action with the remove-member type and its own
            // Guid. It also gets the current-user target, single selection and the same filter
            // instance, so the groups offered for leaving are limited the same way as for joining.
            AdmWebUIRemoveGroupMemberAction leaveGroupCustomCommandAction = new AdmWebUIRemoveGroupMemberAction(new Guid("23BEA960-D00A-4D91-BAF2-D576B60AF1D8"), "Configuration.LeaveGroupActionTitle", "Configuration.LeaveGroupActionDescription", null, true);
            leaveGroupCustomCommandAction.TargetObjectSelection.SelectionType = ACTIONS_TARGETOBJECT_SELECTION_ENUM.ADM_WEBUI_TARGETOBJECT_SELECTION_CURRENTUSER;
            leaveGroupCustomCommandAction.TargetGroupSelection.MultipleSelectionEnabled = false;
            leaveGroupCustomCommandAction.TargetGroupSelection.FilterSettings = filter;
            settings.Actions.Add(leaveGroupCustomCommandAction);

            // The view action gets its own Guid and dotted title and description keys. Its icon is
            // chosen by index, it is shown in a wizard for the current user as a user object, and
            // its view customization is switched to override defaults before the sections are
            // added.
            AdmWebUIViewObjectAction customCommandAction = new AdmWebUIViewObjectAction(new Guid("0AD418FB-081A-4666-A120-C21930CABCDE"), "Configuration.ViewMembershipActionTitle", "Configuration.ViewMembershipActionDescription", null, true);
            customCommandAction.IconIndex = 138;
            customCommandAction.TargetObjectSelection.SelectionType = ACTIONS_TARGETOBJECT_SELECTION_ENUM.ADM_WEBUI_TARGETOBJECT_SELECTION_CURRENTUSER;
            customCommandAction.IsViewInWizard = true;
            customCommandAction.ObjectType = "user";
            customCommandAction.ViewCustomization.OverrideDefaults = true;

            // The sections below are added through objectView, which is read from this action's
            // ViewCustomization.CustomizedView. Navigation links are turned off for this view
            // only; the user details view set up in CreateUserConfiguration enables them.
            IAdmWebUIDirectoryObjectView objectView = customCommandAction.ViewCustomization.CustomizedView;
            objectView.NavigationLinksEnabled = false;

            // A single checkbox options object, default false and hidden, is assigned as
            // IndirectMembershipOptions to all three member-of sections below. They share this
            // instance rather than each getting a copy made here.
            AdmWebUIDisplayCheckboxOptions commonCheckboxOptions = new AdmWebUIDisplayCheckboxOptions();
            commonCheckboxOptions.DefaultValue = false;
            commonCheckboxOptions.IsHidden = true;

            // The LDAP filter (mailNickname=*) is a presence test, so only groups that have a
            // mailNickname value pass. Group-type filtering is off, so a group with that attribute
            // qualifies whether it is a security or a distribution group.
            AdmWebUIGroupFilterSettings filterAll = new AdmWebUIGroupFilterSettings();
            filterAll.LdapFilterEnabled = true;
            filterAll.LdapFilter = "(mailNickname=*)";
            filterAll.GroupTypeFilterEnabled = false;

            // Mail groups: both adding and removing membership are enabled, over the filterAll
            // group set.
            AdmWebUIManageMemberOfSettings manageMailGroupsSettings = new AdmWebUIManageMemberOfSettings();
            manageMailGroupsSettings.FilterSettings = filterAll;
            manageMailGroupsSettings.IsAddGroupEnabled = true;
            manageMailGroupsSettings.IsRemoveGroupEnabled = true;
            manageMailGroupsSettings.IndirectMembershipOptions = commonCheckboxOptions;

            // Each member-of section gets a dotted title key, null, false and its settings.
            // Sections appear in objectView in the order they are added: mail groups, distribution
            // lists, then security groups.
            AdmWebUIMemberOfSection mailGroupsSection = new AdmWebUIMemberOfSection("Configuration.MailGroupsSectionTitle", null, false, manageMailGroupsSettings);
            objectView.Sections.Add(mailGroupsSection);

            // The filter (!(mailNickname=*)) negates the presence test, so only groups without
            // mailNickname pass, and the type filter then admits only distribution groups.
            // Example: a distribution group with mailNickname is listed under mail groups through
            // filterAll, while one without it is listed here.
            AdmWebUIGroupFilterSettings distrilFilter = new AdmWebUIGroupFilterSettings();
            distrilFilter.LdapFilterEnabled = true;
            distrilFilter.LdapFilter = "(!(mailNickname=*))";
            distrilFilter.GroupTypeFilterEnabled = true;
            distrilFilter.SearchForSecurityGroupsEnabled = false;
            distrilFilter.SearchForDistributionGroupsEnabled = true;
            distrilFilter.GroupTypeFilterEnabled = true;
            distrilFilter.SearchForLocalGroupsEnabled = true;
            distrilFilter.SearchForGlobalGroupsEnabled = true;
            distrilFilter.SearchForUniversalGroupsEnabled = true;

            // Distribution lists: add and remove are both enabled, as for mail groups, and the
            // section shares the hidden indirect-membership options.
            AdmWebUIManageMemberOfSettings manageDistributionGroupsSettings = new AdmWebUIManageMemberOfSettings();
            manageDistributionGroupsSettings.FilterSettings = distrilFilter;
            manageDistributionGroupsSettings.IsAddGroupEnabled = true;
            manageDistributionGroupsSettings.IsRemoveGroupEnabled = true;
            manageDistributionGroupsSettings.IndirectMembershipOptions = commonCheckboxOptions;

            AdmWebUIMemberOfSection distrilGroupsSection = new AdmWebUIMemberOfSection("Configuration.DistributionListsSectionTitle", null, false, manageDistributionGroupsSettings);
            objectView.Sections.Add(distrilGroupsSection);

            // Same negated mailNickname filter as the distribution section, but the type flags are
            // reversed so only security groups pass. Example: a security group without
            // mailNickname appears here. A security group with mailNickname appears only under
            // mail groups, because filterAll ignores group type.
            AdmWebUIGroupFilterSettings securityFilter = new AdmWebUIGroupFilterSettings();
            securityFilter.LdapFilterEnabled = true;
            securityFilter.LdapFilter = "(!(mailNickname=*))";
            securityFilter.GroupTypeFilterEnabled = true;
            securityFilter.SearchForSecurityGroupsEnabled = true;
            securityFilter.SearchForDistributionGroupsEnabled = false;
            securityFilter.GroupTypeFilterEnabled = true;
            securityFilter.SearchForLocalGroupsEnabled = true;
            securityFilter.SearchForGlobalGroupsEnabled = true;
            securityFilter.SearchForUniversalGroupsEnabled = true;

            // Add and remove are both false here, unlike the two sections above. Security group
            // membership is therefore listed in this view, but these settings enable neither
            // adding nor removing.
            AdmWebUIManageMemberOfSettings manageSecurityGroupsSettings = new AdmWebUIManageMemberOfSettings();
            manageSecurityGroupsSettings.FilterSettings = securityFilter;
            manageSecurityGroupsSettings.IsAddGroupEnabled = false;
            manageSecurityGroupsSettings.IsRemoveGroupEnabled = false;
            manageSecurityGroupsSettings.IndirectMembershipOptions = commonCheckboxOptions;

            AdmWebUIMemberOfSection securityGroupsSection = new AdmWebUIMemberOfSection("Configuration.SecurityGroupsSectionTitle", null, false, manageSecurityGroupsSettings);
            objectView.Sections.Add(securityGroupsSection);

            // The view action is added last, after its customized view has all three sections.
            // This leaves settings.Actions with join, leave and view membership in that order.
            settings.Actions.Add(customCommandAction);

            // Both the approvals list and the requests list are shown, and hide-empty is off for
            // each. As a result, both lists stay visible even when they hold nothing.
            AdmWebUIMyApprovalsRequestsSettings myApprovalsRequestsSettings = new AdmWebUIMyApprovalsRequestsSettings();
            myApprovalsRequestsSettings.MyApprovalsShowEnabled = true;
            myApprovalsRequestsSettings.MyApprovalsHideEmptyEnabled = false;
            myApprovalsRequestsSettings.MyRequestsShowEnabled = true;
            myApprovalsRequestsSettings.MyRequestsHideEmptyEnabled = false;

            // The new settings object replaces whatever MyApprovalsRequestsSettings held before.
            settings.MyApprovalsRequestsSettings = myApprovalsRequestsSettings;
        }

        /// <summary>
        /// Initializes Web UI Home page header settings
        /// </summary>
        protected override void Init(AdmWebUIHomePageHeaderSettings settings)
        {
            // Turns on the display of user info in the home page header.
            settings.DisplayUserInfoEnabled = true;
        }

        /// <summary>
        /// Initializes Web UI Home page content settings
        /// </summary>
        protected override void Init(AdmWebUIHomePageContentSettings settings)
        {
            // Three panes, each constructed with true and a dotted title key. ContentItems is not
            // cleared first, so these are appended after any items it already holds, in the order
            // department, team, managed objects.
            IAdmWebUIHomePageContentItem item1 = new AdmWebUIMyDepartmentHomePageContentItem(true, "Configuration.MyDepartmentPaneTitle");
            IAdmWebUIHomePageContentItem item2 = new AdmWebUIMyTeamHomePageContentItem(true, "Configuration.MyTeamPaneTitle");
            IAdmWebUIHomePageContentItem item3 = new AdmWebUIMyManagedObjectsHomePageContentItem(true, "Configuration.MyManagedObjectsPaneTitle");

            settings.ContentItems.Add(item1);
            settings.ContentItems.Add(item2);
            settings.ContentItems.Add(item3);
        }

        /// <summary>
        /// Initializes Web UI Home page charts settings
        /// </summary>
        protected override void Init(AdmWebUIHomePageChartsSettings settings)
        {
            // Charts are switched off entirely on the home page.
            settings.Enabled = false;
        }

        /// <summary>
        /// Initializes Web UI Home page cards settings
        /// </summary>
        protected override void Init(AdmWebUIHomePageCardsSettings settings)
        {
            // Password self-service and multifactor authentication panes are on, and the
            // my-account pane is off.
            settings.PasswordSelfServicePane.Enabled = true;
            settings.MyAccountPane.Enabled = false;
            settings.MultifactorAuthenticationPane.Enabled = true;

            ((IAdmWebUIHomePagePaneSettings)settings.ChangePasswordPane).Enabled = true;
            // The change-password pane's Enabled flag is set through an
            // IAdmWebUIHomePagePaneSettings cast, while the expiration fields are set on
            // ChangePasswordPane directly. The two periods are stored independently: the period 7
            // has its enabled flag false, and the accent period 3 has its flag true. No unit is
            // set here.
            settings.ChangePasswordPane.TimePeriodOfPasswordExpiration = 7;
            settings.ChangePasswordPane.TimePeriodOfPasswordExpirationEnabled = false;
            settings.ChangePasswordPane.AccentTimePeriodOfPasswordExpiration = 3;
            settings.ChangePasswordPane.AccentTimePeriodOfPasswordExpirationEnabled = true;
        }

        /// <summary>
        /// Initializes Web UI browsing navigation settings
        /// </summary>
        protected override void Init(AdmWebUIBrowsingNavigationSettings settings)
        {
            // Directory paths are hidden everywhere they can appear: in general, mouseover hints,
            // autocomplete items and object views.
            settings.ADPathsEnabled = false;
            settings.ADPathsInMouseoverHintEnabled = false;
            settings.ADPathsInAutocompleteItemsEnabled = false;
            settings.ADPathsInObjectViewEnabled = false;

            // Each browse dialog flag is set explicitly. The general and main-menu flags are
            // false, while the AD search, select-object and main-menu AD and BU node flags are
            // true.
            settings.BrowseDialogEnabled = false;
            settings.BrowseDialogInADSearchEnabled = true;
            settings.BrowseDialogInSelectObjectEnabled = true;
            settings.BrowseDialogInMainMenuEnabled = false;
            settings.BrowseDialogInMainMenuDisplayADNodeEnabled = true;
            settings.BrowseDialogInMainMenuDisplayBUNodeEnabled = true;
        }

        /// <summary>
        /// Initializes Web UI browsing filter options settings
        /// </summary>
        protected override void Init(AdmWebUIBrowsingFilterOptionsSettings settings)
        {
            // The base implementation runs first, so the filter flag and text assigned below take
            // the place of any values it sets for them.
            base.Init(settings);

            settings.FilterEnabled = true;
            // The filter is an AND of two OR clauses. The first keeps any non-group object, and
            // keeps a group only if it fails the groupType matching-rule test and is not
            // isCriticalSystemObject=TRUE. The second keeps any object whose sAMAccountType
            // differs from the listed value; otherwise it needs the userAccountControl test to
            // fail, no critical flag, and accountExpires of 0 or at least the
            // %datetime:format[timestamp]% token. Example: such an account whose accountExpires is
            // below the token value is excluded.
            settings.Filter = "(&(|(!(objectCategory=group))(&(!(groupType:1.2.840.113556.1.4.803:=1))(!(isCriticalSystemObject=TRUE))))(|(!(sAMAccountType=805306368))(&(!(userAccountControl:1.2.840.113556.1.4.803:=2))(!(isCriticalSystemObject=TRUE))(|(accountExpires=0)(accountExpires>=%datetime:format[timestamp]%)))))" ;
        }

        /// <summary>
        /// Retrieves list of columns available for browsing
        /// </summary>
        /// <returns>List of columns</returns>
        protected override string[] GetAvailableBrowsingColumns()
        {
            // The names are gathered in a List and returned through ToArray, so each call yields a
            // new array that callers can change without affecting later calls. The list contains
            // every column used by CreateColumnSettingsFor, including adm-VirtualColumnType, which
            // the basket grid passes.
            List<string> columns = new List<string>();
            columns.AddRange(
                new string[] 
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
                "managedBy",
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
                "adm-VirtualColumnType"
                });
            return columns.ToArray();
        }


        /// <summary>
        /// Creates default column settings for specific grid view component
        /// </summary>
        /// <param name="component">Grid view component</param>
        /// <returns>Default column settings for specific grid view component</returns>
        protected override AdmColumnSettings CreateColumnSettingsFor(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component)
        {
            // Grid components fall into four shaped results. Any component not named in a case
            // gets the same one-argument name-and-description settings as the multiple-result
            // grids.
            switch (component)
            {
                // User simple results, the basket report and people-picker user results share five
                // columns. They use the six-argument constructor with true, "name", false, false
                // and null after the column list.
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_SEARCHSIMPLERESULTS_USER:
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_BASKETREPORT:
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_PEOPLEPICKERSIMPLERESULTS_USER:
                    return new AdmColumnSettings(new string[] {
                        "name",
                        "title",
                        "mail",
                        "telephoneNumber",
                        "mobile" }, true, "name", false, false, null);
                // Browsing and quick search show the same five user columns. They use the
                // one-argument constructor, so none of the extra arguments given in the case above
                // are supplied.
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_BROWSING:
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_QUICKSEARCH:
                    return new AdmColumnSettings(new string[] {
                        "name",
                        "title",
                        "mail",
                        "telephoneNumber",
                        "mobile" });
                // Group simple results and people-picker group results show only name and
                // description. They use the same six-argument tail as the user results, with
                // "name" in the string position.
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_SEARCHSIMPLERESULTS_ADGROUP:
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_PEOPLEPICKERSIMPLERESULTS_GROUP:
                    return new AdmColumnSettings(new string[] {
                        "name",
                        "description"}, true, "name", false, false, null);
                // The basket grid has the same two columns, but passes "adm-VirtualColumnType"
                // where the other six-argument calls pass "name". That column also appears in
                // GetAvailableBrowsingColumns.
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_BROWSINGBASKETREPORT_BASKET:
                    return new AdmColumnSettings(new string[] {
                    "name"
                    ,"description"
                    }, true, "adm-VirtualColumnType", false, false, null);
                // The multiple-result grids build exactly what the fallback after the switch
                // builds. Dropping these case labels would therefore leave their result unchanged.
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_SEARCHMULTIPLERESULTS:
                case ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_PEOPLEPICKERMULTIPLERESULTS:
                    return new AdmColumnSettings(new string[] {
                        "name",
                        "description"});
            }
            // Fallback for every component without a case: only name and description, with the
            // one-argument constructor.
            return new AdmColumnSettings(new string[] {
                        "name",
                        "description"});
        }

        /// <summary>
        /// Initializes Web UI browsing account password status settings
        /// </summary>
        protected override void Init(AdmWebUIBrowsingAccountPasswordStatusSettings settings)
        {
            // The base runs first, and DisplayStatus is then set to the CHANGEYES status,
            // replacing any status the base assigned.
            base.Init(settings);
            settings.DisplayStatus = ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNTPASSWORDSTATUS_CHANGEYES;
        }


        /// <summary>
        /// Initializes Web UI Quick Select filter settings
        /// </summary>
        protected override void Init(AdmWebUIQuickSelectFilterSettings settings)
        {
            // The base runs first, and the item arrays assigned below replace whatever it put in
            // FilterItems and SelectItems.
            base.Init(settings);
            // Twelve items are listed. Every one gets false as its second argument, and the third
            // rises from 10 to 120 in steps of 10. The fourth argument is false for the first five
            // kinds (people to mail-enabled) and true for the seven from computers to built-in.
            AdmWebUIQuickSelectFilterItem[] quickSelectItems = new AdmWebUIQuickSelectFilterItem[] {
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PEOPLE, false, 10, false),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_WRITEABLE, false, 20, false),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_CONTACT, false, 30, false),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_GROUPS, false, 40, false),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_MAILENABLED, false, 50, false),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_COMPUTERS, false, 60, true),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_OU, false, 70, true),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PRINTERS, false, 80, true),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_DOMAINS, false, 90, true),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_BU, false, 100, true),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_CONTAINERS, false, 110, true),
                new AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_BUILTIN, false, 120, true),
            };

            // The same array object is passed to both FilterItems and SelectItems, so both start
            // from identical items in identical order.
            settings.FilterItems = quickSelectItems;
            settings.SelectItems = quickSelectItems;
        }



        /// <summary>
        /// Creates user object configuration
        /// </summary>
        protected override AdmWebUIObjectTypeConfiguration CreateUserConfiguration()
        {
            // Builds the user object configuration from scratch, filling the details, modify,
            // create and rename views in turn.
            AdmWebUIObjectTypeConfiguration userConfiguration = new AdmWebUIObjectTypeConfiguration();

            userConfiguration.ObjectType = "user";

            // Details sections are cleared before filling, so any sections the new configuration
            // started with are discarded. Each details section uses the five-argument constructor,
            // with false in both flag positions for all five sections.
            userConfiguration.DetailsView.NavigationLinksEnabled = true;
            IAdmWebUIDirectoryObjectViewSectionCollection detailsUserSections = userConfiguration.DetailsView.Sections;
            detailsUserSections.Clear();
            // In the General section, telephoneNumber and wWWHomePage carry primary/secondary
            // params set to true. The modify view instead lists otherTelephone and Url as separate
            // attributes.
            detailsUserSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                false,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("displayName"),
                    new AdmWebUIDirectoryPropertiesSectionItem("description"),
                    new AdmWebUIDirectoryPropertiesSectionItem("physicalDeliveryOfficeName"),
                    new AdmWebUIDirectoryPropertiesSectionItem("telephoneNumber", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("mail"),
                    new AdmWebUIDirectoryPropertiesSectionItem("wWWHomePage", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)) }));
            // The string-array overload is used where no item needs extra params; each name
            // becomes a plain item.
            detailsUserSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OrganizationSectionTitle",
                null,
                false,
                false,
                new string[] {
                    "title",
                    "department",
                    "company",
                    "manager",
                    "assistant",
                    "secretary",
                    "employeeType" }));
            // Details show the address through "wkfield-address", while the modify view lists
            // streetAddress, l, st, postalCode and c one by one.
            detailsUserSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.AddressSectionTitle",
                null,
                false,
                false,
                new string[] {
                    "wkfield-address",
                    "postOfficeBox",
                    "homePostalAddress" }));
            // Five phone items carry primary/secondary params set to true. The info item is added
            // without params.
            detailsUserSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.TelephonesSectionTitle",
                null,
                false,
                false,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("mobile", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("homePhone", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("facsimileTelephoneNumber", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("pager", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("ipPhone", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("info") }));
            // The Other section groups the remaining name parts and seeAlso; personalTitle appears
            // here for details but moves to the create view's Other section as well.
            detailsUserSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OtherSectionTitle",
                null,
                false,
                false,
                new string[] {
                    "initials",
                    "personalTitle",
                    "middleName",
                    "generationQualifier",
                    "seeAlso" }));
            // Unlike DetailsView, ModifyView.Sections is not cleared, so the sections are appended
            // to whatever it already holds. They are gathered in modSections and copied in list
            // order by the ForEach below.
            userConfiguration.ModifyView.NavigationLinksEnabled = true;
            List<IAdmWebUIDirectoryObjectViewSection> modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            // The modify General section adds givenName, sn, initials, otherTelephone and Url,
            // which the details General section does not list. Modify sections use the
            // four-argument constructor, with false as the flag here.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                new string[] {
                "givenName",
                "sn",
                "initials",
                "displayName",
                "description",
                "physicalDeliveryOfficeName",
                "telephoneNumber",
                "otherTelephone",
                "mail",
                "wWWHomePage",
                "Url" }));
            // The editable Organization attributes match the details Organization section one for
            // one.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OrganizationSectionTitle",
                null,
                false,
                new string[] {
                    "title",
                    "department",
                    "company",
                    "manager",
                    "assistant",
                    "secretary",
                    "employeeType" }));
            // The address is edited through its separate parts plus postOfficeBox and
            // homePostalAddress.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.AddressSectionTitle",
                null,
                false,
                new string[] {
                    "streetAddress",
                    "postOfficeBox",
                    "l",
                    "st",
                    "postalCode",
                    "c",
                    "homePostalAddress"}));
            // Each phone attribute is followed by its other- counterpart, and info comes last.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.TelephonesSectionTitle",
                null,
                false,
                new string[] {
                    "mobile",
                    "otherMobile",
                    "homePhone",
                    "otherHomePhone",
                    "facsimileTelephoneNumber",
                    "otherFacsimileTelephoneNumber",
                    "pager",
                    "otherPager",
                    "ipPhone",
                    "otherIpPhone",
                    "info" }));
            // initials is left out here because the modify General section already includes it.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OtherSectionTitle",
                null,
                false,
                new string[] {
                    "personalTitle",
                    "middleName",
                    "generationQualifier",
                    "seeAlso" }));
            // Copies each gathered section into ModifyView in the order it was added.
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { userConfiguration.ModifyView.Sections.Add(item); });
            // The create view has navigation links turned off, like the rename view, while the
            // details and modify views turn them on.
            userConfiguration.CreateView.NavigationLinksEnabled = false;
            // modSections is replaced by a new list instead of being reused. Otherwise the next
            // ForEach would add the modify sections again, this time to CreateView.
            modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            // Only the create view asks for cn, sAMAccountName, userPrincipalName and
            // adm-ProtectedFromDeletion alongside the name parts. In this view, General and
            // Account pass false as the flag.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                new string[] {
                    "givenName",
                    "sn",
                    "initials",
                    "cn",
                    "sAMAccountName",
                    "userPrincipalName",
                    "description",
                    "adm-ProtectedFromDeletion"}));
            // The Account section gathers the password, the account control flags and the expiry
            // for new users.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.AccountSectionTitle",
                null,
                false,
                new string[] {
                    "unicodePwd",
                    "userAccountControl",
                    "accountExpires"}));
            // From this section on, the flag argument is true for Organization, Address,
            // Telephones, Other and the additional-properties section.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OrganizationSectionTitle",
                null,
                true,
                new string[] {
                    "title",
                    "department",
                    "company",
                    "physicalDeliveryOfficeName",
                    "manager",
                    "assistant",
                    "secretary",
                    "employeeType",
                    "employeeID" }));
            // Same address parts as the modify view.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.AddressSectionTitle",
                null,
                true,
                new string[] {
                    "streetAddress",
                    "postOfficeBox",
                    "l",
                    "st",
                    "postalCode",
                    "c",
                    "homePostalAddress" }));
            // Phones are listed without their other- counterparts here, and telephoneNumber moves
            // into this section.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.TelephonesSectionTitle",
                null,
                true,
                new string[] {
                    "telephoneNumber",
                    "mobile",
                    "homePhone",
                    "facsimileTelephoneNumber",
                    "pager",
                    "ipPhone" }));
            // displayName and wWWHomePage sit in Other for creation, while the modify view places
            // them in General.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OtherSectionTitle",
                null,
                true,
                new string[] {
                    "displayName",
                    "personalTitle",
                    "middleName",
                    "generationQualifier",
                    "wWWHomePage"}));
            // An additional-properties section with a dotted title key, null and true closes the
            // create view.
            modSections.Add(new AdmWebUIAdditionalPropertiesSection(
                "Configuration.AdditionalPropertiesSectionTitle", null, true));
            // Copies the create sections into CreateView in list order.
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { userConfiguration.CreateView.Sections.Add(item); });
            // Rename view: cn in its own section, then the attributes related to the name.
            userConfiguration.RenameView.NavigationLinksEnabled = false;
            modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            // Only cn is offered as the object's name in this section.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.RenameSectionTitle",
                null,
                false,
                new string[] {
                    "cn" }));
            // The related name and logon attributes are grouped after the rename section.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.RelatedPropertiesSectionTitle",
                null,
                false,
                new string[] {
                    "givenName",
                    "sn",
                "initials",
                "displayName",
                    "sAMAccountName",
                    "userPrincipalName" }));
            // Copies both rename sections into RenameView before the finished configuration is
            // returned.
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { userConfiguration.RenameView.Sections.Add(item); });
            return userConfiguration;
        }

        /// <summary>
        /// Creates my account configuration
        /// </summary>
        protected override AdmWebUIObjectTypeConfiguration CreateMyAccountConfiguration()
        {
            // Builds the configuration for the "adm-WebUIMyAccount" object type, the same type
            // string that InitChangePasswordOperation gives its ellipsis display mode.
            AdmWebUIObjectTypeConfiguration myAccountConfiguration = new AdmWebUIObjectTypeConfiguration();
            myAccountConfiguration.ObjectType = "adm-WebUIMyAccount";

            // Details sections are cleared before filling, as in CreateUserConfiguration.
            myAccountConfiguration.DetailsView.NavigationLinksEnabled = true;
            IAdmWebUIDirectoryObjectViewSectionCollection accountDetailsSections = myAccountConfiguration.DetailsView.Sections;
            accountDetailsSections.Clear();
            // The General section is trimmed to three items. In this method's details view, the
            // second flag is true for Personal info, Telephones and Other, and false for the rest.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                false,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("displayName"),
                    new AdmWebUIDirectoryPropertiesSectionItem("description"),
                    new AdmWebUIDirectoryPropertiesSectionItem("mail")}));
            // Personal info pairs wWWHomePage, with primary/secondary params, with personalTitle,
            // carLicense and homePostalAddress.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.PersonalInfoSectionTitle",
                null,
                false,
                true,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("wWWHomePage", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("personalTitle"),
                    new AdmWebUIDirectoryPropertiesSectionItem("carLicense"),
                    new AdmWebUIDirectoryPropertiesSectionItem("homePostalAddress") }));
            // Six phone items carry primary/secondary params set to true, and info follows without
            // them.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.TelephonesSectionTitle",
                null,
                false,
                true,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("telephoneNumber", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("homePhone", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("mobile", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("facsimileTelephoneNumber", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("pager", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("ipPhone", new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("info") }));

            // The Exchange section that follows is limited to mailbox and shared mailbox
            // recipients. It is built by CreateExchangePropertiesSection with the
            // automatic-replies title key and placed between Telephones and Organization.
            var oofVisibilityLimitations = new ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] {
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_SHAREDMAILBOX
              };

            accountDetailsSections.Add(CreateExchangePropertiesSection(oofVisibilityLimitations, "Configuration.ExchangePropertiesOofSectionTitle"));

            // The organization attributes are listed for display; the modify view below lets only
            // three of them be edited.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OrganizationSectionTitle",
                null,
                false,
                false,
                new string[] {
                    "title",
                    "department",
                    "physicalDeliveryOfficeName",
                    "company",
                    "manager",
                    "assistant",
                    "secretary",
                    "employeeType",
                    "employeeID" }));
            // homePostalAddress is not repeated here because the Personal info section already
            // shows it.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.AddressSectionTitle",
                null,
                false,
                false,
                new string[] {
                    "wkfield-address",
                    "postOfficeBox" }));
            // The Account section appears in details only: the modify view below lists none of
            // these attributes. "wkfield-passwordExpiration" sits among them as a name.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.AccountSectionTitle",
                null,
                false,
                false,
                new string[] {
                    "sAMAccountName",
                    "userPrincipalName",
                    "accountExpires",
                    "wkfield-passwordExpiration",
                    "logonHours",
                    "userWorkstations",
                    "homeDirectory" }));
            // The Other section uses the second flag true, like Personal info and Telephones.
            accountDetailsSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OtherSectionTitle",
                null,
                false,
                true,
                new string[] {
                        "initials",
                        "middleName",
                        "generationQualifier",
                        "seeAlso"}));

            // ModifyView.Sections is appended to without being cleared first, and navigation links
            // stay on.
            myAccountConfiguration.ModifyView.NavigationLinksEnabled = true;
            List<IAdmWebUIDirectoryObjectViewSection> modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            // Personal info is fully editable, and Url is added next to wWWHomePage.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.PersonalInfoSectionTitle",
                null,
                false,
                new string[] {
                    "personalTitle",
                    "wWWHomePage",
                    "Url",
                    "carLicense",
                    "homePostalAddress"}));
            // Every phone attribute is editable together with its other- counterpart.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.TelephonesSectionTitle",
                null,
                false,
                new string[] {
                    "telephoneNumber",
                    "otherTelephone",
                    "homePhone",
                    "otherHomePhone",
                    "mobile",
                    "otherMobile",
                    "facsimileTelephoneNumber",
                    "otherFacsimileTelephoneNumber",
                    "pager",
                    "otherPager",
                    "ipPhone",
                    "otherIpPhone",
                    "info" }));
            // Only office, assistant and secretary are editable. Title, department, company,
            // manager, employeeType and employeeID are shown in details but not listed here.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OrganizationSectionTitle",
                null,
                false,
                new string[] {
                    "physicalDeliveryOfficeName",
                    "assistant",
                    "secretary" }));
            // initials is shown in details Other but is not editable here.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OtherSectionTitle",
                null,
                false,
                new string[] {
                    "middleName",
                    "generationQualifier",
                    "seeAlso" }));
            // Copies the modify sections in order. No create view is configured in this method.
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { myAccountConfiguration.ModifyView.Sections.Add(item); });

            // Rename view matching the user configuration's: cn alone, then the related name and
            // logon attributes.
            myAccountConfiguration.RenameView.NavigationLinksEnabled = false;
            modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.RenameSectionTitle",
                null,
                false,
                new string[] {
                    "cn" }));
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.RelatedPropertiesSectionTitle",
                null,
                false,
                new string[] {
                    "givenName",
                    "sn",
                    "initials",
                    "displayName",
                    "sAMAccountName",
                    "userPrincipalName" }));
            // Copies the rename sections before the configuration is returned.
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { myAccountConfiguration.RenameView.Sections.Add(item); });
            return myAccountConfiguration;
        }


        /// <summary>
        /// Creates group object configuration
        /// </summary>
        protected override AdmWebUIObjectTypeConfiguration CreateGroupConfiguration()
        {
            // Builds the group configuration with details, modify, create and rename views.
            AdmWebUIObjectTypeConfiguration groupConfiguration = new AdmWebUIObjectTypeConfiguration();

            groupConfiguration.ObjectType = "group";
            // Used only for the details view's Exchange section, which is shown for
            // distribution-group recipients alone.
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] modExchPropsVisibilityLimitations = new ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] {
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DISTRIBUTIONGROUP
              };
            // Details sections are cleared before any are added, so only the four sections
            // gathered below remain.
            groupConfiguration.DetailsView.Sections.Clear();
            groupConfiguration.DetailsView.NavigationLinksEnabled = true;
            List<IAdmWebUIDirectoryObjectViewSection> modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            // The General section uses true as its second flag, and managedBy carries group
            // managed-by params set to true.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                true,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("description"),
                    new AdmWebUIDirectoryPropertiesSectionItem("mail"),
                    new AdmWebUIDirectoryPropertiesSectionItem("info"),
                    new AdmWebUIDirectoryPropertiesSectionItem("managedBy", new AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams(true)) }));
            // The null arguments are cast to AdmWebUIDisplayCheckboxOptions and
            // AdmWebUIMembersFilterSettings. This lets overload resolution choose the constructor,
            // since a bare null fits any reference-typed parameter.
            modSections.Add(new AdmWebUIMembersSection("Configuration.MembersSectionTitle", null, false, new AdmWebUIManageGroupMembersSettings(true, (AdmWebUIDisplayCheckboxOptions)null, (AdmWebUIMembersFilterSettings)null, true)));
            // The member-of section is built with three true flags and typed nulls. Unlike the
            // member-of sections in the view-membership action, it supplies no LDAP or group-type
            // filter.
            modSections.Add(new AdmWebUIMemberOfSection("Configuration.MemberOfSectionTitle", null, false, new AdmWebUIManageMemberOfSettings(true, true, true, (AdmWebUIDisplayCheckboxOptions)null, (AdmWebUIGroupFilterSettings)null)));
            // The Exchange section gets null as its title, unlike the my-account one, and is
            // limited to distribution groups.
            modSections.Add(CreateExchangePropertiesSection(modExchPropsVisibilityLimitations, null));
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { groupConfiguration.DetailsView.Sections.Add(item); });

            // The modify view has a single General section, with adm-ProtectedFromDeletion added
            // to the details attributes, and navigation off.
            groupConfiguration.ModifyView.NavigationLinksEnabled = false;
            modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("description"),
                    new AdmWebUIDirectoryPropertiesSectionItem("mail"),
                    new AdmWebUIDirectoryPropertiesSectionItem("info"),
                    new AdmWebUIDirectoryPropertiesSectionItem("managedBy", new AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams(true)),
                    new AdmWebUIDirectoryPropertiesSectionItem("adm-ProtectedFromDeletion") }));
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { groupConfiguration.ModifyView.Sections.Add(item); });

            groupConfiguration.CreateView.NavigationLinksEnabled = false;
            modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            // The create General section asks for cn, sAMAccountName, description, groupType and
            // protection from deletion.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.GeneralSectionTitle",
                null,
                false,
                new string[] {
                    "cn",
                    "sAMAccountName",
                    "description",
                    "groupType",
                    "adm-ProtectedFromDeletion"}));
            // The Other section passes true as its flag and reuses the managed-by params from the
            // details view.
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.OtherSectionTitle",
                null,
                true,
                new AdmWebUIDirectoryPropertiesSectionItem[] {
                    new AdmWebUIDirectoryPropertiesSectionItem("info"),
                    new AdmWebUIDirectoryPropertiesSectionItem("mail"),
                    new AdmWebUIDirectoryPropertiesSectionItem("managedBy", new AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams(true))}));
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { groupConfiguration.CreateView.Sections.Add(item); });

            // Rename view: cn, then displayName and sAMAccountName as the related attributes.
            groupConfiguration.RenameView.NavigationLinksEnabled = false;
            modSections = new List<IAdmWebUIDirectoryObjectViewSection>();
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.RenameSectionTitle",
                null,
                false,
                new string[] {
                    "cn" }));
            modSections.Add(new AdmWebUIDirectoryPropertiesSection(
                "Configuration.RelatedPropertiesSectionTitle",
                null,
                false,
                new string[] {
                    "displayName",
                    "sAMAccountName" }));
            modSections.ForEach(delegate(IAdmWebUIDirectoryObjectViewSection item) { groupConfiguration.RenameView.Sections.Add(item); });
            return groupConfiguration;
        }

        /// <summary>
        /// Initializes user mailbox Exchange properties settings
        /// </summary>
        protected override void InitUserMailboxExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            // Only the automatic-replies part of the user mailbox settings is initialized here;
            // nothing else in settings is touched.
            InitAutomaticRepliesSettings(settings.AutomaticReplies);
        }

        /// <summary>
        /// Initializes shared mailbox Exchange properties settings
        /// </summary>
        protected override void InitSharedMailboxExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            // Shared mailboxes get the same automatic-replies setup as user mailboxes.
            InitAutomaticRepliesSettings(settings.AutomaticReplies);
        }

        /// <summary>
        /// Initializes mail-enabled user Exchange properties settings
        /// </summary>
        protected override void InitPersonMailEnabledExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {            
        }

        /// <summary>
        /// Says if recipient Exchange properties settings are enabled or visible in UI
        /// </summary>
        protected override bool IsExchangePropertiesSettingsEnabled(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            // A new set is built on every call. Any recipient type outside it counts as enabled.
            var disabled = new HashSet<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM>()
            {
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_SHAREDMAILBOX,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM
            };

            // Example: ROOM is in the set, so Contains returns true and the method returns false;
            // MAILBOX is not, so the method returns true.
            return !disabled.Contains(recipientType);
        }

        /// <summary>
        /// Initializes mail-enabled group Exchange properties settings
        /// </summary>
        protected override void InitGroupMailEnabledExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            // For mail-enabled groups this turns on hiding from address lists, custom attributes,
            // the mail tip, accept and reject lists, the moderation switch, moderators, approval
            // bypass and notifications.
            IAdmWebUIExchangeGeneralPropertiesSettings generalSettings = settings.General;
            generalSettings.HideFromExAddressListEnabled = true;
            generalSettings.CustomAttributesEnabled = true;
            settings.MailTip.Enabled = true;
            IAdmWebUIExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictionSettings = settings.MessageDeliveryRestrictions;
            messageDeliveryRestrictionSettings.AcceptMessagesFromEnabled = true;
            messageDeliveryRestrictionSettings.RejectMessagesFromEnabled = true;
            IAdmWebUIExchangeMessageApprovalSettings messageApprovalSettings = settings.MessageApproval;
            messageApprovalSettings.ModerationSwitchEnabled = true;
            messageApprovalSettings.ModeratorsEnabled = true;
            messageApprovalSettings.DoNotRequireMsgApprovalEnabled = true;
            messageApprovalSettings.NotificationsEnabled = true;
        }


        /// <summary>
        /// Creates member of section for contact object
        /// </summary>
        protected override AdmWebUIMemberOfSection CreateContactMemberOfSection()
        {
            // Returns null instead of a member-of section for contacts.
            return null;
        }

        /// <summary>
        /// Creates Exchange properties section for contact object
        /// </summary>
        protected override AdmWebUIExchangePropertiesSection CreateContactExchangePropertiesSection()
        {
            // Returns null instead of an Exchange properties section for contacts.
            return null;
        }

        /// <summary>
        /// Returns whether specific oepration is enabled or not
        /// </summary>
        protected override bool IsOperationEnabled(IAdmWebUIOperation operation)
        {
            // Returns false when the operation type is any of those listed, and true for every
            // other type. Example: DELETE returns false, while a type not listed here, such as the
            // edit operation's, returns true. DEPROVISION is listed here and is also disabled by
            // InitDeproviosionOperation.
            return !(operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_FSM_CREATE
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DELETE
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DELETEPERMANENTLY
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_SETPROTECTEDSTATE
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_SETSTATE
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CLONE
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MAIL_ENABLE_USER
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_CREATE_MAILBOXES
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_LINK_USER_MAILBOX
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_UNLINK_USER_MAILBOX
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_NEW_DISABLED_USER
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_CREATE_MAILENABLED_GROUP
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_NEW_MAIL_ENABLED_USER
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_NEW_MAIL_ENABLED_CONTACT
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_ENABLE_MAIL_FOR_USER
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_DISABLE_MAIL_FOR_USER
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_NEW_REMOTE_MAILBOX
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EXCH_ENABLE_REMOTE_MAILBOX
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_LYN_EXCH_CONVERT_TO_SHARED
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CUSTOMCMDOP
                     || operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DEPROVISION);
        }


        /// <summary>
        /// Initializes reset password operation settings
        /// </summary>
        protected override void InitResetPasswordOperation(IAdmWebUIResetPasswordOperation operation)
        {
            // The base runs first, and its visibility array is then replaced entirely. The cast
            // reaches ObjectTypeVisibilityCustomizations through IAdmWebUIOperation, since the
            // parameter is typed as IAdmWebUIResetPasswordOperation.
            base.InitResetPasswordOperation(operation);
            ((IAdmWebUIOperation)operation).ObjectTypeVisibilityCustomizations = new IAdmWebUIOperationVisibilityObjectTypeCustomization[]
            {
                // for users only but not 'my account'
                new AdmWebUIOperationVisibilityObjectTypeCustomization("user", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
            };
        }

        /// <summary>
        /// Initializes deprovision operation settings
        /// </summary>
        protected override void InitDeproviosionOperation(AdmWebUICustomCommandOperation op)
        {
            // The base is not called, so the only change this override makes is setting Enabled to
            // false.
            op.Enabled = false;
        }


        /// <summary>
        /// Initializes edit operation settings
        /// </summary>
        protected override void InitEditOperation(IAdmWebUIOperation operation)
        {
            // The base runs first; the six object types below then replace its visibility array,
            // each with the NOME display mode.
            base.InitEditOperation(operation);
            operation.ObjectTypeVisibilityCustomizations = new IAdmWebUIOperationVisibilityObjectTypeCustomization[]
            {
                new AdmWebUIOperationVisibilityObjectTypeCustomization("user", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("computer", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("container", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("domainDns", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("organizationalUnit", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("printQueue", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
            };
        }

        /// <summary>
        /// Initializes rename operation settings
        /// </summary>
        protected override void InitRenameOperation(IAdmWebUIOperation operation)
        {
            // Same six types as the edit operation, plus builtinDomain and adm-BusinessUnit, all
            // with the NOME display mode.
            base.InitRenameOperation(operation);
            operation.ObjectTypeVisibilityCustomizations = new IAdmWebUIOperationVisibilityObjectTypeCustomization[]
            {   
                new AdmWebUIOperationVisibilityObjectTypeCustomization("user", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("computer", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("container", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("domainDns", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("organizationalUnit", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("printQueue", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("builtinDomain", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                new AdmWebUIOperationVisibilityObjectTypeCustomization("adm-BusinessUnit", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
            };
        }

        /// <summary>
        /// Initializes change password operation settings
        /// </summary>
        protected override void InitChangePasswordOperation(IAdmWebUIOperation operation)
        {

            // The base is called before the visibility customizations are replaced.
            base.InitChangePasswordOperation(operation);

            // Two entries set different display modes for "user" and "adm-WebUIMyAccount". The
            // latter is the type used by CreateMyAccountConfiguration.
            operation.ObjectTypeVisibilityCustomizations = new IAdmWebUIOperationVisibilityObjectTypeCustomization[]
            {
                // for users but not 'my account'
                new AdmWebUIOperationVisibilityObjectTypeCustomization("user", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_NOME),
                // exception for 'my account'
                new AdmWebUIOperationVisibilityObjectTypeCustomization("adm-WebUIMyAccount", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_ELLIPSIS),
            };
        }
        
        /// <summary>
        /// Returns Exchange recipient types for opeartion 'Edit Exchange Properties'
        /// </summary>
        protected override ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] GetEditExchangePropertiesOperationRecipientTypes()
        {
            // A new array is returned on each call, listing mailbox, equipment, room and
            // distribution-group recipients.
            return new ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] {
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_EQUIPMENT,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DISTRIBUTIONGROUP    
            };
        }

        /// <summary>
        /// Initializes management execution log settings
        /// </summary>
        protected override void Init(AdmWebUIManagementExecutionLogSettings settings)
        {
            // The log display mode is RECENT, and the expand mode is ERROR.
            settings.ExecutionLogDisplayMode = ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM.ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_RECENT;
            settings.ExecutionLogExpandMode = ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ERROR;
        }

        /// <summary>
        /// Creates advanced search properties
        /// </summary>
        protected override string[] CreateAdvancedSearchProperties()
        {
            // Attribute names offered in advanced search, returned as a new array on each call.
            // Order here is the order given, not alphabetical.
            return new string[] {
                    "assistant",
                    "carLicense",
                    "l",
                    "company",
                    "co",
                    "department",
                    "departmentNumber",
                    "description",
                    "directReports",
                    "displayName",
                    "division",
                    "mail",
                    "employeeID",
                    "employeeNumber",
                    "employeeType",
                    "facsimileTelephoneNumber",
                    "otherFacsimileTelephoneNumber",
                    "givenName",
                    "title",
                    "sn",
                    "manager",
                    "mobile",
                    "otherMobile",
                    "name",
                    "info",
                    "physicalDeliveryOfficeName",
                    "o",
                    "postOfficeBox",
                    "postalAddress",
                    "roomNumber",
                    "secretary",
                    "st",
                    "street",
                    "streetAddress",
                    "telephoneNumber",
                    "otherTelephone",
                    "wWWHomePage",
                    "Url",
                    "postalCode"
                };
        }

        /// <summary>
        /// Creates array of search object types to display in advanced search UI
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateAdvancedSearchObjectTypes()
        {
            // People are created with both flags true and every other type with both false. The
            // same six-item lineup is used for alphabetical and quick search.
            return new IAdmWebUISearchObjectType[] {
                   CreatePeopleSearchObjectType(true, true),
                   CreateGroupSearchObjectType(false, false),
                   CreateComputerSearchObjectType(false, false),
                   CreateOUSearchObjectType(false, false),
                   CreateResourcesSearchObjectType(false, false),
                   CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }

        /// <summary>
        /// Creates array of search object types to display in alphabetical search UI
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateAlphabeticalSearchObjectTypes()
        {
            // The alphabetical search lineup is built separately from the advanced one, so
            // changing one list does not change the other.
            return new IAdmWebUISearchObjectType[] {
                   CreatePeopleSearchObjectType(true, true),
                   CreateGroupSearchObjectType(false, false),
                   CreateComputerSearchObjectType(false, false),
                   CreateOUSearchObjectType(false, false),
                   CreateResourcesSearchObjectType(false, false),
                   CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }

        /// <summary>
        /// Creates array of search object types to display in quick search UI
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateQuickSearchObjectTypes()
        {
            // The quick search lineup is also built independently, with people first and the five
            // other types flagged false.
            return new IAdmWebUISearchObjectType[] {
                   CreatePeopleSearchObjectType(true, true),
                   CreateGroupSearchObjectType(false, false),
                   CreateComputerSearchObjectType(false, false),
                   CreateOUSearchObjectType(false, false),
                   CreateResourcesSearchObjectType(false, false),
                   CreateLinkedMailboxesSearchObjectType(false, false)
            };

        }

        /// <summary>
        /// Returns whether Reports element is enabled or not
        /// </summary>
        protected override bool IsReportsEnabled()
        {
            // Reports are switched off.
            return false;
        }

        /// <summary>
        /// Initializes Web UI components settings
        /// </summary>
        protected override void Init(AdmWebUIComponentsSettings componentsSettings)
        {
            // Favorites and the basket are turned off.
            componentsSettings.FavoritesEnabled = false;
            componentsSettings.BasketEnabled = false;
            // Approvals and password self-service are on, and users keep being prompted to enroll
            // until they interact.
            componentsSettings.ApprovalsEnabled = true;
            componentsSettings.PasswordSelfServiceEnabled = true;
            componentsSettings.PasswordSelfServiceEnrollInvitationEnabled = true;
            componentsSettings.PromptUserToEnrollFrequency = ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.ADM_WEBUI_USERPSSPROMPTFREQUENCY_UNTILINTERACTION;
            // Service notifications are off.
            componentsSettings.ServiceNotificationsEnabled = false;
            // The personal menu is on with every item enabled except the Web UI entry.
            componentsSettings.MyMenuEnabled = true;
            componentsSettings.MyMenuWebUIEnabled = false;
            componentsSettings.MyMenuMyAccountEnabled = true;
            componentsSettings.MyMenuMyApprovalsEnabled = true;
            componentsSettings.MyMenuMyRequestsEnabled = true;
            componentsSettings.MyMenuMyManagedObjectsEnabled = true;
            componentsSettings.MyMenuMyDepartmentEnabled = true;
            componentsSettings.MyMenuMyTeamEnabled = true;
            componentsSettings.MyMenuPssEnabled = true;
            componentsSettings.MyMenuPssEnrollEnabled = true;
            componentsSettings.MyMenuPssReenrollEnabled = true;
            componentsSettings.MyMenuPssDisenrollEnabled = true;
            componentsSettings.MyMenuSettingsEnabled = true;
            componentsSettings.MyMenuSignOutEnabled = true;
        }

        /// <summary>
        /// Initializes help &amp; support links
        /// </summary>
        protected override void InitHelpAndSupportLinks(IAdmWebUIHelpSupportLinkSettings settings)
        {
            // The base runs first, and only the support link's display is then switched off; the
            // other help links keep what the base set.
            base.InitHelpAndSupportLinks(settings);
            settings.SupportLink.DisplayEnabled = false;
        }
    }
}
