using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Some well known LDAP filters
    /// </summary>
    public static class WellKnownLdapFilters
    {
        /// <summary>
        /// Initialized from constants, which are compile-time values, so declaring them after the
        /// dictionary is fine.
        /// </summary>
        private static Dictionary<string, string> filterCollection = new Dictionary<string, string>
        {
            {TrusteeFilterName, TrusteeFilter},
            {MailBoxMailEnabledUserFilterName, MailBoxMailEnabledUserFilter},
            {MailRecipientsFilterName, MailRecipientsFilter },
            {PersonMailRecipientMailEnabledFilterName, PersonMailRecipientMailEnabledFilter},
            {AllUserAccountsFilterName, AllUserAccountsFilter},
            {MailRecipientsO365FilterName, MailRecipientsO365Filter },
            {AllPersonsFilterName, AllPersonsFilter}
        };

        public const string TrusteeFilterName = "trustee";

        public const string MailBoxMailEnabledUserFilterName = "mailboxmailenableduser";

        public const string AllUserAccountsFilterName = "alluseraccounts";

        public const string MailRecipientsFilterName = "mailrecipientsinexchange";

        public const string MailRecipientsO365FilterName = "o365mailrecipientsinexchange";

        /// <summary>
        /// Changing these name strings breaks any stored settings or URLs that look filters up by
        /// name.
        /// </summary>
        public const string PersonMailRecipientMailEnabledFilterName = "personmailrecipientmailenabledfiltername";

        public const string AllPersonsFilterName = "allpersonsfiltername";

        /// <summary>
        /// All trustees filter.
        /// Filter for accounts with sAMAccountType == 805306368
        /// and security-enabled groups.
        /// </summary>
        public const string TrusteeFilter = "(|(sAMAccountType=805306368)(&(objectCategory=group)(groupType:1.2.840.113556.1.4.803:=2147483648)))";

        /// <summary>
        /// MailBox enabled user filter. Could be used only if exchange installed.
        /// </summary>
        public const string MailBoxMailEnabledUserFilter = "(&(objectClass=user)(mail=*)(|(!(msExchUserAccountControl=2))(msExchRecipientTypeDetails=2))(mailNickname=*))";

        /// <summary>
        /// All user accounts.
        /// </summary>
        public const string AllUserAccountsFilter = "(sAMAccountType=805306368)";

        /// <summary>
        /// All mail recipients. Could be used only if exchange installed.
        /// </summary>
        public const string MailRecipientsFilter =
            "(&(|(objectCategory=group)(objectCategory=person)(objectCategory=msExchDynamicDistributionList))(|(!(msExchUserAccountControl=2))(msExchRecipientTypeDetails=4)(msExchRecipientTypeDetails=2))(mail=*)(mailNickname=*))";

        /// <summary>
        /// All O365 mail recipients.
        /// </summary>
        public const string MailRecipientsO365Filter =
            "(|(&(|(objectCategory=group)(objectCategory=contact))(mail=*))(&(objectClass=user)(objectCategory=person)))";

        /// <summary>
        /// Person mail recipient mail enabled filter. Could be used only if exchange installed.
        /// </summary>
        public const string PersonMailRecipientMailEnabledFilter =
            "(&(objectCategory=person)(mail=*)(|(!(msExchUserAccountControl=2))(msExchRecipientTypeDetails=4)(msExchRecipientTypeDetails=2))(mailNickname=*))";

        /// <summary>
        /// All persons filter.
        /// </summary>
        public const string AllPersonsFilter = "(objectCategory=person)";

        /// <summary>
        /// Lookup is case-sensitive; an unknown name returns null, and a null name throws
        /// ArgumentNullException.
        /// </summary>
        public static string GetFilterByName(string filterName)
        {
            string filter;
            filterCollection.TryGetValue(filterName, out filter);
            return filter;
        }
    }
}
