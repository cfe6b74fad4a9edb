namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    /// <summary>
    ///   Contains names of predefined Adaxes reports
    /// </summary>
    public static class ReportsNames
    {
        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string allUsers = "30E00DC3-F996-487E-8776-BB6A6AB3ED5E";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string recentlyCreatedUsers = "72DBCACC-DABE-43EF-A1AC-C8C258391306";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string recentlyModifiedUsers = "07A63F9C-FB9B-4574-A17C-6DC0306B922C";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string usersWithoutManagers = "9D8C9256-066C-4030-96B3-715E7587477D";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string managerBasedUsers = "075F6421-DC6F-4AAA-A93E-96F520F5BD98";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string recentlyLoggedOnUsers = "CE48FFF6-C162-4A13-93C0-72A6F7DE5C81";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string usersNeverLoggedOn = "C86B5EAF-81B7-4830-91DE-9DD6491A09DD";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string userAccountStatus = "48FFCF8F-345C-414E-B07D-65C394419653,2304E928-194B-4870-9523-31BB72427657";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string lockedOutUsers = "28CEEBB6-E79A-43A2-BB77-19BAB7657BA3";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string accountExpiredUsers = "9883AAFA-B79A-47FB-ABDD-13B811EE9668";
        
        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string recentlyAccountExpiredUsers = "DA7EA45D-D998-49BA-8F14-68560E694598";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string inactiveUsers = "6AEF9105-F28F-4957-8EC1-E1D4CB923935";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string soonToExpireUserAccounts = "F0FE5CA8-87E0-4857-8C02-BCB0DE8F3738";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string accountNeverExpiryUsers = "2F1EEBA9-D6F8-4C6F-A605-0CA3F4E2831F";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string usersWhoCannotChangeTheirPassword = "E5F9D739-F9A4-47E7-9592-1A67B0C651A0";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string usersWhosePasswordNeverExpires = "49A8242C-3F6B-403B-8FD0-FAAA81D91CC2";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string passwordExpiredUsers = "FD44352C-BC19-44F7-AAC4-D1039BCD8959";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string soonToExpireUserPasswords = "8F67088B-CED9-4C22-A58A-60B3EDE824CB";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string passwordChangedUsers = "2FE80FAF-F39D-4054-BC22-1046F2F21EFC";

        /// <summary>
        ///   Contains the names of predefined Adaxes user reports.
        /// </summary>
        public const string passwordUnchangedUsers = "D802425E-5AEF-4F72-A854-220984ECFE54";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string allGroups = "C5C5CA3F-83F2-4BF7-AB0C-6C3CC287FDBF";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string groupsWithoutMembers = "E2532653-EAF6-4F59-9593-D302626A7575";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string groupMembers = "9726BEBC-5E6D-4FCB-8271-FEBC2A6ABDF7";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string managedGroups = "8A48B5C2-4225-4B17-B651-C7FF0C61DE1A";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string unmanagedGroups = "611F39EA-1D7C-475B-8DCA-7E4BC85BBF61";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string recentlyCreatedGroups = "8A0C2C09-3306-4AD9-8F37-6FEA368D7378";

        /// <summary>
        ///   Contains the names of predefined Adaxes group reports.
        /// </summary>
        public const string recentlyModifiedGroups = "C8E395FF-5C2B-4CE0-BD54-7B533C65AE8D";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string workstationComputers = "AD30B25C-1E1F-4C2E-9409-F4EF6232C34C";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string domainControllers = "3392B007-153C-43A0-AEAC-4C8EAE1CBB6C";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string osBasedReport = "7FA50FB9-F646-4FCB-B4D9-299BB8D083DC";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string computersTrustedForDelegation = "E7A27041-F504-4FCD-8832-EF042C9BBEE6";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string recentlyCreatedComputers = "530785AF-B909-4F10-AFA7-B945ACAFE0BC";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string recentlyModifiedComputers = "CA5CDA08-5E87-4EF9-BD0C-AFCB91370C1E";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string managedComputers = "D9E98CB3-AB20-481F-A4F3-480691114675";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string unmanagedComputers = "E9D2A8DF-A5CA-410D-98A6-E02B81D5D56E";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string inactiveComputers = "E203A648-3806-4782-BDBF-3C37C7DB900F";

        /// <summary>
        ///   Contains the names of predefined Adaxes computer reports.
        /// </summary>
        public const string computerStatusReport = "F271D8FA-0288-4CE3-8E23-B6ABD7FD9D52,C1E62E54-817E-40DC-991B-C089B2334FA9";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string allOrganizationalUnits = "9DCC0326-359B-4F1B-B194-5158830F440D";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string emptyOrganizationalUnits = "D52F46A9-9E68-4D34-940C-1D3A1E34B0FA";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string usersOnlyOrganizationalUnits = "E1DE708C-298D-4F1D-B707-4EB95FDBB26A";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string computersOnlyOrganizationalUnits = "E1DE708C-298D-4F1D-B707-4EB95FDBB26A";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string groupsOnlyOrganizationalUnits = "E1DE708C-298D-4F1D-B707-4EB95FDBB26A";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string recentlyCreatedOrganizationalUnits = "C421DB6A-DCDE-4C7F-AEB3-D449F6EFF553";

        /// <summary>
        ///   Contains the names of predefined OrganizationalUnit reports.
        /// </summary>
        public const string recentlyModifiedOrganizationalUnits = "BB89C0C1-DBE0-42EB-99F4-E1AA2C146E85";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string mailboxEnabledUsers = "5DF3E22E-15E4-4593-A5A7-1E6D6A1E5FE8";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string usersWithoutMailbox = "D37535D2-18CE-4B9C-80E5-38141C57FE69";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string mailEnabledUsers = "16DDD8C1-A079-4460-AF0A-9E748749A77C";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string mailEnabledGroups = "3D468A41-8A3E-4F3E-8436-F2A2D56B1404";
        
        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string defaultSendingSize = "E256C9CC-2370-40D7-910A-FCA60559323F";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string restrictedSendingSize = "5830823F-236F-42DE-B044-9DE78B457517";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string defaultRecipientSize = "E3AA19BB-80CB-4E3D-960C-63E0BE3B6E94";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string restrictedRecipientSize = "8756D83F-F2A0-439A-A54A-262E1E08CEFE";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string defaultReceivingSize = "74D5392E-04BD-4AC0-B4BA-AE27858CBF65";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string restrictedReceivingSize = "9A9BDCA5-D8AC-4DAE-A5EF-2783F501BF06";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string defaultStorageLimit = "CD7DBAC8-A5A8-461A-A329-62B20610AFC3";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string mailboxSizeLimits = "E296D8CA-08A8-4846-9085-B61E4A309F3F";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string usersHiddenFromExchangeAddressLists = "D32B462A-E167-46E3-A84F-4728865DBBC4";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string acceptMessagesFromEveryone = "BB8E4B67-526F-4729-B079-3FB6BD30BBCE";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string acceptMessagesRestricted = "C533F754-8AD9-4C2D-A967-0E2195290343";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string usersMailForwardedTo = "DE548762-000B-4891-9599-72E1FEEDE466";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string owaEnabled = "2C689BB5-EBCF-415D-A582-D9653C959E35";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string owaDisabled = "0FB8B4D0-75E6-4F9E-89C2-0012F13E4B37";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string pop3Enabled = "B94617C4-01D5-4090-A671-66132CDBDD8D";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string pop3Disabled = "4DF25CA9-6446-4E9B-A266-D3C1F2329B9B";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string imap4Enabled = "32CDAF86-BD92-4BF9-8FD1-534F66E866BC";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string imap4Disabled = "6B35F3A8-3335-4DBE-9954-2560324D4067";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string activeSyncEnabled = "7A7A5A8B-5F70-4B35-97CD-343FDABEB790";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for users.
        /// </summary>
        public const string activeSyncDisabled = "A3A2B8DF-11A6-4256-8669-64DAD260F44D";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for DLs.
        /// </summary>
        public const string distributionListMembers = "A78E2BC5-8D16-4E35-8C4A-BAF14AC8995C";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for DLs.
        /// </summary>
        public const string nonDistributionListMembers = "A78E2BC5-8D16-4E35-8C4A-BAF14AC8995C";

        /// <summary>
        ///   Contains the names of predefined mailbox reports for DLs.
        /// </summary>
        public const string distributionLists = "3D468A41-8A3E-4F3E-8436-F2A2D56B1404";
    }
}
