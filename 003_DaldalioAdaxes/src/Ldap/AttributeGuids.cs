/*
 * Holds a fixed table of named Guid values for use elsewhere in the assembly, grouped under
 * comment headings. Each value is parsed from a string literal once, when the class is first
 * touched, and never changes afterwards. There are no methods and no mutable state. Callers read a
 * field by name and compare it with a Guid they already hold, using Guid equality rather than
 * string comparison. The headings only group the fields and change nothing at runtime.
 */
using System;

namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// The class is static and internal, so it cannot be instantiated and its fields are reachable
    /// only from inside this assembly, even though each one is declared public. The runtime runs
    /// all field initializers once, in textual order, before any field is first read. If a single
    /// literal failed to parse, the Guid constructor would throw a FormatException during that
    /// step. Every later access to any field of this class would then throw
    /// TypeInitializationException, so an edit to one value can break every lookup that uses the
    /// class.
    /// </summary>
    internal static class AttributeGuids
    {
        /// <summary>
        /// The fields are static readonly rather than const because a Guid cannot be a compile-time
        /// constant. As a result, callers cannot use these values as case labels in a switch
        /// statement, as attribute arguments or as default parameter values. Use if/else chains, a
        /// switch with when guards, or a dictionary keyed by Guid instead.
        /// </summary>
        public static readonly Guid ObjectClass = new Guid("BF9679E5-0DE6-11D0-A285-00AA003049E2");
        /// <summary>
        /// Guid is a value type, so reading a field gives the caller a copy. The readonly modifier
        /// stops the field itself from being reassigned, and nothing a caller does with its copy
        /// can alter the value stored here. Equality with == or Equals compares all 16 bytes, so
        /// two Guids built from the same digits compare equal however they were created.
        /// </summary>
        public static readonly Guid ObjectGuid = new Guid("BF9679E7-0DE6-11D0-A285-00AA003049E2");
        /// <summary>
        /// No initializer refers to another field, so the order of declarations has no effect on
        /// the values. Fields can be moved between headings or reordered without changing
        /// behaviour.
        /// </summary>
        public static readonly Guid CN = new Guid("BF96793F-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid Name = new Guid("BF967A0E-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid OU = new Guid("BF9679F0-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid DC = new Guid("19195A55-6DA0-11D0-AFD3-00C04FD930C9");
        /// <summary>
        /// ToString() with no argument produces the lowercase hyphenated form, whatever the case of
        /// the literal. For this field it yields "bf9679e4-0de6-11d0-a285-00aa003049e2". Code that
        /// turns these values into strings for keys, filters or logs should rely on that form, not
        /// on the spelling in this file.
        /// </summary>
        public static readonly Guid DistinguishedName = new Guid("BF9679E4-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid C = new Guid("BF967945-0DE6-11D0-A285-00AA003049E2");
        /// <summary>
        /// Hex parsing ignores letter case, so this lowercase literal produces the same value it
        /// would in uppercase. new Guid("3e0abfd0-126a-11d0-a060-00aa006c33ed") equals the same
        /// digits written in capitals, and both hash identically. The mix of cases across this
        /// table therefore has no effect on comparisons or dictionary lookups.
        /// </summary>
        public static readonly Guid SamAccountName = new Guid("3e0abfd0-126a-11d0-a060-00aa006c33ed");
        /// <summary>
        /// ToByteArray() does not return the bytes in written order: the first three groups are
        /// stored little-endian and the last eight bytes keep their order. For this value the bytes
        /// are BB 0E 63 28, then D5 41, then D1 11, then A9 C1 00 00 F8 03 67 C1. A raw 16-byte
        /// value should be turned into a Guid with new Guid(byte[]) and compared as a Guid, not
        /// matched against a hex dump of these literals.
        /// </summary>
        public static readonly Guid UserPrincipalName = new Guid("28630EBB-41D5-11D1-A9C1-0000F80367C1");
        public static readonly Guid DisplayName = new Guid("bf967953-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid Description = new Guid("bf967950-0de6-11d0-a285-00aa003049e2");

        // Group
        public static readonly Guid GroupType = new Guid("9a9a021e-4a5b-11d1-a9c3-0000f80367c1");

        // User
        public static readonly Guid MailNickname = new Guid("bf9679b3-0de6-11d0-a285-00aa003049e2");
        /// <summary>
        /// Each literal uses the 32-digit hyphenated form, grouped 8-4-4-4-12. The Guid string
        /// constructor also accepts the same digits with no hyphens, or wrapped in braces or
        /// parentheses. A literal with a missing, extra or non-hex digit throws during type
        /// initialization, with the class-wide effect described above.
        /// </summary>
        public static readonly Guid UserAccountControl = new Guid("BF967A68-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid PwdLastSet = new Guid("BF967A0A-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid LockoutTime = new Guid("28630EBF-41D5-11D1-A9C1-0000F80367C1");
        public static readonly Guid PersonalTitle = new Guid("16775858-47F3-11D1-A9C3-0000F80367C1");
        public static readonly Guid HomeDrive = new Guid("BF967986-0DE6-11D0-A285-00AA003049E2");
        /// <summary>
        /// The compiler forces field names to be unique but does not check values, so when adding
        /// an entry the value has to be checked by hand. Two fields holding the same digits would
        /// compare equal, and code testing against either one would match both.
        /// </summary>
        public static readonly Guid Member = new Guid("BF9679C0-0DE6-11D0-A285-00AA003049E2");

        // Organization
        public static readonly Guid Company = new Guid("F0F8FF88-1191-11D0-A060-00AA006C33ED");
        /// <summary>
        /// The class maps names to values only. Finding which field matches a Guid received at
        /// runtime needs a scan, for example by reflecting over the public static fields of this
        /// type and comparing each value. Nothing here builds a reverse index.
        /// </summary>
        public static readonly Guid Department = new Guid("BF96794F-0DE6-11D0-A285-00AA003049E2");

        // Address information
        public static readonly Guid L = new Guid("BF9679A2-0DE6-11D0-A285-00AA003049E2");
        /// <summary>
        /// Comparing a nullable Guid that holds null with any of these fields using == yields false
        /// rather than throwing. A missing value therefore simply matches none of the entries.
        /// </summary>
        public static readonly Guid Co = new Guid("F0F8FFA7-1191-11D0-A060-00AA006C33ED");

        // Telephone numbers
        public static readonly Guid TelephoneNumber = new Guid("BF967A49-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid OtherTelephone = new Guid("F0F8FFA5-1191-11D0-A060-00AA006C33ED");
        public static readonly Guid FacsimileTelephoneNumber = new Guid("BF967974-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid OtherFacsimileTelephoneNumber = new Guid("0296C11D-40DA-11D1-A9C0-0000F80367C1");
        public static readonly Guid Mobile = new Guid("F0F8FFA3-1191-11D0-A060-00AA006C33ED");
        public static readonly Guid HomePhone = new Guid("F0F8FFA1-1191-11D0-A060-00AA006C33ED");
        public static readonly Guid Pager = new Guid("F0F8FFA6-1191-11D0-A060-00AA006C33ED");
        public static readonly Guid TelephoneAssistant = new Guid("A8DF7484-C5EA-11D1-BBCB-0080C76670C0");
        /// <summary>
        /// Guid overrides Equals and GetHashCode by value, so these fields work directly as keys in
        /// a Dictionary&lt;Guid, T&gt; or as members of a HashSet&lt;Guid&gt;. A key built from an
        /// uppercase string finds an entry stored under a field written in lowercase, because both
        /// are the same 16 bytes.
        /// </summary>
        public static readonly Guid IPPhone = new Guid("4D146E4A-48D4-11D1-A9C3-0000F80367C1");

        // Personal information
        public static readonly Guid GivenName = new Guid("F0F8FF8E-1191-11D0-A060-00AA006C33ED");
        public static readonly Guid SN = new Guid("BF967A41-0DE6-11D0-A285-00AA003049E2");

        // Job Information
        public static readonly Guid Title = new Guid("BF967A55-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid PhysicalDeliveryOfficeName = new Guid("BF9679F7-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid PostalCode = new Guid("BF9679FD-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid St = new Guid("BF967A39-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid StreetAddress = new Guid("F0F8FF84-1191-11D0-A060-00AA006C33ED");
        /// <summary>
        /// Case does matter when strings are compared instead of Guids. WhenCreated.ToString() ==
        /// "BF967A78-0DE6-11D0-A285-00AA003049E2" is false because ToString() emits lowercase.
        /// Parse incoming text with Guid.TryParse and compare the resulting Guid; this also turns
        /// malformed input into a false result instead of an exception.
        /// </summary>
        public static readonly Guid WhenCreated = new Guid("BF967A78-0DE6-11D0-A285-00AA003049E2");

        // Personal Information
        public static readonly Guid EmployeeId = new Guid("BF967962-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid Division = new Guid("FE6136A0-2073-11D0-A9C2-00AA006C33ED");
        public static readonly Guid EmployeeType = new Guid("A8DF73F0-C5EA-11D1-BBCB-0080C76670C0");

        // Web Information
        public static readonly Guid WwwHomePage = new Guid("BF967A7A-0DE6-11D0-A285-00AA003049E2");

        // General
        public static readonly Guid OtherMailbox = new Guid("0296C123-40DA-11D1-A9C0-0000F80367C1");
        public static readonly Guid Manager = new Guid("BF9679B5-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid Photo = new Guid("9C979768-BA1A-4C08-9632-C6A5C1ED649A");

        // Member of
        public static readonly Guid MemberOf = new Guid("BF967991-0DE6-11D0-A285-00AA003049E2");

        /// <summary>
        /// Callers refer to these fields by name. Renaming or removing one therefore breaks every
        /// remaining reference at compile time. Changing a literal compiles without complaint and
        /// only changes which runtime Guids match the field.
        /// </summary>
        public static readonly Guid MsDsPreferredDataLocation = new Guid("FA0C8ADE-4C94-4610-BACE-180EFDEE2140");

        // Preffered language
        public static readonly Guid PreferredLanguage = new Guid("856BE0D0-18E7-46E1-8F5F-7EE4D9020E0D");

        // others
        public static readonly Guid UnicodePwd = new Guid("BF9679E1-0DE6-11D0-A285-00AA003049E2");
        public static readonly Guid ThumbnailPhoto = new Guid("8D3BCA50-1D7E-11D0-A081-00AA006C33ED");
        public static readonly Guid DisplayNamePrintable = new Guid("bf967954-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid Owner = new Guid("BF9679F3-0DE6-11D0-A285-00AA003049E2");

        // Devices
        public static readonly Guid MsDsIsEnabled = new Guid("22a95c0e-1f83-4c82-94ce-bea688cfc871");
        public static readonly Guid AltSecurityIdentities = new Guid("00fbf30c-91fe-11d1-aebc-0000f80367c1");
        public static readonly Guid MsDsDeviceId = new Guid("c30181c7-6342-41fb-b279-f7c566cbe0a7");
        /// <summary>
        /// Only the 16 parsed bytes are kept, so the spelling of a literal, including its letter
        /// case or brace style, cannot be recovered from the field. Any textual form produced later
        /// comes from Guid formatting, not from this file.
        /// </summary>
        public static readonly Guid MsDsApproximateLastLogonTimeStamp = new Guid("A34F983B-84C6-4F0C-9050-A3A14A1D35A4");
        public static readonly Guid MsDsIsCompliant = new Guid("59527d0f-b7c0-4ce2-a1dd-71cef6963292");
        public static readonly Guid MsDsIsManaged = new Guid("60686ACE-6C27-43DE-A4E5-F00C2F8D3309");
        public static readonly Guid MsDsDeviceOsType = new Guid("100e454d-f3bb-4dcb-845f-8d5edc471c59");
        public static readonly Guid MsDsDeviceOsVersion = new Guid("70fb8c63-5fab-4504-ab9d-14b329a8a7f8");
        public static readonly Guid MsDsDeviceTrustType = new Guid("c4a46807-6adc-4bbb-97de-6bed181a1bfe");
        public static readonly Guid MsDsRegisteredOwner = new Guid("617626e9-01eb-42cf-991f-ce617982237e");
        public static readonly Guid MsDsRegisteredUsers = new Guid("0449160C-5A8E-4FC8-B052-01C0F6E48F02");

        // Exchange
        public static readonly Guid ExtensionAttribute1 = new Guid("bf967967-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute2 = new Guid("bf967969-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute3 = new Guid("bf96796a-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute4 = new Guid("bf96796b-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute5 = new Guid("bf96796c-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute6 = new Guid("bf96796d-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute7 = new Guid("bf96796e-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute8 = new Guid("bf96796f-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute9 = new Guid("bf967970-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute10 = new Guid("bf967968-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ExtensionAttribute11 = new Guid("167757f6-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid ExtensionAttribute12 = new Guid("167757f7-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid ExtensionAttribute13 = new Guid("167757f8-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid ExtensionAttribute14 = new Guid("167757f9-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid ExtensionAttribute15 = new Guid("167757fa-47f3-11d1-a9c3-0000f80367c1");
        /// <summary>
        /// The headings create no collection or category at runtime. A caller that needs a subset
        /// of these fields, for example to decide which ones to request together, has to list the
        /// fields it wants itself.
        /// </summary>
        public static readonly Guid MsExchHideFromAddressLists = new Guid("a21c0b96-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MAPIRecipient = new Guid("bf9679b8-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ReportToOriginator = new Guid("a8df745e-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid ReportToOwner = new Guid("a8df745f-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid OOFReplyToOriginator = new Guid("a8df7440-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid MsExchExpansionServerName = new Guid("a1241706-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid ProxyAddresses = new Guid("bf967a06-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid AdmMsExchEmailAddressPolicyEnabled = new Guid("d08bf292-0fb7-47d6-857c-86182836a4a2");
        public static readonly Guid TargetAddress = new Guid("f0f8ff9f-1191-11d0-a060-00aa006c33ed");
        public static readonly Guid AdmMsExchSendAs = new Guid("6459f621-152d-48c5-8806-bafe33ca84c7");
        public static readonly Guid PublicDelegates = new Guid("f0f8ff9a-1191-11d0-a060-00aa006c33ed");
        public static readonly Guid MsExchMailboxSecurityDescriptor = new Guid("934de926-b09e-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchSenderHintTranslations = new Guid("949e6a9d-243c-45be-af10-f7f26858b229");
        public static readonly Guid AltRecipient = new Guid("bf96791e-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid DeliverAndRedirect = new Guid("bf96794d-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid MsExchRecipLimit = new Guid("1dd7f318-b098-11d2-aa06-00c04f8eedd8");
        public static readonly Guid AuthOrig = new Guid("a8df7397-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid UnauthOrig = new Guid("a8df7495-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid MsExchRequireAuthToSendTo = new Guid("f533eb3b-f75b-4fb3-b2fb-08cd537a84d1");
        public static readonly Guid MsExchEnableModeration = new Guid("6acd2d67-7046-4958-8bd7-71cebc68b8a7");
        public static readonly Guid MsExchModeratedByLink = new Guid("e6e1c5e3-7582-43d0-9671-8718542a6c86");
        public static readonly Guid MsExchBypassModerationLink = new Guid("62193e98-6659-4f24-8e47-9bf6d3da2698");
        public static readonly Guid MsExchModerationFlags = new Guid("2f3e588b-63b7-49ee-a2c3-de8f681720fe");
        public static readonly Guid SubmissionContLength = new Guid("bf967a3e-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid DelivContLength = new Guid("bf96794a-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid MDBUseDefaults = new Guid("f0f8ff93-1191-11d0-a060-00aa006c33ed");
        public static readonly Guid MDBStorageQuota = new Guid("f0f8ff92-1191-11d0-a060-00aa006c33ed");
        public static readonly Guid MDBOverQuotaLimit = new Guid("f0f8ff91-1191-11d0-a060-00aa006c33ed");
        public static readonly Guid MDBOverHardQuotaLimit = new Guid("8fcf1ec4-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid GarbageCollPeriod = new Guid("5fd424a1-1262-11d0-a060-00aa006c33ed");
        public static readonly Guid DeletedItemFlags = new Guid("167757c7-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid MsExchMailboxTemplateLink = new Guid("e7629335-2b5f-4593-8656-85239a9c46f6");
        public static readonly Guid MsExchSharingPolicyLink = new Guid("718c1434-373e-4236-95b3-7cac66d6d9e3");
        public static readonly Guid MsExchRBACPolicyLink = new Guid("0f2077c5-8356-4312-9bc3-3ffbea24d9a6");
        public static readonly Guid MsExchAddressBookPolicyLink = new Guid("3971b7b1-b279-43a2-86b6-31971e5bcf2b");
        public static readonly Guid AdmMsExchUMEnabled = new Guid("33B4B6E4-35C4-4C35-A131-DD133FC70D3A");
        public static readonly Guid AdmMsExchUMResetPinParams = new Guid("B81DCEE3-C05C-4030-B952-5F21B6113E80");
        public static readonly Guid MsExchUMTemplateLink = new Guid("8cd81343-90ca-447b-9a0f-e57376453f55");
        public static readonly Guid MsExchUMOperatorNumber = new Guid("8430c102-39d3-4162-8db3-2edf25cd72fc");
        public static readonly Guid AdmMsExchUMExtentions = new Guid("A5241BB3-B708-40BE-9BE2-B220A2484BF5");
        public static readonly Guid AdmMsExchUMAutoSpeechRecognitionEnabled = new Guid("AF08BE20-AA75-4923-B8E0-0A622ED7C1F7");
        public static readonly Guid MsExchUMListInDirectorySearch = new Guid("82408606-C95F-4A2F-A5D8-5BFC5B8D4454");
        public static readonly Guid AdmMsExchUMFaxEnabled = new Guid("B6B37EF2-3DB5-442C-90E1-C64CBF0E3CF6");
        /// <summary>
        /// The runtime runs the type initializer only once, even if several threads touch the class
        /// at the same moment. No field changes afterwards, so concurrent readers see identical
        /// values without any locking.
        /// </summary>
        public static readonly Guid AdmMsExchUMAnonymousCanLeaveMessages = new Guid("410EB0EF-1999-4F2B-955B-A764CA19BED0");
        public static readonly Guid AdmMsExchUMCallAnswerRulesEnabled = new Guid("29ACC466-C8A9-45CB-BBB7-0A8B1471D99F");
        public static readonly Guid AdmMsExchActiveSyncEnabled = new Guid("D10D7C6C-7CDD-4751-8E06-FF01FB014C7D");
        public static readonly Guid AdmMsExchMobileDevices = new Guid("681E0089-2356-4913-A907-C4AB16524F14");
        public static readonly Guid MsExchMobileMailboxPolicyLink = new Guid("E6B5A02A-F581-4C42-AE60-108FE7C1EDB5");
        public static readonly Guid AdmMsExchArchiveEnabled = new Guid("315DF76D-9674-47CF-9FAA-83E5269C6A57");
        public static readonly Guid MsExchArchiveName = new Guid("570D6F5B-002F-4F63-83B0-A0FEEFFF277D");
        public static readonly Guid MsExchArchiveQuota = new Guid("3B965ADC-EC92-4564-8430-0E7441859682");
        public static readonly Guid MsExchArchiveWarnQuota = new Guid("3899C1E1-28F0-4305-B3FA-D800FA0A553A");
        public static readonly Guid AdmMsExchMapiEnabled = new Guid("76A91981-8287-4A84-A401-B558D9E5BD36");
        public static readonly Guid AdmMsExchOwaEnabled = new Guid("231766C8-4095-4C04-996E-640DDB24A988");
        public static readonly Guid MsExchOWAPolicy = new Guid("4E869218-02B8-4B96-9412-DCE863A1954A");
        public static readonly Guid AdmMsExchRetentionHoldEnabled = new Guid("9246E317-79EC-4E98-A659-FBA0175BCA02");
        public static readonly Guid MsExchELCExpirySuspensionStart = new Guid("3BD0B7B0-EE14-4B4F-BC04-FBB2E441C226");
        public static readonly Guid MsExchELCExpirySuspensionEnd = new Guid("34101173-1670-48A5-9928-648DDDBB7000");
        public static readonly Guid AdmMsExchLitigationHoldEnabled = new Guid("2BE827D3-153A-4184-95EF-CFEE039E2B62");
        public static readonly Guid MsExchLitigationHoldDate = new Guid("C2A67603-16F8-48B7-A94A-751FE4A6AFEE");
        public static readonly Guid MsExchLitigationHoldOwner = new Guid("90867967-2DE1-4DD1-AADA-80E925E72BCC");
        public static readonly Guid MsExchRetentionComment = new Guid("24ADF333-5760-4305-BF70-000BA8D0B286");
        public static readonly Guid MsExchRetentionURL = new Guid("4E0B2680-75F5-48E0-AB7B-C9F5573A2EB5");
        public static readonly Guid AdmMsExchLitigationHoldDuration = new Guid("0AA16705-60B1-4CB9-B4DD-E1B7D378A899");
        public static readonly Guid AdmMsExchPop3Enabled = new Guid("020C7FDC-DD9D-4F68-8006-58EB9866B877");
        public static readonly Guid AdmMsExchPop3UseProtocolDefaults = new Guid("087E5956-C472-4BFB-8AD3-88DAA28AF93D");
        public static readonly Guid AdmMsExchPop3MsgRetrievalMimeFormat = new Guid("37CDB9B1-2820-4864-AF83-C922E6262585");
        public static readonly Guid AdmMsExchPop3LegacyParameters = new Guid("906681AA-0691-4C0F-94BB-D95B2A8690E8");
        public static readonly Guid AdmMsExchImapEnabled = new Guid("8D0E0946-A40F-4CE8-B49A-BC3F3A79D33E");
        public static readonly Guid AdmMsExchImapUseProtocolDefaults = new Guid("A420F542-6412-4151-8962-9C86E39DD12E");
        public static readonly Guid AdmMsExchImapMsgRetrievalMimeFormat = new Guid("32FD1C40-26B7-4A7C-8808-9F0A5AE6F852");
        public static readonly Guid AdmMsExchImapLegacyParameters = new Guid("2003CB75-1B4A-4006-9048-1FD674DBCF2C");
        public static readonly Guid AdmMsExchMailboxAutoReplyConfiguration = new Guid("08E10EA5-CA64-4241-B3BB-F799C67438EF");
        public static readonly Guid AdmMsExchMailboxCalendarSettings = new Guid("6323B576-3A86-4DAF-AC8B-1C20C529D1B8");
        public static readonly Guid AdmMsExchMailboxCalendarPermissions = new Guid("B0C04B15-5708-46E8-8319-80563484C8DA");
        public static readonly Guid AdmMsExchResourceDelegates = new Guid("85D58073-C9B6-4353-BCE4-D7CE38EA0EAB");
        public static readonly Guid AdmMsExchForwardRequestsToDelegates = new Guid("A1A3D671-464F-447F-9639-A3526365FD37");
        public static readonly Guid AdmMsExchInPolicyRequestsProcessingMode = new Guid("FB93E91C-8C85-43FB-BAAC-D1F5F94E112E");
        public static readonly Guid AdmMsExchInPolicyBookFromMode = new Guid("C0EA6754-7BDA-446C-B8F2-69682A90D4EE");
        public static readonly Guid AdmMsExchInPolicyBookFrom = new Guid("2947EF5A-0BEF-4557-9FD2-E2348BF23381");
        /// <summary>
        /// A static readonly field cannot be passed by ref outside the type's own initializer. A
        /// method taking ref Guid needs a local copy first, while passing by in or by value works
        /// directly.
        /// </summary>
        public static readonly Guid AdmMsExchInPolicyRequestFromMode = new Guid("96BAD1D1-64EF-485B-9E73-7B1D0A8E1532");
        public static readonly Guid AdmMsExchInPolicyRequestFrom = new Guid("1177FE43-BBEF-460D-80F6-70E4D48D06B1");
        public static readonly Guid AdmMsExchOutPolicyRequestFromMode = new Guid("C12F582C-49C4-4179-8CD0-5345F2358F45");
        public static readonly Guid AdmMsExchOutPolicyRequestFrom = new Guid("43422EE5-ABCF-44B0-A2CD-A952C7E12B35");
        public static readonly Guid AdmMsExchAllowRecurringMeetings = new Guid("9344D237-2E3E-443A-9303-CEADC7200BF6");
        public static readonly Guid AdmMsExchAllowConflicts = new Guid("B5B34CB8-95AE-40FA-B5E6-A3988D8D9B97");
        public static readonly Guid AdmMsExchScheduleOnlyDuringWorkHours = new Guid("22037909-6393-4273-92DE-177249E902BF");
        public static readonly Guid AdmMsExchEnforceSchedulingHorizon = new Guid("2604F308-4ECE-4482-BEAA-CBB5376B4E1F");
        public static readonly Guid AdmMsExchBookingWindowInDays = new Guid("542801E4-66B0-4B2C-B17B-BEDC81CEB446");
        public static readonly Guid AdmMsExchMaximumDurationInMinutes = new Guid("1C1CFD84-E5A0-409B-9E8E-76C0ADBE75DB");
        public static readonly Guid AdmMsExchMeetingOrganizerReply = new Guid("A227B1F0-B42B-4F56-B3D6-C181FBCF662A");
        public static readonly Guid AdmMsExchSendOrganizerInfoOnRequestDeclined = new Guid("78A19C63-944C-42C5-B76C-03AFA7C92413");
        public static readonly Guid AdmMsExchDeleteAttachments = new Guid("3949E92E-F0B7-45D3-90A8-491B24B4134B");
        public static readonly Guid AdmMsExchDeleteComments = new Guid("3410FE54-D001-4E5A-9047-4ABD1773B873");
        public static readonly Guid AdmMsExchDeleteSubject = new Guid("2F652715-70F3-4AB0-9D06-A47465E651B5");
        public static readonly Guid AdmMsExchDeleteNonCalendarItems = new Guid("216F10F1-E8DF-4A22-A39B-FD514A88B65F");
        public static readonly Guid AdmMsExchAddOrganizerToSubject = new Guid("C6413761-4E9E-4DE9-8811-07B52BAB8FDB");
        public static readonly Guid AdmMsExchRemovePrivateProperty = new Guid("680A79F5-6AA1-4979-80FD-74C1FE0D9772");
        public static readonly Guid AdmMsExchTentativePendingApproval = new Guid("390A2924-6897-49BD-AF8E-284474EC66A8");
        public static readonly Guid AdminDisplayName = new Guid("bf96791a-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid AutoReplyMessage = new Guid("bf96792a-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid DLMemDefault = new Guid("89d5319c-b09e-11d2-aa06-00c04f8eedd8");
        public static readonly Guid DLMemRejectPerms = new Guid("a8df73c2-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid DLMemSubmitPerms = new Guid("a8df73c4-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid FolderPathname = new Guid("f0f8ff8d-1191-11d0-a060-00aa006c33ed");
        public static readonly Guid HomeMDB = new Guid("bf967987-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid HomeMTA = new Guid("bf967989-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid InternetEncoding = new Guid("1677581d-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid LegacyExchangeDN = new Guid("28630ebc-41d5-11d1-a9c1-0000f80367c1");
        public static readonly Guid Mail = new Guid("bf967961-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid MsExchADCGlobalNames = new Guid("9062f090-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchALObjectVersion = new Guid("910c3786-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchArchiveGUID = new Guid("1ef46618-d2db-4d9a-b0fa-e8e712ffd8d5");
        public static readonly Guid MsExchBlockedSendersHash = new Guid("66437984-c3c5-498f-b269-987819ef484b");
        public static readonly Guid MsExchControllingZone = new Guid("91462882-b09e-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchDumpsterQuota = new Guid("ac98455b-498d-40cb-ab33-ec63ea9030f2");
        public static readonly Guid MsExchDumpsterWarningQuota = new Guid("bbb80575-c58e-4c4c-b6b4-cfeebdb0d495");
        public static readonly Guid MsExchELCMailboxFlags = new Guid("3f8950e3-db72-40e3-8ae8-3107fa5e6eed");
        public static readonly Guid MsExchExternalOOFOptions = new Guid("75617923-18b4-4166-9971-e9e788b314a1");
        public static readonly Guid MsExchFBURL = new Guid("a166d8de-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchHomeServerName = new Guid("a284f30e-b093-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchIntendedMailboxPlanLink = new Guid("118bc9c7-5fc2-4e8d-9f81-dd28542784f3");
        public static readonly Guid MsExchMailboxGuid = new Guid("9333af48-b09e-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchMailboxMoveBatchName = new Guid("3f39f7a4-a85e-4c8c-8c34-d96f61363b7c");
        public static readonly Guid MsExchMailboxMoveFlags = new Guid("2dbd24ab-34bc-4f97-b9e3-775e3ad16397");
        public static readonly Guid MsExchMailboxMoveRemoteHostName = new Guid("280660f0-c51a-48ab-81fc-b2767fd2eff8");
        public static readonly Guid MsExchMailboxMoveSourceMDBLink = new Guid("6dc65f1e-5321-4b96-870f-d1167db4a67e");
        public static readonly Guid MsExchMailboxMoveStatus = new Guid("7891fd5c-d12c-49ad-b05a-378928074a41");
        public static readonly Guid MsExchMailboxMoveTargetMDBLink = new Guid("31b926df-8942-40fa-9f92-901dab54d790");
        public static readonly Guid MsExchMasterAccountSid = new Guid("936a855e-b09e-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchMDBRulesQuota = new Guid("b04ebc2c-f0ea-425f-b367-85a56cfdee79");
        public static readonly Guid MsExchPoliciesExcluded = new Guid("61c47258-454e-11d3-aa72-00c04f8eedd8");
        public static readonly Guid MsExchPoliciesIncluded = new Guid("61c47253-454e-11d3-aa72-00c04f8eedd8");
        public static readonly Guid MsExchRecipientDisplayType = new Guid("b893abb0-767e-4f20-915f-3857bbc96afe");
        public static readonly Guid MsExchRecipientTypeDetails = new Guid("069ba1f8-540a-42a9-bf26-a7dd35475346");
        public static readonly Guid MsExchResourceCapacity = new Guid("8798118c-2436-4762-be81-892069d725ec");
        public static readonly Guid MsExchResourceDisplay = new Guid("4516994b-89e4-4fec-ac69-8c2953ef4f00");
        public static readonly Guid MsExchResourceGUID = new Guid("1f57cdb2-b098-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchResourceMetaData = new Guid("8daf2c70-36c1-4fcd-b664-7335ddc1aa3c");
        public static readonly Guid MsExchResourceSearchProperties = new Guid("292ee3bd-ab78-460d-9830-7987cceccc2d");
        public static readonly Guid MsExchSafeRecipientsHash = new Guid("6f606079-3a82-4c1b-8efb-dcc8c91d26fe");
        public static readonly Guid MsExchSafeSendersHash = new Guid("7cb4c7d3-8787-42b0-b438-3c5d479ad31e");
        public static readonly Guid MsExchUMAudioCodec = new Guid("e9fc3238-446f-4558-b74f-6261c7d44567");
        /// <summary>
        /// The second group of this literal has one uppercase letter in an otherwise lowercase
        /// string. Parsing ignores case per digit, so this yields the same value as the
        /// all-lowercase spelling.
        /// </summary>
        public static readonly Guid MsExchUMAudioCodec2 = new Guid("b1c78c4e-fA13-4b90-9832-bb65dd0d2845");
        public static readonly Guid MsExchUMDtmfMap = new Guid("614aea82-abc6-4dd0-a148-d67a59c72816");
        public static readonly Guid MsExchUMEnabledFlags = new Guid("2d485eee-45e1-4902-add1-5630d25d13c2");
        public static readonly Guid MsExchUMPinChecksum = new Guid("3263e3b8-fd6b-4c60-87f2-34bdaa9d69eb");
        public static readonly Guid MsExchUMRecipientDialPlanLink = new Guid("fd75c1d0-0c22-4bd8-95b7-686426c38908");
        public static readonly Guid MsExchUMSpokenName = new Guid("2cc06e9d-6f7e-426a-8825-0215de176e11");
        public static readonly Guid MsExchUseOAB = new Guid("2209550c-b099-11d2-aa06-00c04f8eedd8");
        public static readonly Guid MsExchUserAccountControl = new Guid("07c31f12-a3e8-4fa0-af8e-4932c75b2241");
        public static readonly Guid MsExchUserCulture = new Guid("275b2f54-982d-4dcd-b0ad-e53501445efb");
        public static readonly Guid MsExchVersion = new Guid("1280170a-3e6d-4382-a5ea-3a528e6ff510");
        public static readonly Guid MsExchWindowsLiveID = new Guid("71337be6-4610-494a-afe0-62e1ada38707");
        public static readonly Guid ProtocolSettings = new Guid("1677585e-47f3-11d1-a9c3-0000f80367c1");
        public static readonly Guid SecurityProtocol = new Guid("bf967a30-0de6-11d0-a285-00aa003049e2");
        public static readonly Guid ShowInAddressBook = new Guid("3e74f60e-3e73-11d1-a9c0-0000f80367c1");
        public static readonly Guid TextEncodedORAddress = new Guid("a8df7489-c5ea-11d1-bbcb-0080c76670c0");
        public static readonly Guid MsExchTextMessagingState = new Guid("EEC53940-442F-4815-BBC1-12E3B44775CD");
        public static readonly Guid AdmMsExchOmaEnabled = new Guid("83FE0486-7DFC-4DE1-97FD-A722ACC00A7C");
        public static readonly Guid AdmMsExchOutlookAppEnabled = new Guid("55FB9A8E-14F1-4DBE-A30A-E3FE26DF54E7");
        public static readonly Guid AdmMsExchUdnEnabled = new Guid("208AF4DD-2F30-4FDD-86E9-0820C6917BB2");
        public static readonly Guid AdmMsExchUisEnabled = new Guid("3EB778B7-9090-4F94-88B7-6EBB0F8D622C");
        public static readonly Guid MsExchGroupDepartRestriction = new Guid("B20AAE98-7FC2-42AC-B871-AB26A86F8BA0");
        public static readonly Guid MsExchGroupJoinRestriction = new Guid("B90223EB-DEE6-40CD-BA67-B236FABDFDA3");

        // Other
        public static readonly Guid NTSecurityDescriptor = new Guid("bf9679e3-0de6-11d0-a285-00aa003049e2");

        // O365
        public static readonly Guid AdmO365AccountLocation = new Guid("3045AC79-C00C-4AC7-8B94-229F533BBCCD");
        /// <summary>
        /// Fields from here to the end follow the same rules as the rest: each is an independent
        /// static readonly Guid. Adding one means declaring a new field in this class with a
        /// literal in one of the accepted formats.
        /// </summary>
        public static readonly Guid AdmO365AccountLicenses = new Guid("0DB0DA64-9F65-423F-A979-904E62BC9F76");
        public static readonly Guid AdmO365AccountBlocked = new Guid("28E6465D-BEB8-4F35-B42B-5CFEDE21721B");
        public static readonly Guid AdmO365AccountInitialPassword = new Guid("FA158379-A7CB-4E63-A5E8-2607AE464107");

        // Reports
        public static readonly Guid AdmReportCategoryContainer = new Guid("53229483-8ED6-4AF4-AE4C-BC2CBF089016");

        // Membership Update
        public static readonly Guid AdmGroupMembershipRulesXml = new Guid("C58A8028-6865-42A9-A029-22F5DCE0CCE1");
        /// <summary>
        /// Reflection over this type with BindingFlags.Public | BindingFlags.Static returns these
        /// fields, but the runtime does not promise any particular order. Code that lists them must
        /// not rely on declaration order or on the headings.
        /// </summary>
        public static readonly Guid AdmGroupMembershipUpdateScheduleXml = new Guid("22195E1E-719C-48DD-B7AA-EF384A06B855");
        public static readonly Guid AdmGroupMembershipUpdateNow = new Guid("A2D9FFA3-59BE-40C3-A06D-5DF142777402");
        public static readonly Guid AdmGroupMembershipUpdateScheduleDescription = new Guid("BA098F70-00A8-4112-86A7-5F1AA1062053");
        /// <summary>
        /// FieldInfo.GetValue(null) on one of these fields returns the Guid boxed as object. Unbox
        /// it or use a pattern such as value is Guid g before comparing with a Guid; object.Equals
        /// on the boxed value also compares by value.
        /// </summary>
        public static readonly Guid AdmGroupMembershipUpdateRecurrenceType = new Guid("A520D32F-073A-4751-8276-8C7308AC66A3");
    }
}
