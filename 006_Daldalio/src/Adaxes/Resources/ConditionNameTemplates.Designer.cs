namespace Daldalio.Adaxes.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConditionNameTemplates {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConditionNameTemplates() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Resources.ConditionNameTemplates", typeof(ConditionNameTemplates).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AccountOptionsAccountDisabled {
            get {
                return ResourceManager.GetString("AccountOptionsAccountDisabled", resourceCulture);
            }
        }

        internal static string AccountOptionsCannotChangePassword {
            get {
                return ResourceManager.GetString("AccountOptionsCannotChangePassword", resourceCulture);
            }
        }

        internal static string AccountOptionsConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("AccountOptionsConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string AccountOptionsDontRequireKerberos {
            get {
                return ResourceManager.GetString("AccountOptionsDontRequireKerberos", resourceCulture);
            }
        }

        internal static string AccountOptionsMustChangePassword {
            get {
                return ResourceManager.GetString("AccountOptionsMustChangePassword", resourceCulture);
            }
        }

        internal static string AccountOptionsNoPasswordRequired {
            get {
                return ResourceManager.GetString("AccountOptionsNoPasswordRequired", resourceCulture);
            }
        }

        internal static string AccountOptionsPasswordNeverExpires {
            get {
                return ResourceManager.GetString("AccountOptionsPasswordNeverExpires", resourceCulture);
            }
        }

        internal static string AccountOptionsReversibleEncryption {
            get {
                return ResourceManager.GetString("AccountOptionsReversibleEncryption", resourceCulture);
            }
        }

        internal static string AccountOptionsSensitiveAccount {
            get {
                return ResourceManager.GetString("AccountOptionsSensitiveAccount", resourceCulture);
            }
        }

        internal static string AccountOptionsSmartCardRequired {
            get {
                return ResourceManager.GetString("AccountOptionsSmartCardRequired", resourceCulture);
            }
        }

        internal static string AccountOptionsUseDesEncryption {
            get {
                return ResourceManager.GetString("AccountOptionsUseDesEncryption", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionAccount {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionAccount", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDay {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDay", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDayAgo {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDayAgo", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDaysAgoTemplate {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDaysAgoTemplate", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDaysTemplate {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDaysTemplate", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDescrTemplate {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDescrTemplate", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDescrWithoutPeriodOperatorTemplate {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDescrWithoutPeriodOperatorTemplate", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionDescrWithPeriodTemplate {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionDescrWithPeriodTemplate", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionExpired {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionExpired", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionHasExpired {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionHasExpired", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionHasNotExpired {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionHasNotExpired", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionLessThan {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionLessThan", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionMoreThan {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionMoreThan", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionNeverExpires {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionNeverExpires", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionNotNeverExpires {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionNotNeverExpires", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionPassword {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionPassword", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string AccountPwdExpirationConditionWillExpire {
            get {
                return ResourceManager.GetString("AccountPwdExpirationConditionWillExpire", resourceCulture);
            }
        }

        internal static string AccountStatusConditionDescriptionDisabled {
            get {
                return ResourceManager.GetString("AccountStatusConditionDescriptionDisabled", resourceCulture);
            }
        }

        internal static string AccountStatusConditionDescriptionEnabled {
            get {
                return ResourceManager.GetString("AccountStatusConditionDescriptionEnabled", resourceCulture);
            }
        }

        internal static string AccountStatusConditionDescriptionLocked {
            get {
                return ResourceManager.GetString("AccountStatusConditionDescriptionLocked", resourceCulture);
            }
        }

        internal static string AccountStatusConditionDescriptionNotLocked {
            get {
                return ResourceManager.GetString("AccountStatusConditionDescriptionNotLocked", resourceCulture);
            }
        }

        internal static string AccountStatusConditionDescriptionUnknownStatus {
            get {
                return ResourceManager.GetString("AccountStatusConditionDescriptionUnknownStatus", resourceCulture);
            }
        }

        internal static string AccountStatusConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("AccountStatusConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string AttributeChangedConditionDescriptionNoAttrNameTemplate {
            get {
                return ResourceManager.GetString("AttributeChangedConditionDescriptionNoAttrNameTemplate", resourceCulture);
            }
        }

        internal static string AttributeChangedConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("AttributeChangedConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string AttributeChangedConditionHasChanged {
            get {
                return ResourceManager.GetString("AttributeChangedConditionHasChanged", resourceCulture);
            }
        }

        internal static string AttributeChangedConditionHasNotChanged {
            get {
                return ResourceManager.GetString("AttributeChangedConditionHasNotChanged", resourceCulture);
            }
        }

        internal static string AttributeChangedConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("AttributeChangedConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string AttributeOperatorValueConditionDescriptionNoAttrNameNoValueTemplate {
            get {
                return ResourceManager.GetString("AttributeOperatorValueConditionDescriptionNoAttrNameNoValueTemplate", resourceCulture);
            }
        }

        internal static string AttributeOperatorValueConditionDescriptionNoAttrNameTemplate {
            get {
                return ResourceManager.GetString("AttributeOperatorValueConditionDescriptionNoAttrNameTemplate", resourceCulture);
            }
        }

        internal static string AttributeOperatorValueConditionDescriptionNoValueTemplate {
            get {
                return ResourceManager.GetString("AttributeOperatorValueConditionDescriptionNoValueTemplate", resourceCulture);
            }
        }

        internal static string AttributeOperatorValueConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("AttributeOperatorValueConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string AttributeOperatorValueConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("AttributeOperatorValueConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string BusinessUnitConditionDescriptionIsMember {
            get {
                return ResourceManager.GetString("BusinessUnitConditionDescriptionIsMember", resourceCulture);
            }
        }

        internal static string BusinessUnitConditionDescriptionIsNotMember {
            get {
                return ResourceManager.GetString("BusinessUnitConditionDescriptionIsNotMember", resourceCulture);
            }
        }

        internal static string BusinessUnitConditionDescriptionUnknownOperator {
            get {
                return ResourceManager.GetString("BusinessUnitConditionDescriptionUnknownOperator", resourceCulture);
            }
        }

        internal static string BusinessUnitMembershipConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("BusinessUnitMembershipConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string BusinessUnitMembershipConditionDescriptionWithObjectNameTemplate {
            get {
                return ResourceManager.GetString("BusinessUnitMembershipConditionDescriptionWithObjectNameTemplate", resourceCulture);
            }
        }

        internal static string BusinessUnitMembershipConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("BusinessUnitMembershipConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameContain {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameContain", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameEmpty {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameEmpty", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameEndWith {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameEndWith", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameEqual {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameEqual", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameGreaterOrEqual {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameGreaterOrEqual", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameIsAfter {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameIsAfter", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameIsBefore {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameIsBefore", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameLessOrEqual {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameLessOrEqual", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameMatchRegExp {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameMatchRegExp", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameNotContain {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameNotContain", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameNotEmpty {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameNotEmpty", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameNotEndWith {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameNotEndWith", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameNotEqual {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameNotEqual", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameNotMatchRegExp {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameNotMatchRegExp", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameNotStartWith {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameNotStartWith", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameStartWith {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameStartWith", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameUnknown {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameUnknown", resourceCulture);
            }
        }

        internal static string ComparisonOperatorNameUnknownRelation {
            get {
                return ResourceManager.GetString("ComparisonOperatorNameUnknownRelation", resourceCulture);
            }
        }

        internal static string ConditionDescriptionIs {
            get {
                return ResourceManager.GetString("ConditionDescriptionIs", resourceCulture);
            }
        }

        internal static string ConditionDescriptionIsNot {
            get {
                return ResourceManager.GetString("ConditionDescriptionIsNot", resourceCulture);
            }
        }

        internal static string ConditionDescriptionIsNotUnder {
            get {
                return ResourceManager.GetString("ConditionDescriptionIsNotUnder", resourceCulture);
            }
        }

        internal static string ConditionDescriptionIsUnder {
            get {
                return ResourceManager.GetString("ConditionDescriptionIsUnder", resourceCulture);
            }
        }

        internal static string DestinationLocationConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("DestinationLocationConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string DestinationLocationConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("DestinationLocationConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string DirectoryTypeConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("DirectoryTypeConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string DirectoryTypeConditionOnPremises {
            get {
                return ResourceManager.GetString("DirectoryTypeConditionOnPremises", resourceCulture);
            }
        }

        internal static string DirectoryTypeConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("DirectoryTypeConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string ErrorCheckO365LicenseConditionNoTenantCredentialsTemplate {
            get {
                return ResourceManager.GetString("ErrorCheckO365LicenseConditionNoTenantCredentialsTemplate", resourceCulture);
            }
        }

        internal static string ErrorConditionTypeNotSupportedTemplate {
            get {
                return ResourceManager.GetString("ErrorConditionTypeNotSupportedTemplate", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionIsDirectMember {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionIsDirectMember", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionIsMember {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionIsMember", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionIsNotDirectMember {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionIsNotDirectMember", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionIsNotMember {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionIsNotMember", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionNoGroupTemplate {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionNoGroupTemplate", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionNoGroupWithObjectNameTemplate {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionNoGroupWithObjectNameTemplate", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionUnknownOperator {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionUnknownOperator", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionDescriptionWithObjectNameTemplate {
            get {
                return ResourceManager.GetString("GroupMembershipConditionDescriptionWithObjectNameTemplate", resourceCulture);
            }
        }

        internal static string GroupMembershipConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("GroupMembershipConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string HasAccountInM365 {
            get {
                return ResourceManager.GetString("HasAccountInM365", resourceCulture);
            }
        }

        internal static string HasAccountInM365Template {
            get {
                return ResourceManager.GetString("HasAccountInM365Template", resourceCulture);
            }
        }

        internal static string HasM365AccountConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("HasM365AccountConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string HasNotAccountInM365 {
            get {
                return ResourceManager.GetString("HasNotAccountInM365", resourceCulture);
            }
        }

        internal static string HasNotAccountInM365Template {
            get {
                return ResourceManager.GetString("HasNotAccountInM365Template", resourceCulture);
            }
        }

        internal static string InactiveAccountConditionLessThanWeekDescr {
            get {
                return ResourceManager.GetString("InactiveAccountConditionLessThanWeekDescr", resourceCulture);
            }
        }

        internal static string InactiveAccountConditionLessThanWeeksDescrTemplate {
            get {
                return ResourceManager.GetString("InactiveAccountConditionLessThanWeeksDescrTemplate", resourceCulture);
            }
        }

        internal static string InactiveAccountConditionMoreThanWeekDescr {
            get {
                return ResourceManager.GetString("InactiveAccountConditionMoreThanWeekDescr", resourceCulture);
            }
        }

        internal static string InactiveAccountConditionMoreThanWeeksDescrTemplate {
            get {
                return ResourceManager.GetString("InactiveAccountConditionMoreThanWeeksDescrTemplate", resourceCulture);
            }
        }

        internal static string InactiveAccountConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("InactiveAccountConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionInContainerOne {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionInContainerOne", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionInContainerSubTree {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionInContainerSubTree", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionNoContainerTemplate {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionNoContainerTemplate", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionNoContainerWithObjectNameTemplate {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionNoContainerWithObjectNameTemplate", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionNotInContainerOne {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionNotInContainerOne", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionNotInContainerSubTree {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionNotInContainerSubTree", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionUnknownOperator {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionUnknownOperator", resourceCulture);
            }
        }

        internal static string LocationConditionDescriptionWithObjectNameTemplate {
            get {
                return ResourceManager.GetString("LocationConditionDescriptionWithObjectNameTemplate", resourceCulture);
            }
        }

        internal static string LocationConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("LocationConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string LogicalOperatorAnd {
            get {
                return ResourceManager.GetString("LogicalOperatorAnd", resourceCulture);
            }
        }

        internal static string LogicalOperatorNot {
            get {
                return ResourceManager.GetString("LogicalOperatorNot", resourceCulture);
            }
        }

        internal static string LogicalOperatorOr {
            get {
                return ResourceManager.GetString("LogicalOperatorOr", resourceCulture);
            }
        }

        internal static string MailboxEnabledConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("MailboxEnabledConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string MailboxIsEnabledConditionDescription {
            get {
                return ResourceManager.GetString("MailboxIsEnabledConditionDescription", resourceCulture);
            }
        }

        internal static string MailboxIsEnabledConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MailboxIsEnabledConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MailboxIsNotEnabledConditionDescription {
            get {
                return ResourceManager.GetString("MailboxIsNotEnabledConditionDescription", resourceCulture);
            }
        }

        internal static string MailboxIsNotEnabledConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MailboxIsNotEnabledConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MailEnabledConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("MailEnabledConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string MailEnabledIsConditionDescription {
            get {
                return ResourceManager.GetString("MailEnabledIsConditionDescription", resourceCulture);
            }
        }

        internal static string MailEnabledIsConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MailEnabledIsConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MailEnabledIsNotConditionDescription {
            get {
                return ResourceManager.GetString("MailEnabledIsNotConditionDescription", resourceCulture);
            }
        }

        internal static string MailEnabledIsNotConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MailEnabledIsNotConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MemberAttributeOperatorValueConditionDescriptionNoAttrNameNoValueTemplate {
            get {
                return ResourceManager.GetString("MemberAttributeOperatorValueConditionDescriptionNoAttrNameNoValueTemplate", resourceCulture);
            }
        }

        internal static string MemberAttributeOperatorValueConditionDescriptionNoAttrNameTemplate {
            get {
                return ResourceManager.GetString("MemberAttributeOperatorValueConditionDescriptionNoAttrNameTemplate", resourceCulture);
            }
        }

        internal static string MemberAttributeOperatorValueConditionDescriptionNoValueTemplate {
            get {
                return ResourceManager.GetString("MemberAttributeOperatorValueConditionDescriptionNoValueTemplate", resourceCulture);
            }
        }

        internal static string MemberAttributeOperatorValueConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MemberAttributeOperatorValueConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MemberAttributeOperatorValueConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("MemberAttributeOperatorValueConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string MemberBusinessUnitMembershipConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MemberBusinessUnitMembershipConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MemberBusinessUnitMembershipConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("MemberBusinessUnitMembershipConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string MemberGroupMembershipConditionDescriptionNoGroupTemplate {
            get {
                return ResourceManager.GetString("MemberGroupMembershipConditionDescriptionNoGroupTemplate", resourceCulture);
            }
        }

        internal static string MemberGroupMembershipConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MemberGroupMembershipConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MemberGroupMembershipConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("MemberGroupMembershipConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string MemberSpecificObjectConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("MemberSpecificObjectConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string MemberSpecificObjectConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("MemberSpecificObjectConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string O365LicenseConditionForTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionForTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionIsLicensedNoName {
            get {
                return ResourceManager.GetString("O365LicenseConditionIsLicensedNoName", resourceCulture);
            }
        }

        internal static string O365LicenseConditionIsLicensedWithNameTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionIsLicensedWithNameTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionIsNotLicensedNoName {
            get {
                return ResourceManager.GetString("O365LicenseConditionIsNotLicensedNoName", resourceCulture);
            }
        }

        internal static string O365LicenseConditionIsNotLicensedWithNameTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionIsNotLicensedWithNameTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionLicenseIsAssignedTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionLicenseIsAssignedTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionLicenseIsNotAssignedTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionLicenseIsNotAssignedTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionLicensesAreAssignedTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionLicensesAreAssignedTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionLicensesAreNotAssignedTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionLicensesAreNotAssignedTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionServiceIsDisabledTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionServiceIsDisabledTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionServiceIsEnabledTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionServiceIsEnabledTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionServicesAreDisabledTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionServicesAreDisabledTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionServicesAreEnabledTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionServicesAreEnabledTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionSpecificLicensesTemplate {
            get {
                return ResourceManager.GetString("O365LicenseConditionSpecificLicensesTemplate", resourceCulture);
            }
        }

        internal static string O365LicenseConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("O365LicenseConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string ObjectExistsConditionDescriptionDoesntExist {
            get {
                return ResourceManager.GetString("ObjectExistsConditionDescriptionDoesntExist", resourceCulture);
            }
        }

        internal static string ObjectExistsConditionDescriptionExists {
            get {
                return ResourceManager.GetString("ObjectExistsConditionDescriptionExists", resourceCulture);
            }
        }

        internal static string ObjectExistsConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("ObjectExistsConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string ObjectExistsConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("ObjectExistsConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string OperationResultConditionExpectedResultFailed {
            get {
                return ResourceManager.GetString("OperationResultConditionExpectedResultFailed", resourceCulture);
            }
        }

        internal static string OperationResultConditionExpectedResultSucceeded {
            get {
                return ResourceManager.GetString("OperationResultConditionExpectedResultSucceeded", resourceCulture);
            }
        }

        internal static string OperationResultConditionExpectedResultSuspended {
            get {
                return ResourceManager.GetString("OperationResultConditionExpectedResultSuspended", resourceCulture);
            }
        }

        internal static string OperationResultConditionExpectedResultUnknown {
            get {
                return ResourceManager.GetString("OperationResultConditionExpectedResultUnknown", resourceCulture);
            }
        }

        internal static string OperationResultConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("OperationResultConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string ParameterOperatorValueConditionDescriptionCheckListTemplate {
            get {
                return ResourceManager.GetString("ParameterOperatorValueConditionDescriptionCheckListTemplate", resourceCulture);
            }
        }

        internal static string ParameterOperatorValueConditionDescriptionNoValueTemplate {
            get {
                return ResourceManager.GetString("ParameterOperatorValueConditionDescriptionNoValueTemplate", resourceCulture);
            }
        }

        internal static string ParameterOperatorValueConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("ParameterOperatorValueConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string ParameterOperatorValueConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("ParameterOperatorValueConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string ScriptConditionDescriptionNoScriptName {
            get {
                return ResourceManager.GetString("ScriptConditionDescriptionNoScriptName", resourceCulture);
            }
        }

        internal static string ScriptConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("ScriptConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string ScriptConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("ScriptConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string SpecificObjectConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("SpecificObjectConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string SpecificObjectConditionNoObject {
            get {
                return ResourceManager.GetString("SpecificObjectConditionNoObject", resourceCulture);
            }
        }

        internal static string SpecificObjectConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("SpecificObjectConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string TrusteeBusinessUnitConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("TrusteeBusinessUnitConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string TrusteeBusinessUnitConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("TrusteeBusinessUnitConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionIsDirectMember {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionIsDirectMember", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionIsMember {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionIsMember", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionIsNotDirectMember {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionIsNotDirectMember", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionIsNotMember {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionIsNotMember", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionNoGroupTemplate {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionNoGroupTemplate", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionDescriptionUnknownOperator {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionDescriptionUnknownOperator", resourceCulture);
            }
        }

        internal static string TrusteeMembershipConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("TrusteeMembershipConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string TrusteeOwnerConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("TrusteeOwnerConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string TrusteeOwnerConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("TrusteeOwnerConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string TrusteeRoleConditionDescriptionIsAssigned {
            get {
                return ResourceManager.GetString("TrusteeRoleConditionDescriptionIsAssigned", resourceCulture);
            }
        }

        internal static string TrusteeRoleConditionDescriptionIsNotAssigned {
            get {
                return ResourceManager.GetString("TrusteeRoleConditionDescriptionIsNotAssigned", resourceCulture);
            }
        }

        internal static string TrusteeRoleConditionDescriptionNoRoleTemplate {
            get {
                return ResourceManager.GetString("TrusteeRoleConditionDescriptionNoRoleTemplate", resourceCulture);
            }
        }

        internal static string TrusteeRoleConditionDescriptionTemplate {
            get {
                return ResourceManager.GetString("TrusteeRoleConditionDescriptionTemplate", resourceCulture);
            }
        }

        internal static string TrusteeRoleConditionDescriptionUnknownAssignment {
            get {
                return ResourceManager.GetString("TrusteeRoleConditionDescriptionUnknownAssignment", resourceCulture);
            }
        }

        internal static string TrusteeRoleConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("TrusteeRoleConditionWhatIsChecked", resourceCulture);
            }
        }

        internal static string TrusteeUserConditionDescriptionNoUserTemplate {
            get {
                return ResourceManager.GetString("TrusteeUserConditionDescriptionNoUserTemplate", resourceCulture);
            }
        }

        internal static string TrusteeUserConditionDescriptionUnknownOperator {
            get {
                return ResourceManager.GetString("TrusteeUserConditionDescriptionUnknownOperator", resourceCulture);
            }
        }

        internal static string TrusteeUserConditionWhatIsChecked {
            get {
                return ResourceManager.GetString("TrusteeUserConditionWhatIsChecked", resourceCulture);
            }
        }
    }
}
