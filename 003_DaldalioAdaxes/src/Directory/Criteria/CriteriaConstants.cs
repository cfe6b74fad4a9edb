/*
 * Holds the string values used in search criteria: the all-types wildcard "*", the virtual
 * attribute prefix, and keywords for mailbox, group, membership, computer and directory types. All
 * keywords are lower case and some contain spaces or hyphens, so they must be written exactly,
 * including the space in "local user".
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
    public static class
        CriteriaConstants
    {
        public const string AllTypes = "*";
        /// <summary>
        /// Every CriteriaProperties constant starts with this prefix, e.g. "adm-SearchAttrLockout".
        /// </summary>
        public const string VirtualAttributePrefix = "adm-SearchAttr";

        public const string MailboxTypeAny = "any";
        public const string MailboxTypeNone = "none";

        public const string MailboxTypeUser = "user";
        public const string MailboxTypeShared = "shared";

        public const string MailboxTypeRemoteUser = "remote user";
        public const string MailboxTypeRemoteShared = "remote shared";

        /// <summary>
        /// Local and remote mailbox types combine with user or shared the same way, e.g. "remote" +
        /// " " + "shared" gives "remote shared".
        /// </summary>
        public const string MailboxTypeLocalUser = "local user";
        public const string MailboxTypeLocalShared = "local shared";

        public const string MailboxTypeRemote = "remote";
        public const string MailboxTypeLocal = "local";

        public const string GroupTypeSecurity = "security";
        public const string GroupTypeDistribution = "distribution";
        public const string GroupTypeMicrosoft365 = "microsoft 365";
        public const string GroupTypeSystem = "system";

        /// <summary>
        /// Combined group types join a scope word and a kind word with one space: "local" + " " +
        /// "security" gives "local security".
        /// </summary>
        public const string GroupTypeLocalSecurity = "local security";
        public const string GroupTypeLocalDistribution = "local distribution";
        public const string GroupTypeGlobalSecurity = "global security";
        public const string GroupTypeGlobalDistribution = "global distribution";
        public const string GroupTypeUniversalSecurity = "universal security";
        public const string GroupTypeUniversalDistribution = "universal distribution";

        /// <summary>
        /// The value "local" is shared by GroupTypeLocal and MailboxTypeLocal, so the string alone
        /// does not tell which category it belongs to.
        /// </summary>
        public const string GroupTypeLocal = "local";
        public const string GroupTypeGlobal = "global";
        public const string GroupTypeUniversal = "universal";

        public const string GroupTypeMailEnabled = "mail-enabled";
        public const string GroupTypeMailEnabledSecurity = "mail-enabled security";
        public const string GroupTypeMailEnabledDistribution = "mail-enabled distribution";

        public const string MembershipTypeAssigned = "assigned";
        public const string MembershipTypeRuleBased = "rule-based";

        public const string ComputerTypeServer = "server";
        public const string ComputerTypeWorkstation = "workstation";
        public const string ComputerTypeDc = "dc";
        public const string ComputerTypeRoDc = "rodc";

        public const string DirectoryTypeOnPremises = "on-premises";
        public const string DirectoryTypeAzure = "azure";
    }
}
