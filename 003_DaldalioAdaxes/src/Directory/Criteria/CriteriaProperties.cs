/*
 * Holds the names of virtual search attributes used in criteria, each beginning with
 * "adm-SearchAttr", the same text CriteriaConstants.VirtualAttributePrefix holds. Apart from
 * MnsLogonAccount, each value is the prefix followed by the constant's own name, e.g.
 * AccountDisabled is "adm-SearchAttrAccountDisabled". The constants cover account flags, mailbox
 * and Exchange settings, membership, ownership and management relations, and type attributes whose
 * names match keyword groups in CriteriaConstants.
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
    public static class
        CriteriaProperties
    {
        public const string AccountDisabled = "adm-SearchAttrAccountDisabled";
        public const string SmartCardRequired = "adm-SearchAttrSmartCardRequired";
        public const string PasswordNotRequired = "adm-SearchAttrPasswordNotRequired";
        public const string PasswordNeverExpires = "adm-SearchAttrPasswordNeverExpires";
        public const string ChangePasswordAtLogon = "adm-SearchAttrChangePasswordAtLogon";
        public const string ReversiblePasswordEncryption = "adm-SearchAttrReversiblePasswordEncryption";
        public const string MailEnabled = "adm-SearchAttrMailEnabled";
        public const string MailboxType = "adm-SearchAttrMailboxType";
        public const string HomeDirectoryRequired = "adm-SearchAttrHomeDirectoryRequired";
        public const string Lockout = "adm-SearchAttrLockout";
        /// <summary>
        /// The value spells MNS in capitals, "adm-SearchAttrMNSLogonAccount", unlike the constant
        /// name, so building the string from the identifier would not produce it.
        /// </summary>
        public const string MnsLogonAccount = "adm-SearchAttrMNSLogonAccount";
        public const string TrustedForDelegation = "adm-SearchAttrTrustedForDelegation";
        public const string ComputerType = "adm-SearchAttrComputerType";
        public const string NotDelegated = "adm-SearchAttrNotDelegated";
        public const string UseDesKeyOnly = "adm-SearchAttrUseDesKeyOnly";
        public const string DoNotRequirePreAuthentication = "adm-SearchAttrDoNotRequirePreAuthentication";
        public const string TrustedToAuthenticateForDelegation = "adm-SearchAttrTrustedToAuthenticateForDelegation";
        public const string TemporaryDuplicateAccount = "adm-SearchAttrTemporaryDuplicateAccount";
        public const string PacMustNotBeIncluded = "adm-SearchAttrPacMustNotBeIncluded";
        /// <summary>
        /// Relation attributes come in pairs of a plain name and a Direct-prefixed name, such as
        /// Members and DirectMembers or MemberOf and DirectMemberOf; each is a distinct string.
        /// </summary>
        public const string Members = "adm-SearchAttrMembers";
        public const string DirectMembers = "adm-SearchAttrDirectMembers";
        public const string MemberOf = "adm-SearchAttrMemberOf";
        public const string DirectMemberOf = "adm-SearchAttrDirectMemberOf";
        public const string Subordinates = "adm-SearchAttrSubordinates";
        public const string AllManagers = "adm-SearchAttrAllManagers";
        public const string Owners = "adm-SearchAttrOwners";
        public const string DirectOwners = "adm-SearchAttrDirectOwners";
        /// <summary>
        /// The Primary variants are separate attributes again, each with its own Direct form, so
        /// ManagedObjects, DirectManagedObjects, ManagedObjectsPrimary and
        /// DirectManagedObjectsPrimary are four names.
        /// </summary>
        public const string ManagedByPrimary = "adm-SearchAttrManagedByPrimary";
        public const string DirectManagedByPrimary = "adm-SearchAttrDirectManagedByPrimary";
        public const string ManagedObjects = "adm-SearchAttrManagedObjects";
        public const string DirectManagedObjects = "adm-SearchAttrDirectManagedObjects";
        public const string ManagedObjectsPrimary = "adm-SearchAttrManagedObjectsPrimary";
        public const string DirectManagedObjectsPrimary = "adm-SearchAttrDirectManagedObjectsPrimary";
        /// <summary>
        /// GroupType, MembershipType, ComputerType, MailboxType and DirectoryType have keyword
        /// groups with matching names in CriteriaConstants, such as GroupTypeSecurity and
        /// MembershipTypeAssigned.
        /// </summary>
        public const string GroupType = "adm-SearchAttrGroupType";
        public const string MembershipType = "adm-SearchAttrMembershipType";
        public const string ObjectType = "adm-SearchAttrObjectType";
        public const string ActiveSyncEnabled = "adm-SearchAttrActiveSyncEnabled";
        public const string LitigationHoldEnabled = "adm-SearchAttrLitigationHoldEnabled";
        public const string OwaForDevicesEnabled = "adm-SearchAttrOwaForDevicesEnabled";
        public const string RetentionHoldEnabled = "adm-SearchAttrRetentionHoldEnabled";
        public const string UnifiedMessagingEnabled = "adm-SearchAttrUnifiedMessagingEnabled";
        public const string DirectoryType = "adm-SearchAttrDirectoryType";
        public const string Guest = "adm-SearchAttrGuest";
        public const string DenyDelete = "adm-SearchAttrDenyDelete";
        public const string DenyMove = "adm-SearchAttrDenyMove";
    }
}
