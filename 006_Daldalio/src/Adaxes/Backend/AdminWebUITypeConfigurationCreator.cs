/*
 * Builds the built-in "Admin" Web interface configuration by overriding the hooks of
 * BuiltinWebUITypeConfigurationCreator, each of which fills in or adjusts one settings object. The
 * actions hook adds two action groups, one for user management and one for object creation. The
 * home page hooks add content panes and charts that point to built-in report GUIDs. Other
 * overrides turn on navigation and component flags, hide four operation types, pick the object
 * types offered by each search mode, and layer mailbox object types onto what the base class
 * builds. No state is shared between the hooks; each writes only to the settings object it
 * receives.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Management.WebUI.HomePage;
using Daldalio.Adaxes.Management.WebUI.Sections;
using System;

namespace Daldalio.Adaxes.Backend
{
    /// <summary>
    /// Supplies the "Admin" variant of the built-in configuration. All of its values are
    /// hard-coded, so every run yields the same actions, action GUIDs, panes and flags.
    /// </summary>
    class AdminWebUITypeConfigurationCreator : BuiltinWebUITypeConfigurationCreator
    {
        /// <summary>
        /// Internal name of this configuration type. The localized titles below use key-style
        /// strings such as "Configuration.…" instead.
        /// </summary>
        protected override string Name
        {
            get { return "Admin"; }
        }

        /// <summary>
        /// Identifier of the Admin configuration type, taken from the shared constants so it
        /// matches other code that uses the same constants.
        /// </summary>
        protected override Guid WebUITypeId
        {
            get { return WebUIConfigurationConstants.AdminConfigurationId; }
        }

        /// <summary>
        /// Identifier of the built-in configuration object for Admin, separate from the type
        /// identifier above.
        /// </summary>
        protected override Guid BuiltInObjectId
        {
            get { return WebUIConfigurationConstants.AdminBuiltInConfigurationId; }
        }


        /// <summary>
        /// Adds the two action groups in a fixed order, user management first and object creation
        /// second. The order of the Add calls is the order they take in settings.Groups.
        /// </summary>
        protected override void Init(AdmWebUIActionsSettings settings)
        {
            IAdmWebUIActionGroup userManagementGroup = CreateUserManagementGroup();
            settings.Groups.Add(userManagementGroup);

            IAdmWebUIActionGroup objectCreationGroup = CreateObjectCreationGroup();
            settings.Groups.Add(objectCreationGroup);
        }


        /// <summary>
        /// Builds the enabled "user management" group with seven actions: reset password, unlock,
        /// modify user, add to group, remove from group, enable and disable. Each action gets a
        /// fixed literal GUID, so changing one gives the action a new identity. Titles and
        /// descriptions are resource keys. The fourth constructor argument is null except for
        /// remove-from-group and disable, which get keys named …Confirmation.
        /// </summary>
        private IAdmWebUIActionGroup CreateUserManagementGroup()
        {
            IAdmWebUIActionGroup result = new AdmWebUIActionGroup();
            result.DisplayName = "Configuration.UserManagementActionGroupTitle";
            result.Enabled = true;

            // The last constructor argument is true for every action in this method and in the
            // object creation group.
            var resetPasswordAction = new AdmWebUIResetPasswordAction(
                new Guid("ae2b31b8-210f-4f93-af39-23683ffe43fc"),
                "Configuration.ResetPasswordActionTitle",
                "Configuration.ResetPasswordActionDescription",
                null,
                true);
            // Allows several target objects to be selected at once. Only this flag is set here, so
            // allowed object types are not restricted for this action.
            resetPasswordAction.TargetObjectSelection.MultipleSelectionEnabled = true;
            // Stores the result of the base helper as the action's customized parameter value.
            // This is the only action in the group that gets parameter customization.
            resetPasswordAction.ParametersCustomization.CustomizedValue = CreateResetPasswordOperationSettings();
            result.Actions.Add(resetPasswordAction);

            AdmWebUIUnlockAccountAction unlockAccountAction = new AdmWebUIUnlockAccountAction(
                new Guid("a3da046b-5e5a-4d64-9f4d-a48fe1348ce3"),
                "Configuration.UnlockAccountActionTitle",
                "Configuration.UnlockAccountActionDescription",
                null,
                true);
            // Unlock allows several targets at once but, like reset password, sets no
            // allowed-object-type filter.
            unlockAccountAction.TargetObjectSelection.MultipleSelectionEnabled = true;
            result.Actions.Add(unlockAccountAction);

            // The last argument "user" is the object class passed to the modify action. No target
            // selection settings are changed, so they stay as the constructor leaves them.
            AdmWebUIModifyObjectAction modifyUserAction = new AdmWebUIModifyObjectAction(
                new Guid("366c3fb2-f754-450c-a27a-f8c8f4118c49"),
                "Configuration.ModifyUserActionTitle",
                "Configuration.ModifyUserActionDescription",
                null,
                true,
                "user");
            result.Actions.Add(modifyUserAction);

            AdmWebUIAddGroupMemberAction addToGroupAction = new AdmWebUIAddGroupMemberAction(
                new Guid("84c4a750-3511-4ba7-b5b1-51884d400b16"),
                "Configuration.AddToGroupActionTitle",
                "Configuration.AddToGroupActionDescription",
                null,
                true);
            // Uses the SPECIFIC target group selection type for adding to groups.
            addToGroupAction.TargetGroupSelection.SelectionType = ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUI_TARGETGROUPSELECTION_SPECIFIC;
            addToGroupAction.TargetObjectSelection.MultipleSelectionEnabled = true;
            // The type filter must be enabled as well as filled in. Here only "user" objects are
            // allowed as members to add, as with remove, enable and disable below.
            addToGroupAction.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            addToGroupAction.TargetObjectSelection.AllowedObjectTypes = new string[] { "user" };
            result.Actions.Add(addToGroupAction);

            AdmWebUIRemoveGroupMemberAction removeFromGroupAction = new AdmWebUIRemoveGroupMemberAction(
                new Guid("a33efd08-8780-472c-949c-185653597dd9"),
                "Configuration.RemoveFromGroupActionTitle",
                "Configuration.RemoveFromGroupActionDescription",
                "Configuration.RemoveFromGroupActionConfirmation",
                true);
            // Set up like add-to-group: SPECIFIC group selection, several targets, and "user" as
            // the only allowed type.
            removeFromGroupAction.TargetGroupSelection.SelectionType = ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUI_TARGETGROUPSELECTION_SPECIFIC;
            removeFromGroupAction.TargetObjectSelection.MultipleSelectionEnabled = true;
            removeFromGroupAction.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            removeFromGroupAction.TargetObjectSelection.AllowedObjectTypes = new string[] { "user" };
            result.Actions.Add(removeFromGroupAction);

            var enableAction = new AdmWebUIEnableAccountAction(
                new Guid("26b52701-9946-45cb-a4f9-0acce655ec9f"),
                "Configuration.EnableUserActionTitle",
                "Configuration.EnableUserActionDescription",
                null,
                true);
            // Enable and disable both allow several targets and limit them to "user", matching the
            // add and remove actions.
            enableAction.TargetObjectSelection.MultipleSelectionEnabled = true;
            enableAction.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            enableAction.TargetObjectSelection.AllowedObjectTypes = new[] { "user" };
            result.Actions.Add(enableAction);

            // The fourth argument is the disable confirmation key; enable passes null there.
            var disableAction = new AdmWebUIDisableAccountAction(
                new Guid("45f13fc8-83ed-4c2e-9938-d46f2c982a04"),
                "Configuration.DisableUserActionTitle",
                "Configuration.DisableUserActionDescription",
                "Configuration.DisableUserActionConfirmation",
                true);
            disableAction.TargetObjectSelection.MultipleSelectionEnabled = true;
            disableAction.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            disableAction.TargetObjectSelection.AllowedObjectTypes = new[] { "user" };
            result.Actions.Add(disableAction);

            return result;
        }


        /// <summary>
        /// Builds the enabled "object creation" group with one create action each for the classes
        /// "user", "group", "computer" and "organizationalUnit", added in that order. All four
        /// calls pass null, true, the class name and true after the title and description keys, so
        /// they differ only in GUID, keys and class.
        /// </summary>
        private static IAdmWebUIActionGroup CreateObjectCreationGroup()
        {
            IAdmWebUIActionGroup result = new AdmWebUIActionGroup();
            result.DisplayName = "Configuration.ObjectCreationActionGroupTitle";
            result.Enabled = true;

            AdmWebUICreateObjectAction createUserAction = new AdmWebUICreateObjectAction(
                new Guid("00a2ece7-5d6e-4d88-b5b1-270914f821de"),
                "Configuration.CreateUserActionTitle",
                "Configuration.CreateUserActionDescription",
                null, true, "user", true);
            result.Actions.Add(createUserAction);

            AdmWebUICreateObjectAction createGroupAction = new AdmWebUICreateObjectAction(
                new Guid("f543c5b3-d828-4dcb-9373-de880ce32cad"),
                "Configuration.CreateGroupActionTitle",
                "Configuration.CreateGroupActionDescription",
                null, true, "group", true);
            result.Actions.Add(createGroupAction);

            // This GUID literal is written in upper case. Guid parsing ignores case, so the value
            // is the same as its lower-case form.
            AdmWebUICreateObjectAction createComputerAction = new AdmWebUICreateObjectAction(
                new Guid("DD8220B9-A455-4012-88E5-50AE0375B4D4"),
                "Configuration.CreateComputerActionTitle",
                "Configuration.CreateComputerActionDescription",
                null, true, "computer", true);
            result.Actions.Add(createComputerAction);

            AdmWebUICreateObjectAction createOrganizationalUnitAction = new AdmWebUICreateObjectAction(
                new Guid("cefb99d1-953b-4cb8-a6fe-0ddc8becdc7a"),
                "Configuration.CreateOrganizationalUnitActionTitle",
                "Configuration.CreateOrganizationalUnitActionDescription",
                null, true, "organizationalUnit", true);
            result.Actions.Add(createOrganizationalUnitAction);

            return result;
        }


        /// <summary>
        /// Builds five home page panes and then adds them in a separate block. The Add order sets
        /// their order in settings.ContentItems: domains, business units, created report, deleted
        /// report, managed objects. Each pane is passed true and a title key.
        /// </summary>
        protected override void Init(AdmWebUIHomePageContentSettings settings)
        {
            IAdmWebUIHomePageContentItem manageDomainsPane
                = new AdmWebUIManagedDomainsHomePageContentItem(
                    true,
                    "Configuration.ActiveDirectory");

            IAdmWebUIHomePageContentItem businessUnitsPane
                = new AdmWebUIBusinessUnitsHomePageContentItem(
                    true,
                    "Configuration.BusinessUnits");
            
            // Report panes name their report by a GUID from WellKnownBuiltinConfigObjects instead
            // of an inline literal. The two report panes differ only in that GUID and in their
            // title key.
            IAdmWebUIHomePageContentItem createdItemsPane
                = new AdmWebUIReportHomePageContentItem(
                    WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedObjects,
                    true,
                    "Configuration.RecentlyCreatedReportTitle");

            IAdmWebUIHomePageContentItem deletedItemsPane
                = new AdmWebUIReportHomePageContentItem(
                    WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedObjects,
                    true,
                    "Configuration.RecentlyDeletedReportTitle");

            IAdmWebUIHomePageContentItem myManagedObjectsPane
                = new AdmWebUIMyManagedObjectsHomePageContentItem(
                    true,
                    "Configuration.MyManagedObjectsPaneTitle");

            settings.ContentItems.Add(manageDomainsPane);
            settings.ContentItems.Add(businessUnitsPane);
            settings.ContentItems.Add(createdItemsPane);
            settings.ContentItems.Add(deletedItemsPane);
            settings.ContentItems.Add(myManagedObjectsPane);
        }


        /// <summary>
        /// Turns charts on and adds fourteen report-backed charts in a fixed order. Each chart is
        /// given a report GUID, a boolean and either a title key or null. Some charts then set
        /// report parameters before they are added.
        /// </summary>
        protected override void Init(AdmWebUIHomePageChartsSettings settings)
        {
            settings.Enabled = true;
            
            IAdmWebUIHomePageChartItem usersChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidUsers,
                    false,
                    "Configuration.UsersChartTitle");
            settings.Charts.Add(usersChart);

            IAdmWebUIHomePageChartItem groupsChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidGroups,
                    false,
                    "Configuration.GroupsChartTitle");
            // Sets the report parameter "param-ShowSystemGroups" to 0. The same name and value are
            // used for the empty-groups chart below.
            groupsChart.ReportArguments.SetParameterValue(
                "param-ShowSystemGroups",
                0);
            settings.Charts.Add(groupsChart);

            IAdmWebUIHomePageChartItem computersChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidAllComputers,
                    false,
                    "Configuration.ComputersChartTitle");
            settings.Charts.Add(computersChart);

            // Like the other charts after computers, except guest accounts, this one passes null
            // instead of a title key.
            var inactiveUsersChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidInactiveUsersAllowedToLogIn,
                    true,
                    null);
            settings.Charts.Add(inactiveUsersChart);

            IAdmWebUIHomePageChartItem passwordExpireChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
                    false,
                    null);
            settings.Charts.Add(passwordExpireChart);

            IAdmWebUIHomePageChartItem noPasswordComplexityChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidNoPasswordComplexity,
                    true,
                    null);
            settings.Charts.Add(noPasswordComplexityChart);

            IAdmWebUIHomePageChartItem reversiblePasswordChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidReversiblePasswords,
                    true,
                    null);
            settings.Charts.Add(reversiblePasswordChart);

            IAdmWebUIHomePageChartItem guestAccountChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts,
                    true,
                    "Configuration.EnabledGuestAccountsChartTitle");
            // Sets "param-EnabledOnly" to 1; the title key for this chart names enabled guest
            // accounts.
            guestAccountChart.ReportArguments.SetParameterValue(
                "param-EnabledOnly",
                1);
            // Clears the report arguments' Scope; this is the only chart whose Scope is changed
            // here.
            guestAccountChart.ReportArguments.Scope = null;
            settings.Charts.Add(guestAccountChart);

            IAdmWebUIHomePageChartItem logonHoursChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
                    false,
                    null);
            settings.Charts.Add(logonHoursChart);

            IAdmWebUIHomePageChartItem lastLogonChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidLastLogon,
                    false,
                    null);
            // Sets "param-Highlight" to 0, as the inactive computers chart does below.
            lastLogonChart.ReportArguments.SetParameterValue(
                "param-Highlight",
                0);
            settings.Charts.Add(lastLogonChart);

            IAdmWebUIHomePageChartItem inactiveComputersChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidInactiveComputers,
                    true,
                    null);
            inactiveComputersChart.ReportArguments.SetParameterValue(
                "param-Highlight",
                0);
            settings.Charts.Add(inactiveComputersChart);

            IAdmWebUIHomePageChartItem computerDelegation
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidComputersTrustedForDelegation,
                    true,
                    null);
            settings.Charts.Add(computerDelegation);

            IAdmWebUIHomePageChartItem emptyGroupsChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidEmptyGroups,
                    false,
                    null);
            emptyGroupsChart.ReportArguments.SetParameterValue(
                "param-ShowSystemGroups",
                0);
            settings.Charts.Add(emptyGroupsChart);

            IAdmWebUIHomePageChartItem emptyOusChart
                = new AdmWebUIHomePageChartItem(
                    WellKnownBuiltinConfigObjects.ReportGuidEmptyOUs,
                    true,
                    null);
            settings.Charts.Add(emptyOusChart);
        }


        /// <summary>
        /// Lets the base class fill the filter options first, then adds the mailbox object types on
        /// top of that, so the order of the two calls matters.
        /// </summary>
        protected override void Init(AdmWebUIBrowsingFilterOptionsSettings settings)
        {
            base.Init(settings);
            AddMailboxObjectTypes(settings);
        }


        /// <summary>
        /// Sets every listed navigation flag to true: AD paths in hints, autocomplete and object
        /// view, and the browse dialog in AD search, the main menu (both AD and BU nodes) and
        /// select-object.
        /// </summary>
        protected override void Init(AdmWebUIBrowsingNavigationSettings settings)
        {
            settings.ADPathsEnabled = true;
            settings.ADPathsInMouseoverHintEnabled = true;
            settings.ADPathsInAutocompleteItemsEnabled = true;
            settings.ADPathsInObjectViewEnabled = true;
            settings.BrowseDialogEnabled = true;
            settings.BrowseDialogInADSearchEnabled = true;
            settings.BrowseDialogInMainMenuDisplayADNodeEnabled = true;
            settings.BrowseDialogInMainMenuDisplayBUNodeEnabled = true;
            settings.BrowseDialogInMainMenuEnabled = true;
            settings.BrowseDialogInSelectObjectEnabled = true;
        }


        /// <summary>
        /// As with the filter options, the base defaults are applied first and the mailbox object
        /// type configuration is then added to settings.ObjectTypes.
        /// </summary>
        protected override void Init(AdmWebUIManagementFormsViewsSettings settings)
        {
            base.Init(settings);
            AddMailboxObjectTypesConfiguration(settings.ObjectTypes);
        }


        /// <summary>
        /// Returns false for change password, add to group, remove from group and Office 365
        /// mailbox creation, and true for every other operation type. For example,
        /// ADM_WEBUI_OTYPE_ADD_TO_GROUP fails the second comparison and the method returns false.
        /// </summary>
        protected override bool IsOperationEnabled(IAdmWebUIOperation operation)
        {
            return (operation.OperationType
                    != ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OTYPE_CHANGE_PASSWORD)
                && (operation.OperationType
                    != ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OTYPE_ADD_TO_GROUP)
                && (operation.OperationType
                    != ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OTYPE_REMOVE_FROM_GROUP)
                && (operation.OperationType
                    != ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OTYPE_O365_CREATE_MAIL_BOX);
        }

        /// <summary>
        /// Starts from the section the base builds and turns on three extra options that are
        /// reached through the "2" versions of its interfaces.
        /// </summary>
        protected override AdmWebUIO365PropertiesSection CreateO365PropertiesSection()
        {
            AdmWebUIO365PropertiesSection result = base.CreateO365PropertiesSection();

            // A direct cast throws InvalidCastException if the licenses object does not implement
            // IAdmWebUIO365LicensesSettings2. The same holds for the parameters cast below.
            var licensesSettings2 = (IAdmWebUIO365LicensesSettings2)result.Parameters.Licenses;
            licensesSettings2.ServicesModificationAllowed = true;
            licensesSettings2.DisplayLicenseCount = true;

            ((IAdmWebUIO365PropertiesSettings2)result.Parameters).LastDirSyncTimeEnabled = true;

            return result;
        }


        /// <summary>
        /// Returns six search object types. The pattern of the second flag is what tells these
        /// lists apart: in advanced search it is true for people, groups and resources.
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateAdvancedSearchObjectTypes()
        {
            return new IAdmWebUISearchObjectType[] {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, true),
                CreateComputerSearchObjectType(true, false),
                CreateOUSearchObjectType(true, false),
                CreateResourcesSearchObjectType(true, true),
                CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }

        /// <summary>
        /// Matches the advanced list except that groups pass false as the second flag.
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateAlphabeticalSearchObjectTypes()
        {
            return new IAdmWebUISearchObjectType[] {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, false),
                CreateComputerSearchObjectType(true, false),
                CreateOUSearchObjectType(true, false),
                CreateResourcesSearchObjectType(true, true),
                CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }

        /// <summary>
        /// The only list where computers and OUs pass true as the second flag. Linked mailboxes
        /// pass false, false in all three lists.
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateQuickSearchObjectTypes()
        {
            return new IAdmWebUISearchObjectType[] {
                            CreatePeopleSearchObjectType(true, true),
                            CreateGroupSearchObjectType(true, true),
                            CreateComputerSearchObjectType(true, true),
                            CreateOUSearchObjectType(true, true),
                            CreateResourcesSearchObjectType(true, true),
                            CreateLinkedMailboxesSearchObjectType(false, false)
                        };
        }

        /// <summary>
        /// Reports are turned on unconditionally for this configuration.
        /// </summary>
        protected override bool IsReportsEnabled()
        {
            return true;
        }

        /// <summary>
        /// All component flags are set to true except the two password self-service flags,
        /// PasswordSelfServiceEnabled and MyMenuPssEnabled, which are set to false.
        /// </summary>
        protected override void Init(AdmWebUIComponentsSettings componentsSettings)
        {
            componentsSettings.FavoritesEnabled = true;
            componentsSettings.BasketEnabled = true;
            componentsSettings.ApprovalsEnabled = true;
            componentsSettings.PasswordSelfServiceEnabled = false;
            componentsSettings.ServiceNotificationsEnabled = true;
            componentsSettings.MyMenuEnabled = true;
            componentsSettings.MyMenuWebUIEnabled = true;
            componentsSettings.MyMenuMyAccountEnabled = true;
            componentsSettings.MyMenuMyApprovalsEnabled = true;
            componentsSettings.MyMenuMyRequestsEnabled = true;
            componentsSettings.MyMenuMyManagedObjectsEnabled = true;
            componentsSettings.MyMenuMyDepartmentEnabled = true;
            componentsSettings.MyMenuMyTeamEnabled = true;
            componentsSettings.MyMenuPssEnabled = false;
            componentsSettings.MyMenuSettingsEnabled = true;
            componentsSettings.MyMenuSignOutEnabled = true;
        }
    }
}
