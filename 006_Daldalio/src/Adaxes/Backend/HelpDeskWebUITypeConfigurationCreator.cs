/*
 * Builds the built-in "HelpDesk" Web interface configuration by overriding the hooks of
 * BuiltinWebUITypeConfigurationCreator. Each hook receives a settings object and fills or adjusts
 * it in place. The result keeps one user-management action group, adds home page content and
 * charts but switches them off, hides AD paths while browsing, turns off create and modify
 * operations, and limits reports to a fixed list. Several hooks call their base implementation
 * first and then change only what differs, so the assignments made here win over any the base
 * makes to the same properties. No state is kept between hooks; each one touches only the object
 * it is given.
 */
using System;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions.Dialogs;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.ExchangeMailRouting;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.MyMenu;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Reports;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Toolbar;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.UserEntitlements;

namespace Daldalio.Adaxes.Backend
{
    internal class HelpDeskWebUITypeConfigurationCreator : BuiltinWebUITypeConfigurationCreator
    {
        /// <summary>
        /// Fixed name string for this configuration, returned unchanged on every read.
        /// </summary>
        protected override string Name
        {
            get { return "HelpDesk"; }
        }

        /// <summary>
        /// Both IDs come from WebUIConfigurationConstants rather than literals, so this class and
        /// any other code reading the same constants agree on the value.
        /// </summary>
        protected override Guid WebUITypeId
        {
            get { return WebUIConfigurationConstants.HelpDeskConfigurationId; }
        }

        protected override Guid BuiltInObjectId
        {
            get { return WebUIConfigurationConstants.HelpDeskBuiltInConfigurationId; }
        }

        #region Settings initialization

        /// <summary>
        /// Appends one action group, the one built by CreateUserManagementGroup, to the groups in
        /// the settings.
        /// </summary>
        protected override void Init(AdmWebUIActionsSettings settings)
        {
            IAdmWebUIActionGroup userManagement = CreateUserManagementGroup();
            settings.Groups.Add(userManagement);
        }

        /// <summary>
        /// Creates an enabled group holding seven actions in this order: reset password, unlock,
        /// modify, add to group, remove from group, enable, and disable. Every action except modify
        /// allows several target objects at once. The four group-membership and enable/disable
        /// actions also limit their targets to "user" objects.
        /// </summary>
        private IAdmWebUIActionGroup CreateUserManagementGroup()
        {
            IAdmWebUIActionGroup actionGroup = new AdmWebUIActionGroup();
            actionGroup.DisplayName = "Configuration.UserManagementActionGroupTitle";
            actionGroup.Enabled = true;

            // Each action gets a literal GUID, so the same value is produced on every run, unlike
            // Guid.NewGuid. The two strings that follow are passed unchanged as the title and
            // description.
            AdmWebUIResetPasswordAction resetPassword = new AdmWebUIResetPasswordAction(
                new Guid("ae2b31b8-210f-4f93-af39-23683ffe43fc"),
                "Configuration.ResetPasswordActionTitle",
                "Configuration.ResetPasswordSingleUserActionDescription");
            resetPassword.TargetObjectSelection.MultipleSelectionEnabled = true;
            // Assigns the settings from CreateResetPasswordOperationSettings as the customized
            // parameter value. Reset password is the only action in this group whose parameters
            // are customized.
            resetPassword.ParametersCustomization.CustomizedValue = CreateResetPasswordOperationSettings();
            actionGroup.Actions.Add(resetPassword);

            AdmWebUIUnlockAccountAction unlockAccount = new AdmWebUIUnlockAccountAction(
                new Guid("a3da046b-5e5a-4d64-9f4d-a48fe1348ce3"),
                "Configuration.UnlockAccountActionTitle",
                "Configuration.UnlockAccountActionDescription");
            unlockAccount.TargetObjectSelection.MultipleSelectionEnabled = true;
            actionGroup.Actions.Add(unlockAccount);

            // No selection settings are changed for this action, so it keeps its defaults; "user"
            // reaches it only as a constructor argument.
            AdmWebUIModifyObjectAction modifyProperties = new AdmWebUIModifyObjectAction(
                new Guid("366c3fb2-f754-450c-a27a-f8c8f4118c49"),
                "Configuration.ModifyUserActionTitle",
                "Configuration.ModifyUserActionDescription",
               "user");
            actionGroup.Actions.Add(modifyProperties);

            AdmWebUIAddGroupMemberAction addToGroup = new AdmWebUIAddGroupMemberAction(
               new Guid("84c4a750-3511-4ba7-b5b1-51884d400b16"),
               "Configuration.AddToGroupActionTitle",
               "Configuration.AddToGroupSingleUserActionDescription");
            // Group selection uses the built-in mandatory mode and accepts several groups. Member
            // selection accepts several objects and is limited to "user" by setting
            // AllowedObjectTypesEnabled together with AllowedObjectTypes.
            addToGroup.TargetGroupSelection.SelectionType = ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUITRG_BUILTIN_MANDATORY;
            addToGroup.TargetGroupSelection.MultipleSelectionEnabled = true;
            addToGroup.TargetObjectSelection.MultipleSelectionEnabled = true;
            addToGroup.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            addToGroup.TargetObjectSelection.AllowedObjectTypes = new[] { "user" };
            actionGroup.Actions.Add(addToGroup);

            // Takes a fourth string, a confirmation text, as the disable action below also does.
            // Its selection settings match the add action's line for line, so both accept the same
            // targets.
            AdmWebUIRemoveGroupMemberAction removeFromGroup = new AdmWebUIRemoveGroupMemberAction(
                new Guid("a33efd08-8780-472c-949c-185653597dd9"),
                "Configuration.RemoveFromGroupActionTitle",
                "Configuration.RemoveFromGroupSingleUserActionDescription",
                "Configuration.RemoveFromGroupActionConfirmation");
            removeFromGroup.TargetGroupSelection.SelectionType = ADM_WEBUI_TARGETGROUPSELECTION_ENUM.ADM_WEBUITRG_BUILTIN_MANDATORY;
            removeFromGroup.TargetGroupSelection.MultipleSelectionEnabled = true;
            removeFromGroup.TargetObjectSelection.MultipleSelectionEnabled = true;
            removeFromGroup.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            removeFromGroup.TargetObjectSelection.AllowedObjectTypes = new[] { "user" };
            actionGroup.Actions.Add(removeFromGroup);

            // Enable and disable share the same target rules: several objects may be selected, and
            // only "user" objects are allowed.
            AdmWebUIEnableAccountAction enableAccount = new AdmWebUIEnableAccountAction(
               new Guid("26b52701-9946-45cb-a4f9-0acce655ec9f"),
               "Configuration.EnableUserActionTitle",
               "Configuration.EnableSingleUserActionDescription");
            enableAccount.TargetObjectSelection.MultipleSelectionEnabled = true;
            enableAccount.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            enableAccount.TargetObjectSelection.AllowedObjectTypes = new[] { "user" };
            actionGroup.Actions.Add(enableAccount);

            AdmWebUIDisableAccountAction disableAccount = new AdmWebUIDisableAccountAction(
                new Guid("45f13fc8-83ed-4c2e-9938-d46f2c982a04"),
                "Configuration.DisableUserActionTitle",
                "Configuration.DisableSingleUserActionDescription",
                "Configuration.DisableUserActionConfirmation");
            disableAccount.TargetObjectSelection.MultipleSelectionEnabled = true;
            disableAccount.TargetObjectSelection.AllowedObjectTypesEnabled = true;
            disableAccount.TargetObjectSelection.AllowedObjectTypes = new[] { "user" };
            actionGroup.Actions.Add(disableAccount);

            return actionGroup;
        }

        /// <summary>
        /// Adds five home page items in a fixed order. Each one gets Enabled false after it is
        /// constructed, so all of them sit in the settings switched off.
        /// </summary>
        protected override void Init(AdmWebUIHomePageContentSettings settings)
        {
            IAdmWebUIHomePageContentItem lockedUsers = new AdmWebUIReportHomePageContentItem(WellKnownBuiltinConfigObjects.ReportGuidLockedUsers, true, null);
            // ReportArguments is reached through the concrete class, which is why the variable is
            // cast. The value 1 for param-HideDisabledAndExpired is set on the expired-passwords
            // item and on the must-change-password item, but not on the locked-users item.
            IAdmWebUIHomePageContentItem expiredPasswords = new AdmWebUIReportHomePageContentItem(WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords, true, null);
            ((AdmWebUIReportHomePageContentItem)expiredPasswords).ReportArguments.SetParameterValue("param-HideDisabledAndExpired", 1);
            // Passes string.Empty as the third argument, while the two report items above pass
            // null. The same parameter value 1 is then set on this item.
            IAdmWebUIHomePageContentItem mustChangePasswordOnNextLogin = new AdmWebUIReportHomePageContentItem(WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon, true, string.Empty);
            ((AdmWebUIReportHomePageContentItem)mustChangePasswordOnNextLogin).ReportArguments.SetParameterValue("param-HideDisabledAndExpired", 1);

            IAdmWebUIHomePageContentItem myManagedObjects = new AdmWebUIMyManagedObjectsHomePageContentItem(true, "Configuration.MyManagedObjectsPaneTitle");

            IAdmWebUIHomePageContentItem businessUnits = new AdmWebUIBusinessUnitsHomePageContentItem(true, "Configuration.BusinessUnits");

            // Enabled is assigned after construction and before the items are added, so all five
            // end up with Enabled false whatever their constructor arguments were.
            lockedUsers.Enabled = false;
            expiredPasswords.Enabled = false;
            mustChangePasswordOnNextLogin.Enabled = false;
            myManagedObjects.Enabled = false;
            businessUnits.Enabled = false;


            settings.ContentItems.Add(lockedUsers);
            settings.ContentItems.Add(expiredPasswords);
            settings.ContentItems.Add(mustChangePasswordOnNextLogin);
            settings.ContentItems.Add(myManagedObjects);
            settings.ContentItems.Add(businessUnits);
        }

        /// <summary>
        /// Sets settings.Enabled to false, yet still adds eight chart items in order: users,
        /// recently created, last password change, cannot change password, smart card logon,
        /// account expiration, logon hours, and logon computers.
        /// </summary>
        protected override void Init(AdmWebUIHomePageChartsSettings settings)
        {
            settings.Enabled = false;

            // This is the only chart that passes a title string; the others pass null. The boolean
            // argument is true only for the recently created, cannot change password, and smart
            // card logon charts.
            IAdmWebUIHomePageChartItem usersByDepartmentChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidUsers, false, "Configuration.UsersChartTitle");
            settings.Charts.Add(usersByDepartmentChart);

            IAdmWebUIHomePageChartItem recentlyCreatedUsersChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedUsers, true, null);
            settings.Charts.Add(recentlyCreatedUsersChart);

            // Sets param-Highlight to 0 through the concrete class, as with the home page report
            // items. The cast is needed because the variable is typed as the interface.
            IAdmWebUIHomePageChartItem lastPasswordChangeChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange, false, null);
            ((AdmWebUIHomePageChartItem)lastPasswordChangeChart).ReportArguments.SetParameterValue("param-Highlight", 0);
            settings.Charts.Add(lastPasswordChangeChart);


            IAdmWebUIHomePageChartItem cannotChangePasswordChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword, true, null);
            settings.Charts.Add(cannotChangePasswordChart);

            IAdmWebUIHomePageChartItem smartLogonUsersChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers, true, null);
            settings.Charts.Add(smartLogonUsersChart);

            IAdmWebUIHomePageChartItem accountExpirationChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration, false, null);
            settings.Charts.Add(accountExpirationChart);

            IAdmWebUIHomePageChartItem logonHoursUsers = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidLogonHours, false, null);
            settings.Charts.Add(logonHoursUsers);

            IAdmWebUIHomePageChartItem logonComputersChart = new AdmWebUIHomePageChartItem(WellKnownBuiltinConfigObjects.ReportGuidLogonComputers, false, null);
            settings.Charts.Add(logonComputersChart);
        }

        /// <summary>
        /// AD paths are hidden in all four places these flags cover. The browse dialog is allowed
        /// in AD search and in object selection but not in the main menu. The BU-node flag for the
        /// main-menu dialog is still set to true even though that dialog itself is off.
        /// </summary>
        protected override void Init(AdmWebUIBrowsingNavigationSettings settings)
        {
            settings.ADPathsEnabled = false;
            settings.ADPathsInMouseoverHintEnabled = false;
            settings.ADPathsInAutocompleteItemsEnabled = false;
            settings.ADPathsInObjectViewEnabled = false;

            settings.BrowseDialogEnabled = true;
            settings.BrowseDialogInADSearchEnabled = true;
            settings.BrowseDialogInSelectObjectEnabled = true;
            settings.BrowseDialogInMainMenuEnabled = false;
            settings.BrowseDialogInMainMenuDisplayADNodeEnabled = false;
            settings.BrowseDialogInMainMenuDisplayBUNodeEnabled = true;
        }

        /// <summary>
        /// Base setup runs first and the mailbox object types are added next. The filter is then
        /// switched on and assigned last, so it replaces any filter the base set.
        /// </summary>
        protected override void Init(AdmWebUIBrowsingFilterOptionsSettings settings)
        {
            base.Init(settings);
            AddMailboxObjectTypes(settings);

            settings.FilterEnabled = true;
            // An object is filtered out only when it has isCriticalSystemObject=TRUE and is either
            // a group or has sAMAccountType 805306368. For a critical group, both negations in the
            // first OR are false, so the whole AND is false. For a non-critical group, the second
            // negation in each OR is true, so the object passes.
            settings.Filter = "(&(|(!(objectCategory=group))(!(isCriticalSystemObject=TRUE)))(|(!(sAMAccountType=805306368))(!(isCriticalSystemObject=TRUE))))";
        }

        /// <summary>
        /// Base setup runs first; the mailbox object types are then added to the object type list
        /// of the forms and views settings.
        /// </summary>
        protected override void Init(AdmWebUIManagementFormsViewsSettings settings)
        {
            base.Init(settings);
            AddMailboxObjectTypesConfiguration(settings.ObjectTypes);
        }

        /// <summary>
        /// User, linked, and resource mailboxes all run their base setup and then
        /// InitDelegationFullAccessSettings. Shared mailboxes are handled differently below.
        /// </summary>
        protected override void InitUserMailboxExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            base.InitUserMailboxExchangePropertiesSettings(settings);
            InitDelegationFullAccessSettings(settings);
        }

        /// <summary>
        /// For shared mailboxes, Send As and Full Access delegation are both turned off, and both
        /// full-access sub-options are set to false. The other mailbox kinds instead get
        /// DoNotShowDefaultDelegatesEnabled set to true.
        /// </summary>
        protected override void InitSharedMailboxExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            base.InitSharedMailboxExchangePropertiesSettings(settings);

            IAdmWebUIExchangeDelegationSettings delegation = settings.Delegation;
            delegation.SendAsEnabled = false;
            delegation.FullAccessEnabled = false;

            // The explicit cast throws InvalidCastException if Delegation does not implement
            // IAdmWebUIExchangeDelegationSettings2. The same cast appears in
            // InitDelegationFullAccessSettings.
            var delegation5 = (IAdmWebUIExchangeDelegationSettings2)settings.Delegation;
            delegation5.FullAccessSettings.DoNotShowDefaultDelegatesEnabled = false;
            delegation5.FullAccessSettings.AllowControlAutoMappingFeatureEnabled = false;
        }

        protected override void InitLinkedMailboxExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            base.InitLinkedMailboxExchangePropertiesSettings(settings);
            InitDelegationFullAccessSettings(settings);
        }

        protected override void InitResourceMailboxesExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            base.InitResourceMailboxesExchangePropertiesSettings(settings);
            InitDelegationFullAccessSettings(settings);
        }

        /// <summary>
        /// Sets only DoNotShowDefaultDelegatesEnabled to true; every other full-access option keeps
        /// what the base call left. Each caller runs it after its base method, so the base cannot
        /// overwrite this value.
        /// </summary>
        private static void InitDelegationFullAccessSettings(IAdmWebUIExchangePropertiesSettings settings)
        {
            IAdmWebUIExchangeDelegationSettings2 delegation5 = (IAdmWebUIExchangeDelegationSettings2)settings.Delegation;
            delegation5.FullAccessSettings.DoNotShowDefaultDelegatesEnabled = true;
        }

    /// <summary>
    /// Returns false for exactly seven operation types and true for any other. Example:
    /// ADM_WEBUIOPTYPE_BUILTIN_CREATEUSER matches the third comparison, so the OR is true and the
    /// negation returns false, turning that operation off.
    /// </summary>
    protected override bool IsOperationEnabled(IAdmWebUIOperation operation)
        {
            return !(operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_BUILTIN_MODIFY ||
                operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_BUILTIN_CREATE ||
                operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_BUILTIN_CREATEUSER ||
                operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_BUILTIN_CREATECOM ||
                operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_WEBUI_ADDEXCHANGEMAILROUTING ||
                operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_WEBUI_ADDGROUPSENDSETTINGS ||
                operation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUIOPTYPE_WEBUI_DELGROUPSENDSETTINGS);            
        }

        /// <summary>
        /// The advanced and alphabetical lists are identical: the same six object types in the same
        /// order with the same arguments.
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateAdvancedSearchObjectTypes()
        {
            return new[]
            {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, false),
                CreateComputerSearchObjectType(true,false),
                CreateOUSearchObjectType(false, false),
                CreateResourcesSearchObjectType(true,true),
                CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }

        protected override IAdmWebUISearchObjectType[] CreateAlphabeticalSearchObjectTypes()
        {
            return new[]
            {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, false),
                CreateComputerSearchObjectType(true,false),
                CreateOUSearchObjectType(false, false),
                CreateResourcesSearchObjectType(true,true),
                CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }

        /// <summary>
        /// Differs from the two lists above only in the second argument for groups and computers,
        /// which is true here instead of false. OU and linked mailbox types get false for both
        /// arguments in all three lists.
        /// </summary>
        protected override IAdmWebUISearchObjectType[] CreateQuickSearchObjectTypes()
        {
            return new[]
            {
                CreatePeopleSearchObjectType(true, true),
                CreateGroupSearchObjectType(true, true),
                CreateComputerSearchObjectType(true,true),
                CreateOUSearchObjectType(false, false),
                CreateResourcesSearchObjectType(true,true),
                CreateLinkedMailboxesSearchObjectType(false, false)
            };
        }
        #endregion

        /// <summary>
        /// Returns true unconditionally. Which reports appear is narrowed in
        /// Init(AdmWebUIReportsSettings) rather than here.
        /// </summary>
        protected override bool IsReportsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Overviews are off while reports are on with ALLOW_SOME visibility. Scheduled reports and
        /// self-scheduling are off, and recently viewed reports and pinning are on. The report list
        /// below is grouped by topic, as its inline comments mark.
        /// </summary>
        protected override void Init(AdmWebUIReportsSettings reportSettings)
        {
            reportSettings.ShowOverviewsEnabled = false;
            reportSettings.OverviewVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUIRVM_ALLOW_ALL;
            reportSettings.ShowReportsEnabled = true;
            reportSettings.ReportsVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUIRVM_ALLOW_SOME;
            reportSettings.ShowScheduledReportsEnabled = false;
            reportSettings.SelfSchedulingOfReportsEnabled = false;
            reportSettings.ShowRecentlyViewedReportsEnabled = true;
            reportSettings.PinningOfReportsEnabled = true;

            // Each entry is a built-in report GUID constant, and the order is kept by the
            // conversion below. Adding a report to this configuration means adding its constant to
            // this array.
            Guid[] reports =
                {
                    WellKnownBuiltinConfigObjects
                        .ReportGuidGroups, // Work with a list of groups and manage them by inline actions
                    WellKnownBuiltinConfigObjects.ReportGuidDistributionGroups,
                    WellKnownBuiltinConfigObjects.ReportGuidSecurityGroups,
                    WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedGroups,
                    WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedGroups,
                    WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration, // Help w/ managing user accounts
                    WellKnownBuiltinConfigObjects.ReportGuidDisabledUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidEnabledAndNotExpiredUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidEnabledUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidExpiredUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidLockedUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidNonExpiringUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidRecentlyExpiredUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidSoonToExpireUsers,
                    WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword, // Requests about user passwords
                    WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords,
                    WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange,
                    WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon,
                    WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
                    WellKnownBuiltinConfigObjects.ReportGuidPasswordPolicies,
                    WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordLongAgo,
                    WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordRecently,
                    WellKnownBuiltinConfigObjects.ReportGuidSoonToExpirePasswords,
                    WellKnownBuiltinConfigObjects
                        .ReportGuidUsers, // Allow logon hours and logon workstations management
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
                    WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers, // Reports about card enrollment
                    WellKnownBuiltinConfigObjects.ReportGuidUserProfilePaths
                };

            // The "B" format writes each GUID as lowercase hex with hyphens inside braces, in the
            // shape {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}. SpecificReports receives one such
            // string per array entry, in the same order.
            reportSettings.SpecificReports = Array.ConvertAll(
                reports,
                g => g.ToString("B"));
        }

        /// <summary>
        /// Favorites, approvals, and service notifications are on; the basket and password
        /// self-service are off. My Menu is on with all its entries except the Web interface and
        /// password self-service entries.
        /// </summary>
        protected override void Init(AdmWebUIComponentsSettings componentsSettings)
        {
            componentsSettings.FavoritesEnabled = true;
            componentsSettings.BasketEnabled = false;
            componentsSettings.ApprovalsEnabled = true;
            componentsSettings.PasswordSelfServiceEnabled = false;
            componentsSettings.ServiceNotificationsEnabled = true;
            componentsSettings.MyMenuEnabled = true;
            componentsSettings.MyMenuWebUIEnabled = false;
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
