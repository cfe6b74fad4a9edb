namespace Daldalio.Adaxes.Web.Common.Resources.Customizable {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Configuration {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Configuration() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Web.Common.Resources.Customizable.Configuration", typeof(Configuration).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccountSectionTitle {
            get {
                return ResourceManager.GetString("AccountSectionTitle", resourceCulture);
            }
        }
        
        internal static string ActiveDirectory {
            get {
                return ResourceManager.GetString("ActiveDirectory", resourceCulture);
            }
        }
        
        internal static string AdditionalPropertiesSectionTitle {
            get {
                return ResourceManager.GetString("AdditionalPropertiesSectionTitle", resourceCulture);
            }
        }
        
        internal static string AddressSectionTitle {
            get {
                return ResourceManager.GetString("AddressSectionTitle", resourceCulture);
            }
        }
        
        internal static string AddToGroupActionDescription {
            get {
                return ResourceManager.GetString("AddToGroupActionDescription", resourceCulture);
            }
        }
        
        internal static string AddToGroupActionTitle {
            get {
                return ResourceManager.GetString("AddToGroupActionTitle", resourceCulture);
            }
        }
        
        internal static string AddToGroupSingleUserActionDescription {
            get {
                return ResourceManager.GetString("AddToGroupSingleUserActionDescription", resourceCulture);
            }
        }
        
        internal static string BruteForceProtectionDefaultQuestion {
            get {
                return ResourceManager.GetString("BruteForceProtectionDefaultQuestion", resourceCulture);
            }
        }
        
        internal static string BusinessUnits {
            get {
                return ResourceManager.GetString("BusinessUnits", resourceCulture);
            }
        }
        
        internal static string ChangePasswordActionDescription {
            get {
                return ResourceManager.GetString("ChangePasswordActionDescription", resourceCulture);
            }
        }
        
        internal static string ChangePasswordActionTitle {
            get {
                return ResourceManager.GetString("ChangePasswordActionTitle", resourceCulture);
            }
        }
        
        internal static string ComputersChartTitle {
            get {
                return ResourceManager.GetString("ComputersChartTitle", resourceCulture);
            }
        }
        
        internal static string ComputersSearchTypeTitle {
            get {
                return ResourceManager.GetString("ComputersSearchTypeTitle", resourceCulture);
            }
        }
        
        internal static string CreateComputerActionDescription {
            get {
                return ResourceManager.GetString("CreateComputerActionDescription", resourceCulture);
            }
        }
        
        internal static string CreateComputerActionTitle {
            get {
                return ResourceManager.GetString("CreateComputerActionTitle", resourceCulture);
            }
        }
        
        internal static string CreateGroupActionDescription {
            get {
                return ResourceManager.GetString("CreateGroupActionDescription", resourceCulture);
            }
        }
        
        internal static string CreateGroupActionTitle {
            get {
                return ResourceManager.GetString("CreateGroupActionTitle", resourceCulture);
            }
        }
        
        internal static string CreateMailboxActionDescription {
            get {
                return ResourceManager.GetString("CreateMailboxActionDescription", resourceCulture);
            }
        }
        
        internal static string CreateMailboxActionTitle {
            get {
                return ResourceManager.GetString("CreateMailboxActionTitle", resourceCulture);
            }
        }
        
        internal static string CreateOrganizationalUnitActionDescription {
            get {
                return ResourceManager.GetString("CreateOrganizationalUnitActionDescription", resourceCulture);
            }
        }
        
        internal static string CreateOrganizationalUnitActionTitle {
            get {
                return ResourceManager.GetString("CreateOrganizationalUnitActionTitle", resourceCulture);
            }
        }
        
        internal static string CreateUserActionDescription {
            get {
                return ResourceManager.GetString("CreateUserActionDescription", resourceCulture);
            }
        }
        
        internal static string CreateUserActionTitle {
            get {
                return ResourceManager.GetString("CreateUserActionTitle", resourceCulture);
            }
        }
        
        internal static string DisableSingleUserActionDescription {
            get {
                return ResourceManager.GetString("DisableSingleUserActionDescription", resourceCulture);
            }
        }
        
        internal static string DisableUserActionConfirmation {
            get {
                return ResourceManager.GetString("DisableUserActionConfirmation", resourceCulture);
            }
        }
        
        internal static string DisableUserActionDescription {
            get {
                return ResourceManager.GetString("DisableUserActionDescription", resourceCulture);
            }
        }
        
        internal static string DisableUserActionTitle {
            get {
                return ResourceManager.GetString("DisableUserActionTitle", resourceCulture);
            }
        }
        
        internal static string DistributionListsSectionTitle {
            get {
                return ResourceManager.GetString("DistributionListsSectionTitle", resourceCulture);
            }
        }
        
        internal static string EnabledGuestAccountsChartTitle {
            get {
                return ResourceManager.GetString("EnabledGuestAccountsChartTitle", resourceCulture);
            }
        }
        
        internal static string EnableSingleUserActionDescription {
            get {
                return ResourceManager.GetString("EnableSingleUserActionDescription", resourceCulture);
            }
        }
        
        internal static string EnableUserActionDescription {
            get {
                return ResourceManager.GetString("EnableUserActionDescription", resourceCulture);
            }
        }
        
        internal static string EnableUserActionTitle {
            get {
                return ResourceManager.GetString("EnableUserActionTitle", resourceCulture);
            }
        }
        
        internal static string ExchangePropertiesOofSectionTitle {
            get {
                return ResourceManager.GetString("ExchangePropertiesOofSectionTitle", resourceCulture);
            }
        }
        
        internal static string ExchangePropertiesSectionTitle {
            get {
                return ResourceManager.GetString("ExchangePropertiesSectionTitle", resourceCulture);
            }
        }
        
        internal static string FooterDefaultText {
            get {
                return ResourceManager.GetString("FooterDefaultText", resourceCulture);
            }
        }
        
        internal static string GeneralSectionTitle {
            get {
                return ResourceManager.GetString("GeneralSectionTitle", resourceCulture);
            }
        }
        
        internal static string GroupsChartTitle {
            get {
                return ResourceManager.GetString("GroupsChartTitle", resourceCulture);
            }
        }
        
        internal static string GroupsSearchTypeTitle {
            get {
                return ResourceManager.GetString("GroupsSearchTypeTitle", resourceCulture);
            }
        }
        
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        internal static string JoinGroupActionDescription {
            get {
                return ResourceManager.GetString("JoinGroupActionDescription", resourceCulture);
            }
        }
        
        internal static string JoinGroupActionTitle {
            get {
                return ResourceManager.GetString("JoinGroupActionTitle", resourceCulture);
            }
        }
        
        internal static string LeaveGroupActionDescription {
            get {
                return ResourceManager.GetString("LeaveGroupActionDescription", resourceCulture);
            }
        }
        
        internal static string LeaveGroupActionTitle {
            get {
                return ResourceManager.GetString("LeaveGroupActionTitle", resourceCulture);
            }
        }
        
        internal static string LinkedMailboxesSearchTypeTitle {
            get {
                return ResourceManager.GetString("LinkedMailboxesSearchTypeTitle", resourceCulture);
            }
        }
        
        internal static string MailGroupsSectionTitle {
            get {
                return ResourceManager.GetString("MailGroupsSectionTitle", resourceCulture);
            }
        }
        
        internal static string MemberOfDistributionListsSectionTitle {
            get {
                return ResourceManager.GetString("MemberOfDistributionListsSectionTitle", resourceCulture);
            }
        }
        
        internal static string MemberOfSectionTitle {
            get {
                return ResourceManager.GetString("MemberOfSectionTitle", resourceCulture);
            }
        }
        
        internal static string MemberOfSecurityGroupsSectionTitle {
            get {
                return ResourceManager.GetString("MemberOfSecurityGroupsSectionTitle", resourceCulture);
            }
        }
        
        internal static string MembersSectionTitle {
            get {
                return ResourceManager.GetString("MembersSectionTitle", resourceCulture);
            }
        }
        
        internal static string ModifyUserActionDescription {
            get {
                return ResourceManager.GetString("ModifyUserActionDescription", resourceCulture);
            }
        }
        
        internal static string ModifyUserActionTitle {
            get {
                return ResourceManager.GetString("ModifyUserActionTitle", resourceCulture);
            }
        }
        
        internal static string MyDepartmentPaneTitle {
            get {
                return ResourceManager.GetString("MyDepartmentPaneTitle", resourceCulture);
            }
        }
        
        internal static string MyManagedObjectsPaneTitle {
            get {
                return ResourceManager.GetString("MyManagedObjectsPaneTitle", resourceCulture);
            }
        }
        
        internal static string MyPropertiesActionDescription {
            get {
                return ResourceManager.GetString("MyPropertiesActionDescription", resourceCulture);
            }
        }
        
        internal static string MyPropertiesActionTitle {
            get {
                return ResourceManager.GetString("MyPropertiesActionTitle", resourceCulture);
            }
        }
        
        internal static string MyTeamPaneTitle {
            get {
                return ResourceManager.GetString("MyTeamPaneTitle", resourceCulture);
            }
        }
        
        internal static string NameEmailDescriptionSectionTitle {
            get {
                return ResourceManager.GetString("NameEmailDescriptionSectionTitle", resourceCulture);
            }
        }
        
        internal static string ObjectCreationActionGroupTitle {
            get {
                return ResourceManager.GetString("ObjectCreationActionGroupTitle", resourceCulture);
            }
        }
        
        internal static string Office365SectionTitle {
            get {
                return ResourceManager.GetString("Office365SectionTitle", resourceCulture);
            }
        }
        
        internal static string OperationSystemSectionTitle {
            get {
                return ResourceManager.GetString("OperationSystemSectionTitle", resourceCulture);
            }
        }
        
        internal static string OrganizationalUnitsSearchTypeTitle {
            get {
                return ResourceManager.GetString("OrganizationalUnitsSearchTypeTitle", resourceCulture);
            }
        }
        
        internal static string OrganizationSectionTitle {
            get {
                return ResourceManager.GetString("OrganizationSectionTitle", resourceCulture);
            }
        }
        
        internal static string OtherSectionTitle {
            get {
                return ResourceManager.GetString("OtherSectionTitle", resourceCulture);
            }
        }
        
        internal static string PeopleSearchTypeTitle {
            get {
                return ResourceManager.GetString("PeopleSearchTypeTitle", resourceCulture);
            }
        }
        
        internal static string PersonalInfoSectionTitle {
            get {
                return ResourceManager.GetString("PersonalInfoSectionTitle", resourceCulture);
            }
        }
        
        internal static string ProfileSectionTitle {
            get {
                return ResourceManager.GetString("ProfileSectionTitle", resourceCulture);
            }
        }
        
        internal static string RecentlyCreatedReportTitle {
            get {
                return ResourceManager.GetString("RecentlyCreatedReportTitle", resourceCulture);
            }
        }
        
        internal static string RecentlyDeletedReportTitle {
            get {
                return ResourceManager.GetString("RecentlyDeletedReportTitle", resourceCulture);
            }
        }
        
        internal static string RelatedPropertiesSectionTitle {
            get {
                return ResourceManager.GetString("RelatedPropertiesSectionTitle", resourceCulture);
            }
        }
        
        internal static string RemoveFromGroupActionConfirmation {
            get {
                return ResourceManager.GetString("RemoveFromGroupActionConfirmation", resourceCulture);
            }
        }
        
        internal static string RemoveFromGroupActionDescription {
            get {
                return ResourceManager.GetString("RemoveFromGroupActionDescription", resourceCulture);
            }
        }
        
        internal static string RemoveFromGroupActionTitle {
            get {
                return ResourceManager.GetString("RemoveFromGroupActionTitle", resourceCulture);
            }
        }
        
        internal static string RemoveFromGroupSingleUserActionDescription {
            get {
                return ResourceManager.GetString("RemoveFromGroupSingleUserActionDescription", resourceCulture);
            }
        }
        
        internal static string RenameSectionTitle {
            get {
                return ResourceManager.GetString("RenameSectionTitle", resourceCulture);
            }
        }
        
        internal static string ResetPasswordActionDescription {
            get {
                return ResourceManager.GetString("ResetPasswordActionDescription", resourceCulture);
            }
        }
        
        internal static string ResetPasswordActionTitle {
            get {
                return ResourceManager.GetString("ResetPasswordActionTitle", resourceCulture);
            }
        }
        
        internal static string ResetPasswordSingleUserActionDescription {
            get {
                return ResourceManager.GetString("ResetPasswordSingleUserActionDescription", resourceCulture);
            }
        }
        
        internal static string ResourcesSearchTypeConfiguratorTitle {
            get {
                return ResourceManager.GetString("ResourcesSearchTypeConfiguratorTitle", resourceCulture);
            }
        }
        
        internal static string ResourcesSearchTypeTitle {
            get {
                return ResourceManager.GetString("ResourcesSearchTypeTitle", resourceCulture);
            }
        }
        
        internal static string ResourcesSearchTypeTooltip {
            get {
                return ResourceManager.GetString("ResourcesSearchTypeTooltip", resourceCulture);
            }
        }
        
        internal static string SecurityGroupsSectionTitle {
            get {
                return ResourceManager.GetString("SecurityGroupsSectionTitle", resourceCulture);
            }
        }
        
        internal static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        internal static string TelephonesSectionTitle {
            get {
                return ResourceManager.GetString("TelephonesSectionTitle", resourceCulture);
            }
        }
        
        internal static string UnlockAccountActionDescription {
            get {
                return ResourceManager.GetString("UnlockAccountActionDescription", resourceCulture);
            }
        }
        
        internal static string UnlockAccountActionTitle {
            get {
                return ResourceManager.GetString("UnlockAccountActionTitle", resourceCulture);
            }
        }
        
        internal static string UserManagementActionGroupTitle {
            get {
                return ResourceManager.GetString("UserManagementActionGroupTitle", resourceCulture);
            }
        }
        
        internal static string UsersChartTitle {
            get {
                return ResourceManager.GetString("UsersChartTitle", resourceCulture);
            }
        }
        
        internal static string ViewMembershipActionDescription {
            get {
                return ResourceManager.GetString("ViewMembershipActionDescription", resourceCulture);
            }
        }
        
        internal static string ViewMembershipActionTitle {
            get {
                return ResourceManager.GetString("ViewMembershipActionTitle", resourceCulture);
            }
        }
    }
}
