/*
 * Holds fixed System.Guid identifiers for built-in configuration objects as static readonly fields
 * of one internal static class, so other code in the assembly can compare against or look up
 * objects by a known value. All but four fields are built by parsing a hyphenated hexadecimal
 * literal with the Guid(string) constructor. The four web interface fields instead copy their
 * values from WebInterfaceConstants. Every field is assigned once, in declaration order, when the
 * type is first initialized, and no field reads another field of this class. There are no methods
 * and no mutable state, so callers need no call order beyond reading a field.
 */
using System;

using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Backend;

/// <summary>
/// Contains GUIDs of built-in configuration objects
/// </summary>
internal static class WellKnownBuiltinConfigObjects
{
    /// <summary>
    /// A Guid cannot be a C# const, so each identifier is static readonly: assigned once during
    /// type initialization and never reassignable afterwards. The target-typed new(...) resolves to
    /// the Guid(string) constructor from the declared field type. That constructor accepts the
    /// 8-4-4-4-12 hyphenated form used on every literal line here and ignores letter case, so the
    /// same digits written in lower case would give an equal value.
    /// </summary>
    public static readonly System.Guid RoleGuidAccountManager = new("0C3C3CA0-29B7-4AD3-8C2B-E3BA8CEE86EC");
    /// <summary>
    /// Take care when editing a literal. If one were malformed, for example one hex digit short,
    /// the constructor would throw FormatException during static initialization. The runtime then
    /// wraps it in TypeInitializationException, and every later access to any field of this class
    /// fails, not just the access to the broken one.
    /// </summary>
    public static readonly System.Guid RoleGuidComputerManager = new("D9059576-A390-4983-9CDC-04302145A12D");
    /// <summary>
    /// Comparisons against these fields use Guid value equality over all 128 bits. A stored
    /// identifier matches a field only if every hex digit agrees; the letter case in the literal
    /// plays no part, because parsing produces the same value either way.
    /// </summary>
    public static readonly System.Guid RoleGuidContactManager = new("C5DE01BE-30AC-4613-B0CD-29C02EEE8B73");
    public static readonly System.Guid RoleGuidGroupManager = new("555A0403-D2BE-4B0B-99A3-7393AE9D63F6");
    /// <summary>
    /// The RoleGuid prefix and the blank-line blocks are the only grouping this class has. Nothing
    /// in the code ties a field to a kind of object, so a reader must go by the prefix to tell
    /// which family a value belongs to.
    /// </summary>
    public static readonly System.Guid RoleGuidServiceLogInspector = new("13A4DE3D-46B0-4F9C-BA54-4E5BCA420021");
    public static readonly System.Guid RoleGuidSuperManager = new("1A8DCE60-BEDF-4C65-BF70-86A390CF2BAF");
    public static readonly System.Guid RoleGuidHelpDesk = new("469F1075-F57C-4F42-9276-F82B788057EF");
    public static readonly System.Guid RoleGuidHrManager = new("E5304B1D-4400-4322-9AD3-23767ABC0895");
    public static readonly System.Guid RoleGuidUserSelfService = new("D6A176A6-6C7A-48D8-B90C-50EC043BDC28");
    /// <summary>
    /// The class does not check that its literals are unique. If two fields were given the same
    /// text they would compare equal, and no comparison could tell them apart.
    /// </summary>
    public static readonly System.Guid RoleGuidManagedDomainUser = new("D666E124-B058-4399-B722-E0E798545EEF");
    public static readonly System.Guid RoleGuidExchangeRecipientManager = new("D82A1FC9-6A07-4A87-B4FD-9A9F33B0096B");
    public static readonly System.Guid RoleGuidBlindUser = new("50F2F996-3449-49EA-A818-AF409D3508EA");
    /// <summary>
    /// Adding an identifier means adding one more field with a new literal. No field here refers to
    /// another, so where it is placed within a block changes only the order of assignment, never
    /// any value.
    /// </summary>
    public static readonly System.Guid RoleGuidReportViewer = new("0433B5BF-2B39-4E72-A63F-F284B528B364");

    /// <summary>
    /// The rule identifier sits alone in its block. As with every field, changing the literal
    /// changes which object the field identifies, so an object saved earlier under the old value
    /// would stop matching this field.
    /// </summary>
    public static readonly System.Guid RuleGuidUserProvisioning = new("91C2122A-E530-4144-B19C-4999709AFEE3");

    /// <summary>
    /// There is one pattern identifier per suffix in this block. The class offers no lookup from an
    /// object kind to its identifier, so code that needs the pattern for a kind must name the field
    /// itself.
    /// </summary>
    public static readonly System.Guid PatternGuidComputer = new("70F0EC30-1314-458A-AA29-3594E316CAA6");
    public static readonly System.Guid PatternGuidContact = new("D50C4EED-C545-441A-BD11-558AA8607A7F");
    public static readonly System.Guid PatternGuidGroup = new("CF47C4CB-4548-4BA9-A428-3F003C3AD04B");
    public static readonly System.Guid PatternGuidUser = new("6941A053-5AB0-4A91-BB9E-D6378441B336");
    public static readonly System.Guid PatternGuidOU = new("0162295E-89D0-4FE7-BA8C-762C31C3A7F2");
    public static readonly System.Guid PatternGuidResource = new("90F059B9-E3A5-4155-AC2A-5A2B79436ED8");

    /// <summary>
    /// A field name is only a compile-time handle; at run time only the literal is compared.
    /// Renaming a field therefore leaves stored data matching as before, while editing its literal
    /// does not.
    /// </summary>
    public static readonly System.Guid CustomCommandGuidDeprovision = new("16EED480-64C1-47D7-B7ED-8B5EBA6A7C62");

    /// <summary>
    /// The scheduled-task fields follow the same parse-once rule as the rest. Names are used
    /// exactly as declared, and every reference in the assembly must spell them that way.
    /// </summary>
    public static readonly System.Guid ScheduledTaskGuidPasswordSelfServiceAutornroll = new("1831B51A-5EEC-4FC4-9024-DFA0F8D3B51D");
    public static readonly System.Guid ScheduledTaskGuidDeleteInactiveComputers = new("0BCF4AC0-6BC1-4F38-B8E4-6FCC9322436D");
    public static readonly System.Guid ScheduledTaskGuidDeleteInactiveUsers = new("E529F7E4-6C70-4C29-931E-50275902EF4E");
    public static readonly System.Guid ScheduledTaskGuidAccountExpiryNotifications = new("C213BBBD-C2F1-432E-B5EF-C3DD2F48BE23");
    public static readonly System.Guid ScheduledTaskGuidPasswordExpiryNotifications = new("5453CC12-B6EC-4CCF-8793-E583B902766C");

    /// <summary>
    /// These four fields are not parsed here; each copies a Guid from WebInterfaceConstants. Guid
    /// is a value type, so each field holds its own copy taken while this class initializes.
    /// Reading WebInterfaceConstants at that point makes the runtime initialize that type first if
    /// it has not been already.
    /// </summary>
    public static readonly System.Guid WebUICommonSignInPage = WebInterfaceConstants.CommonSignInPageBuiltInConfigurationId;
    /// <summary>
    /// This makes this class depend on WebInterfaceConstants at start-up. A failure inside that
    /// type's own initialization would surface here too, and this class would then fail to
    /// initialize even though its own literals are valid.
    /// </summary>
    public static readonly System.Guid WebUITypeGuidAdmin = WebInterfaceConstants.AdminBuiltInConfigurationId;
    public static readonly System.Guid WebUITypeGuidHelpDesk = WebInterfaceConstants.HelpDeskBuiltInConfigurationId;
    public static readonly System.Guid WebUITypeGuidSelfService = WebInterfaceConstants.SelfServiceBuiltInConfigurationId;

    /// <summary>
    /// Each report category appears twice, once with a Guid suffix and once with an Id suffix, and
    /// the two literals differ. Code must use the member that the consuming comparison expects,
    /// because passing one where the other is compared never matches.
    /// </summary>
    public static readonly System.Guid ReportCategoryGuidForEveryone = new("FCCD57E9-B095-4D7C-A43B-DD7E480F71D1");
    public static readonly System.Guid ReportCategoryIdForEveryone = new("740EA169-84B4-456F-8FD0-15C43A5A8E97");
    public static readonly System.Guid ReportCategoryGuidSecuritySensitive = new("9F1396CC-5799-4121-828C-47CFC61289C3");
    public static readonly System.Guid ReportCategoryIdSecuritySensitive = new("0ABE0DF3-0621-47D4-8DEE-DDE6AAAF8099");

    /// <summary>
    /// From here on, the fields with the ReportGuid prefix are identifiers of individual reports.
    /// Blank lines split them into blocks by the subject in their names, and the class exposes no
    /// collection of them, so each one is reached only by name.
    /// </summary>
    public static readonly System.Guid ReportGuidObjectsNotProtectedFromDeletion = new("58ACB253-3A0A-40CC-9AB5-82780E658B28");
    public static readonly System.Guid ReportGuidRecentlyDeletedObjectsByCriteria = new("909971BD-08EC-420D-9D46-1073EF117648");
    public static readonly System.Guid ReportGuidRecentlyDeletedObjects = new("E3F2DA03-91A7-4227-B41B-C5BD770190CF");
    public static readonly System.Guid ReportGuidRecentlyCreatedObjects = new("AB1B5B8B-5DAD-4BB0-B355-12F197695B9D");
    public static readonly System.Guid ReportGuidDomainsWithRecycleBinDisabled = new("B8D63DA3-28AD-404B-BAD4-5110B13B8348");
    public static readonly System.Guid ReportGuidAuthenticatorAppActivation = new("FB2F9454-9F75-42D5-94EB-803E84D08401");

    /// <summary>
    /// The config-object report identifiers are separate from the similarly named ones above; for
    /// example, RecentlyCreatedConfigObjects and RecentlyCreatedObjects carry different literals.
    /// One cannot stand in for the other.
    /// </summary>
    public static readonly System.Guid ReportGuidRecentlyCreatedConfigObjects = new("E40E6C4A-7778-43BB-860B-AEC5AF062AEB");
    public static readonly System.Guid ReportGuidRecentlyDeletedConfigObjects = new("04F05541-0F24-44DA-A4E0-0D248282F422");

    public static readonly System.Guid ReportGuidComputersWithOffsiteSelfPasswordReset = new("CCAF0D75-0A49-452D-B1B4-D87400AF7CCC");
    public static readonly System.Guid ReportGuidPrinters = new("2BAB92F1-E853-44F1-A575-FD15163B996D");
    public static readonly System.Guid ReportGuidPhoneNumbers = new("7F2FC568-DB96-4274-9B0F-6B223E2D7D1D");
    public static readonly System.Guid ReportGuidEmails = new("2FEE855F-630C-479C-8F7F-B724C8FC721B");

    /// <summary>
    /// Type initialization runs once, and the runtime makes other threads wait until it finishes.
    /// Threads that reach these fields at the same moment on first use therefore all see fully
    /// assigned values, never a half-initialized class.
    /// </summary>
    public static readonly System.Guid ReportGuidAllPendingRequests = new("F24917AF-77E3-4F57-A555-1BC43A4EB014");
    public static readonly System.Guid ReportGuidRecentlyApprovedRequests = new("C8E516F4-F679-4DD8-B43F-02B38CF3799E");
    public static readonly System.Guid ReportGuidRecentlyDeniedRequests = new("377BC6CB-628E-403A-A40C-1E8647C100FC");
    public static readonly System.Guid ReportGuidRecentlyCancelledRequests = new("4531DC3E-C0DC-4422-8204-C4A793BA9F79");

    /// <summary>
    /// The public modifier on these members does not widen access beyond the assembly. The
    /// enclosing class is internal, so code outside the assembly cannot see any of these
    /// identifiers unless the assembly grants it access.
    /// </summary>
    public static readonly System.Guid ReportGuidRequestsInitiatedBySelectedUser = new("61FEE04D-A7BC-4D62-86E7-B60C13D6C999");
    public static readonly System.Guid ReportGuidMyRequests = new("F2AA0809-D525-4950-8C28-D30CB65586A9");
    public static readonly System.Guid ReportGuidRequestsForOperationsOnSpecificObject = new("89214F33-D220-419F-8DE7-8A9E594D960C");
    public static readonly System.Guid ReportGuidRequestsWaitingUserApproval = new("F09D9974-D58C-4CF1-BA54-47017FD3D580");
    public static readonly System.Guid ReportGuidMyApprovals = new("928CDDEE-7044-49AE-AE2A-7694DADF31A7");

    /// <summary>
    /// Each field is stored once for the type, not per use. Reading a field again does not parse
    /// its literal again; parsing happens only during type initialization.
    /// </summary>
    public static readonly System.Guid ReportGuidAdaxesLog = new("8F367EED-90C8-45DD-AA4D-40C3D30BB884");
    public static readonly System.Guid ReportGuidErrorsInAdaxesLog = new("FD93F93C-0380-4A26-8293-7E4834198DFE");

    public static readonly System.Guid ReportGuidManagementActivity = new("5A2828C3-36AB-44D2-836D-754162BC640E");

    public static readonly System.Guid ReportGuidManagementHistory = new("D2E6C4F9-2E7A-412C-BBB0-A0BE475A441B");

    public static readonly System.Guid ReportGuidWebInterfaceSignIns = new("704A1B7F-FEC8-438F-B440-5141C1D4F38F");

    /// <summary>
    /// The user report blocks start here. Like every block, they are a flat run of independent
    /// values with no computed relation between neighbouring fields.
    /// </summary>
    public static readonly System.Guid ReportGuidUsers = new("30E00DC3-F996-487E-8776-BB6A6AB3ED5E");
    public static readonly System.Guid ReportGuidSmartCardLogonUsers = new("AA3B23D8-D3A1-4E79-BA9B-C4491D117624");

    /// <summary>
    /// InactiveUsers and InactiveUsersAllowedToLogIn have unrelated literals. The longer name is
    /// not derived from the shorter one, and neither value can be obtained from the other.
    /// </summary>
    public static readonly System.Guid ReportGuidInactiveUsers = new("6AEF9105-F28F-4957-8EC1-E1D4CB923935");
    public static readonly System.Guid ReportGuidInactiveUsersAllowedToLogIn = new("378E2EAC-F5F0-47AC-85A4-3FC155745A2E");

    public static readonly System.Guid ReportGuidRecentlyLoggedUsers = new("CE48FFF6-C162-4A13-93C0-72A6F7DE5C81");
    public static readonly System.Guid ReportGuidNeverLoggedUsers = new("C86B5EAF-81B7-4830-91DE-9DD6491A09DD");
    public static readonly System.Guid ReportGuidLastLogon = new("F4CC82BC-C72D-42F2-AE3E-07226381E84F");
    public static readonly System.Guid ReportGuidLogonHours = new("F8BA1BCE-6D2B-4084-9EEC-8EF9E167B37C");
    public static readonly System.Guid ReportGuidLogonComputers = new("BAC53230-3526-48E5-A479-821BAD291704");
    public static readonly System.Guid ReportGuidRemoteDesktopProfiles = new("AFDA01A6-345B-45C1-8FCD-2286F9AA7907");
    public static readonly System.Guid ReportGuidRemoteControlSettings = new("26F7E36C-1FB4-4312-8062-3EB71D0DB50A");
    public static readonly System.Guid ReportGuidGuestAccounts = new("4D507ED2-B59B-4162-9FE1-064D95BA5A5D");
    public static readonly System.Guid ReportGuidDialinSettings = new("E19CC2DC-94A9-4C2E-8A11-989D1E5FBA3E");

    public static readonly System.Guid ReportGuidUsersNotProtectedFromDeletion = new("4063BF46-D0F7-4121-A21C-FE42BB5E1B7F");

    public static readonly System.Guid ReportGuidUserProfilePaths = new("47FC80BE-6356-4F93-8424-23CB4125C141");
    public static readonly System.Guid ReportGuidUsersWithLogonScript = new("56CEF1EB-F6A0-42D5-B1A3-5BE0C5EC5323");
    public static readonly System.Guid ReportGuidUsersWithoutLogonScript = new("4B90E142-FC26-41DF-8CD2-F4C18AAC5F7C");

    /// <summary>
    /// Pairs such as WithPhoto and WithoutPhoto recur throughout the class. Each half has its own
    /// literal, so both halves must be referenced by name; no rule in the code links one to the
    /// other.
    /// </summary>
    public static readonly System.Guid ReportGuidUsersWithPhoto = new("DDA056C8-F07E-4419-9E69-FEA2B0B4A989");
    public static readonly System.Guid ReportGuidUsersWithoutPhoto = new("A07A6657-EC40-4597-9992-BCA82E028835");

    public static readonly System.Guid ReportGuidUsersEnabledForSkypeForBusiness = new("5FC47DFD-B5D0-443F-8903-7D7140B27EAA");
    public static readonly System.Guid ReportGuidUsersNotEnabledForSkypeForBusiness = new("A6084392-8CD0-45BD-8045-E83A879216BC");

    public static readonly System.Guid ReportGuidUsersWithDuplicateProperties = new("952D349B-70D8-4FAA-B0F7-5C8B7170AC1B");
    public static readonly System.Guid ReportGuidUsersWithEmptyProperties = new("1D47768B-8B8C-4B94-886B-A06986233515");
    public static readonly System.Guid ReportGuidUsersWithNonEmptyProperties = new("D52B2296-5B44-4313-B794-E180F4C040E6");

    /// <summary>
    /// The same three fields, RecentlyCreated, RecentlyModified and RecentlyDeleted, recur for
    /// users, groups, computers and OUs. A caller that picks one by object kind and action must map
    /// to the field explicitly, for example with a switch, because the class provides no such
    /// mapping.
    /// </summary>
    public static readonly System.Guid ReportGuidRecentlyCreatedUsers = new("72DBCACC-DABE-43EF-A1AC-C8C258391306");
    public static readonly System.Guid ReportGuidRecentlyModifiedUsers = new("07A63F9C-FB9B-4574-A17C-6DC0306B922C");
    public static readonly System.Guid ReportGuidRecentlyDeletedUsers = new("D8E75459-2DCA-4AA7-BDA4-BD9B96187362");

    public static readonly System.Guid ReportGuidUsersWithoutHomeFolders = new("5F226C50-6EF5-4DEA-B235-F944C67A6B12");
    public static readonly System.Guid ReportGuidNonExistingNetworkHomeFolders = new("8D2E6187-EC25-48C0-8924-663F70240980");
    public static readonly System.Guid ReportGuidNotUniqueHomeFolders = new("CE2AC7B4-3247-403B-8F42-65231E28B458");
    public static readonly System.Guid ReportGuidNetworkHomeFolderSizes = new("2BBAB1AF-0A6D-4A8D-8C7C-EB9892A3F9EB");
    public static readonly System.Guid ReportGuidHomeFolders = new("03873F0D-1AEA-44CA-BEAF-925A0A4AA383");

    public static readonly System.Guid ReportGuidEnabledUsers = new("48FFCF8F-345C-414E-B07D-65C394419653");
    public static readonly System.Guid ReportGuidDisabledUsers = new("2304E928-194B-4870-9523-31BB72427657");
    public static readonly System.Guid ReportGuidLockedUsers = new("28CEEBB6-E79A-43A2-BB77-19BAB7657BA3");

    public static readonly System.Guid ReportGuidEnabledAndNotExpiredUsers = new("AA9B8782-DADC-46AB-8E1A-6DAD60008BCB");
    public static readonly System.Guid ReportGuidRecentlyExpiredUsers = new("DA7EA45D-D998-49BA-8F14-68560E694598");
    public static readonly System.Guid ReportGuidSoonToExpireUsers = new("F0FE5CA8-87E0-4857-8C02-BCB0DE8F3738");
    public static readonly System.Guid ReportGuidNonExpiringUsers = new("2F1EEBA9-D6F8-4C6F-A605-0CA3F4E2831F");
    public static readonly System.Guid ReportGuidExpiredUsers = new("9883AAFA-B79A-47FB-ABDD-13B811EE9668");
    public static readonly System.Guid ReportGuidAccountExpiration = new("00129583-6869-4E18-A89F-EB2FF0504C83");

    /// <summary>
    /// The password report identifiers span this block and the next; their order has no meaning
    /// beyond the order in which they are assigned.
    /// </summary>
    public static readonly System.Guid ReportGuidUsersChangedPasswordLongAgo = new("D802425E-5AEF-4F72-A854-220984ECFE54");
    public static readonly System.Guid ReportGuidUsersChangedPasswordRecently = new("2FE80FAF-F39D-4054-BC22-1046F2F21EFC");
    public static readonly System.Guid ReportGuidLastPasswordChange = new("81CDC12B-DFB7-459F-B539-E11F69C83B43");

    public static readonly System.Guid ReportGuidMustChangePasswordAtNextLogon = new("3E98059E-A61E-4C54-85B2-7A38F37EB38A");
    public static readonly System.Guid ReportGuidCannotChangeOwnPassword = new("E5F9D739-F9A4-47E7-9592-1A67B0C651A0");
    public static readonly System.Guid ReportGuidSoonToExpirePasswords = new("8F67088B-CED9-4C22-A58A-60B3EDE824CB");
    public static readonly System.Guid ReportGuidExpiredPasswords = new("FD44352C-BC19-44F7-AAC4-D1039BCD8959");
    public static readonly System.Guid ReportGuidReversiblePasswords = new("0D859D78-6A6B-4A0D-8FF6-245712A4F224");
    public static readonly System.Guid ReportGuidNoPasswordComplexity = new("D939478D-35C8-499F-86B8-EA6688B7B504");
    public static readonly System.Guid ReportGuidNoPasswordRequired = new("3A37AA9C-EB07-43E4-8388-7DEC8437E1CE");
    public static readonly System.Guid ReportGuidPasswordNeverExpires = new("49A8242C-3F6B-403B-8FD0-FAAA81D91CC2");
    public static readonly System.Guid ReportGuidPasswordExpiration = new("61F6AF08-4ABF-49F2-86E3-B714F60184E6");
    public static readonly System.Guid ReportGuidPasswordPolicies = new("83A6E782-B1FC-4127-BE3B-869A04376D0A");

    /// <summary>
    /// The manager-related fields follow the With and Without pairing. Their values are arbitrary
    /// identifiers, and nothing about ordering or magnitude between them is meaningful.
    /// </summary>
    public static readonly System.Guid ReportGuidUsersWithoutManager = new("9D8C9256-066C-4030-96B3-715E7587477D");
    public static readonly System.Guid ReportGuidUsersWithManager = new("80FCE590-91E3-4C0E-91BF-FFF016091C37");
    public static readonly System.Guid ReportGuidManagers = new("60260B01-11A8-48E6-BB26-97334D30B785");
    public static readonly System.Guid ReportGuidSubordinatesOfUser = new("075F6421-DC6F-4AAA-A93E-96F520F5BD98");

    /// <summary>
    /// The owner and managed-object blocks contain My variants, such as MyManagedObjects, next to
    /// general ones. These are distinct identifiers with their own literals, not parameterized
    /// forms of one report.
    /// </summary>
    public static readonly System.Guid ReportGuidUnmanagedObjects = new("8E6AAEC2-D0BE-43D0-B0B0-23C39FB9E5E6");
    public static readonly System.Guid ReportGuidManagedObjects = new("A9D6996A-C224-499A-8257-8B7205AD1253");
    public static readonly System.Guid ReportGuidObjectOwners = new("CCCA439C-1668-4D12-B585-0EC119B43373");
    public static readonly System.Guid ReportGuidObjectsManagedByUser = new("FB151ADF-F1E8-4B78-BAD5-5CD07F740315");

    public static readonly System.Guid ReportGuidMyManagedObjects = new("A4849960-9F61-4A9F-8282-EC3CDFF035F8");
    public static readonly System.Guid ReportGuidGroupOwners = new("DD6198AE-A3A2-452E-ABAB-E10D48D24FDE");
    public static readonly System.Guid ReportGuidComputerOwners = new("92D2353B-8531-44AA-BABF-E7C82D9A5494");
    public static readonly System.Guid ReportGuidOuOwners = new("40A2D4AC-8538-4181-93C1-83B8278C51D4");

    public static readonly System.Guid ReportGuidManagedGroups = new("8A48B5C2-4225-4B17-B651-C7FF0C61DE1A");
    public static readonly System.Guid ReportGuidManagedComputers = new("D9E98CB3-AB20-481F-A4F3-480691114675");
    public static readonly System.Guid ReportGuidManagedOUs = new("4B7BF948-344C-4D2B-BE9A-948DEC36B264");

    public static readonly System.Guid ReportGuidUnmanagedGroups = new("611F39EA-1D7C-475B-8DCA-7E4BC85BBF61");
    public static readonly System.Guid ReportGuidUnmanagedComputers = new("E9D2A8DF-A5CA-410D-98A6-E02B81D5D56E");
    public static readonly System.Guid ReportGuidUnmanagedOUs = new("AE632B30-B552-42FD-A645-8820491674F8");

    /// <summary>
    /// The group report block is long but has no internal structure beyond declaration order.
    /// Inserting a field anywhere in it affects no other value.
    /// </summary>
    public static readonly System.Guid ReportGuidGroups = new("C5C5CA3F-83F2-4BF7-AB0C-6C3CC287FDBF");
    public static readonly System.Guid ReportGuidSecurityGroups = new("E9D1412B-5C5B-4FA7-B7DA-4A070DC83BCC");
    public static readonly System.Guid ReportGuidDistributionGroups = new("B816FFB0-F971-465B-8D64-32EFFE8BD2CA");
    public static readonly System.Guid ReportGuidDirectMemberCount = new("C78847ED-6BB1-45DD-A1CA-8E1A972EDA4B");
    public static readonly System.Guid ReportGuidEmptySecurityGroups = new("70700A79-45C4-46D1-B414-579F3CB9C325");
    public static readonly System.Guid ReportGuidEmptyDistributionGroups = new("79C0C123-9D32-41CB-8227-6ED3BBAE3CB8");
    public static readonly System.Guid ReportGuidEmptyGroups = new("E2532653-EAF6-4F59-9593-D302626A7575");
    public static readonly System.Guid ReportGuidGroupsNotProtectedFromDeletion = new("EFBFED58-CC20-402B-B7AD-6D8B740C82AF");
    public static readonly System.Guid ReportGuidSecurityGroupsNotProtectedFromDeletion = new("403367D6-C5F1-44A4-906C-24BB8449D990");
    public static readonly System.Guid ReportGuidRecentlyCreatedGroups = new("8A0C2C09-3306-4AD9-8F37-6FEA368D7378");
    public static readonly System.Guid ReportGuidRecentlyModifiedGroups = new("C8E395FF-5C2B-4CE0-BD54-7B533C65AE8D");
    public static readonly System.Guid ReportGuidRecentlyDeletedGroups = new("767792C1-C8FE-496C-957E-E92EA2777D28");
    public static readonly System.Guid ReportGuidGroupsWithoutDescription = new("54E7E74C-D49B-4452-83F0-E5AD93176A01");
    public static readonly System.Guid ReportGuidRuleBasedGroups = new("11C3DA99-0E61-4427-A3F3-CF5CBDD720A0");
    public static readonly System.Guid ReportGuidEmptyRuleBasedGroups = new("9F281AAA-F1D8-408A-82B4-E3BD47A60287");

    /// <summary>
    /// These fields have membership-related names such as GroupMembers and MembershipInGroups, and
    /// their literals differ. Code must choose the exact field, since a near match by name is a
    /// different identifier.
    /// </summary>
    public static readonly System.Guid ReportGuidGroupMembers = new("9726BEBC-5E6D-4FCB-8271-FEBC2A6ABDF7");
    public static readonly System.Guid ReportGuidMembershipInGroups = new("2A54CE5A-D3DA-4660-898E-1E0824FFFF63");
    public static readonly System.Guid ReportGuidObjectsMembershipInGroups = new("A4553888-C2A9-45AD-9F46-BBC50476DA24");
    public static readonly System.Guid ReportGuidUsersMembershipInGroups = new("5EA25BBB-D9C3-438C-AD86-CBD473374DA7");
    public static readonly System.Guid ReportGuidComputersMembershipInGroups = new("6F73F6BC-8C3F-4C8D-AC4E-D2FE4C5ED5C6");
    public static readonly System.Guid ReportGuidContactsMembershipInGroups = new("242C08EF-4508-4797-A1B9-5E743ABEBE89");
    public static readonly System.Guid ReportGuidNestedSecurityGroups = new("F362D87F-16E3-45B0-8B46-25940F875FF5");

    public static readonly System.Guid ReportGuidMembersOfGroups = new("A78E2BC5-8D16-4E35-8C4A-BAF14AC8995C");
    public static readonly System.Guid ReportGuidMembersOfMyManagedGroups = new("C3B67FF7-C6A7-4DB8-A801-874C683A16DB");

    /// <summary>
    /// The computer report identifiers begin here; like the rest, each is a standalone literal
    /// checked only by the Guid parser when the class initializes.
    /// </summary>
    public static readonly System.Guid ReportGuidWorkstations = new("AD30B25C-1E1F-4C2E-9409-F4EF6232C34C");
    public static readonly System.Guid ReportGuidServers = new("5488F9A4-3E0A-49CB-BCC9-E8C080CDC80C");
    public static readonly System.Guid ReportGuidDomainControllers = new("3392B007-153C-43A0-AEAC-4C8EAE1CBB6C");
    public static readonly System.Guid ReportGuidRODCs = new("FC25CC74-EB4A-4EE1-9B68-27FBB1664047");
    public static readonly System.Guid ReportGuidAllComputers = new("846B7E5F-F5A8-4502-8B1A-756544621FC4");
    public static readonly System.Guid ReportGuidEnabledComputers = new("F271D8FA-0288-4CE3-8E23-B6ABD7FD9D52");
    public static readonly System.Guid ReportGuidDisabledComputers = new("C1E62E54-817E-40DC-991B-C089B2334FA9");

    public static readonly System.Guid ReportGuidComputersTrustedForDelegation = new("E7A27041-F504-4FCD-8832-EF042C9BBEE6");

    public static readonly System.Guid ReportGuidInactiveComputers = new("E203A648-3806-4782-BDBF-3C37C7DB900F");
    public static readonly System.Guid ReportGuidActiveComputers = new("21CD7144-7F76-4976-B76F-D3DB477F55E1");
    public static readonly System.Guid ReportGuidNeverLoggedComputers = new("784CB046-744F-4133-9AFF-0152C46B8E97");
    public static readonly System.Guid ReportGuidComputerOperatingSystems = new("7FA50FB9-F646-4FCB-B4D9-299BB8D083DC");
    public static readonly System.Guid ReportGuidComputersWithoutDescription = new("2541A6FA-A796-4840-B40C-796D004AE7C4");
    public static readonly System.Guid ReportGuidComputersNotProtectedFromDeletion = new("EBF0E5D7-C93B-4CF8-9ADD-067E1B42FB89");

    public static readonly System.Guid ReportGuidRecentlyCreatedComputers = new("530785AF-B909-4F10-AFA7-B945ACAFE0BC");
    public static readonly System.Guid ReportGuidRecentlyModifiedComputers = new("CA5CDA08-5E87-4EF9-BD0C-AFCB91370C1E");
    public static readonly System.Guid ReportGuidRecentlyDeletedComputers = new("F7BDD788-E181-46B8-AD5D-FAE12C1D13A8");

    /// <summary>
    /// The OU report identifiers; the All, RecentlyCreated, RecentlyModified and RecentlyDeleted
    /// fields here are separate from the similarly named user, group and computer fields above.
    /// </summary>
    public static readonly System.Guid ReportGuidAllOUs = new("9DCC0326-359B-4F1B-B194-5158830F440D");
    public static readonly System.Guid ReportGuidRecentlyCreatedOUs = new("C421DB6A-DCDE-4C7F-AEB3-D449F6EFF553");
    public static readonly System.Guid ReportGuidRecentlyModifiedOUs = new("BB89C0C1-DBE0-42EB-99F4-E1AA2C146E85");
    public static readonly System.Guid ReportGuidRecentlyDeletedOUs = new("4991FC09-1C29-43F1-8EC3-445D7568CA9E");

    public static readonly System.Guid ReportGuidGpoLinkedOUs = new("33FC15A1-C867-404F-87B5-86AFFAF7D7E0");

    public static readonly System.Guid ReportGuidOUsWithBlockedGpoInheritance = new("9C736085-4457-43F0-9A6C-E72B3BEEDC66");
    public static readonly System.Guid ReportGuidOUsWithoutDescription = new("145B81E8-5100-4A92-BBBA-66F7B4665242");
    public static readonly System.Guid ReportGuidOUsNotProtectedFromDeletion = new("B598D9A9-4DB7-45BF-B3CE-145BE076FC2A");
    public static readonly System.Guid ReportGuidEmptyOUs = new("D52F46A9-9E68-4D34-940C-1D3A1E34B0FA");
    public static readonly System.Guid ReportGuidOUsWithObjectTypes = new("E1DE708C-298D-4F1D-B707-4EB95FDBB26A");

    public static readonly System.Guid ReportGuidObjectsInSelectedOU = new("AF7F3A2E-D106-42F9-BAFB-12DB79DD1BA0");
    public static readonly System.Guid ReportGuidObjectsInOUs = new("8C09BCC4-3649-4FD5-B6A4-264A1A6F9283");
    public static readonly System.Guid ReportGuidObjectsInMyManagedOUs = new("96773FE5-A0B2-485E-B60E-3DBB3C817DFD");

    /// <summary>
    /// The mailbox block is the largest in the class. Each entry still costs only one parse at
    /// initialization, and entries are assigned in the order shown.
    /// </summary>
    public static readonly System.Guid ReportGuidUserMailboxes = new("1DF7AF78-7F7A-4EDB-928E-3FE0092DDEEE");
    public static readonly System.Guid ReportGuidLinkedMailboxes = new("1470B34C-A777-45A6-9D7D-919691F98DAC");
    public static readonly System.Guid ReportGuidSharedMailboxes = new("042C478E-1CFC-41D6-B2D0-C98F99EB7B88");
    public static readonly System.Guid ReportGuidLegacyMailboxes = new("D7B36517-9120-4A06-9B6B-422CD54AE5CB");
    public static readonly System.Guid ReportGuidRoomMailboxes = new("0D3C7BB7-9443-4630-82C2-4C217258EBF2");
    public static readonly System.Guid ReportGuidEquipmentMailboxes = new("B3E4D12F-7F94-4CA9-93D6-706E5B5817AC");
    public static readonly System.Guid ReportGuidArbitrationMailboxes = new("3B8EA1DB-6B42-4F97-9F8B-EDD4884FFF72");
    public static readonly System.Guid ReportGuidDiscoveryMailboxes = new("BD0F3B94-7EE6-4DC3-A737-4229171E3235");
    public static readonly System.Guid ReportGuidPublicFolderMailboxes = new("0BEE5ABF-B05D-44F0-8B89-527DDE4BB789");
    public static readonly System.Guid ReportGuidTeamMailboxes = new("2CC37D46-1563-4DEF-A29D-2DDF90A170AF");
    public static readonly System.Guid ReportGuidMonitoringMailboxes = new("1D34F6E2-9628-480F-B760-E0E8739ABFFD");
    public static readonly System.Guid ReportGuidGroupMailboxes = new("963A4455-2A18-41AA-8116-ABE11BC60ADD");
    public static readonly System.Guid ReportGuidLinkedRoomMailboxes = new("67680252-1D4F-4CB2-9A7F-9D1131656FF8");
    public static readonly System.Guid ReportGuidAuditLogMailboxes = new("517220FB-E31D-4EC7-9226-139EC6CD3CED");
    public static readonly System.Guid ReportGuidRemoteUserMailboxes = new("7A2F2CB3-092F-4835-B810-BE57EA4B469B");
    public static readonly System.Guid ReportGuidRemoteRoomMailboxes = new("412F881F-4734-4143-AEC4-10ACAE210504");
    public static readonly System.Guid ReportGuidRemoteEquipmentMailboxes = new("E99DF51A-41E6-4E30-A96A-2FEA021312DE");
    public static readonly System.Guid ReportGuidRemoteSharedMailboxes = new("3A3B7697-6418-47D5-AE5D-FF963A830765");
    public static readonly System.Guid ReportGuidRemoteTeamMailboxes = new("C0536C0C-3941-4B74-AA1D-54508602A717");
    public static readonly System.Guid ReportGuidRemoteGroupMailboxes = new("F061BDEA-E2F5-4E52-8954-939B9BB8AAA4");
    /// <summary>
    /// The Default and Custom fields in this block come in pairs with independent literals. Nothing
    /// connects a Default field to its Custom partner except the name.
    /// </summary>
    public static readonly System.Guid ReportGuidDefaultStorageQuotas = new("CD7DBAC8-A5A8-461A-A329-62B20610AFC3");
    public static readonly System.Guid ReportGuidCustomStorageQuotas = new("E296D8CA-08A8-4846-9085-B61E4A309F3F");
    public static readonly System.Guid ReportGuidDefaultDeletedItemRetention = new("47B34D8A-5397-4CF8-B708-76A8C050728F");
    public static readonly System.Guid ReportGuidCustomDeletedItemRetention = new("6F48FFF0-79D0-4CC7-A311-99C683CC581A");
    public static readonly System.Guid ReportGuidDefaultSendingMessageSize = new("E256C9CC-2370-40D7-910A-FCA60559323F");
    public static readonly System.Guid ReportGuidCustomSendingMessageSize = new("5830823F-236F-42DE-B044-9DE78B457517");
    public static readonly System.Guid ReportGuidDefaultReceivingMessageSize = new("74D5392E-04BD-4AC0-B4BA-AE27858CBF65");
    public static readonly System.Guid ReportGuidCustomReceivingMessageSize = new("9A9BDCA5-D8AC-4DAE-A5EF-2783F501BF06");
    public static readonly System.Guid ReportGuidDefaultMaximumRecipients = new("E3AA19BB-80CB-4E3D-960C-63E0BE3B6E94");
    public static readonly System.Guid ReportGuidCustomMaximumRecipients = new("8756D83F-F2A0-439A-A54A-262E1E08CEFE");
    public static readonly System.Guid ReportGuidAcceptMessagesFromEveryone = new("BB8E4B67-526F-4729-B079-3FB6BD30BBCE");
    public static readonly System.Guid ReportGuidAcceptMessagesFromMyOrganization = new("39DBEC48-DE82-4464-A0EF-1AB92CFBF128");
    public static readonly System.Guid ReportGuidAcceptMessagesFromSpecificSenders = new("C533F754-8AD9-4C2D-A967-0E2195290343");
    public static readonly System.Guid ReportGuidRejectMessagesFromSpecificSenders = new("28BDF247-1C1F-4AB5-A7B3-C506DA161897");

    /// <summary>
    /// The mail-enabled recipient identifiers, like every field, can be used directly in switch
    /// case labels only through pattern matching or if chains, because static readonly fields are
    /// not compile-time constants.
    /// </summary>
    public static readonly System.Guid ReportGuidAllMailEnabledRecipients = new("59997657-8AEB-4A82-B494-DD23AC3B0AD4");
    public static readonly System.Guid ReportGuidMailEnabledUsers = new("16DDD8C1-A079-4460-AF0A-9E748749A77C");
    public static readonly System.Guid ReportGuidMailEnabledContacts = new("144A4F50-3DC5-4462-A859-1E75EBCDD8A3");
    public static readonly System.Guid ReportGuidMailEnabledSecurityGroups = new("3A9234AA-3FE5-43BD-97AF-75A393539257");
    public static readonly System.Guid ReportGuidMailEnabledDistributionLists = new("85675C98-FDD0-4972-B9E1-539B05E6F293");
    public static readonly System.Guid ReportGuidMailEnabledGroups = new("3D468A41-8A3E-4F3E-8436-F2A2D56B1404");
    public static readonly System.Guid ReportGuidMailEnabledGroupsWithoutModerators = new("9C680F4A-D65C-452B-90BE-A54FDBE417C3");
    public static readonly System.Guid ReportGuidMailEnabledGroupsWithModerators = new("BD0531E2-6488-4875-8C96-ED6E03A9E35F");

    /// <summary>
    /// Enabled and Disabled pairs run through this block. A Disabled identifier is its own literal
    /// and is not obtained by changing the Enabled one, so code testing either state must name both
    /// fields.
    /// </summary>
    public static readonly System.Guid ReportGuidOwaForDevicesEnabled = new("2C689BB5-EBCF-415D-A582-D9653C959E35");
    public static readonly System.Guid ReportGuidOwaForDevicesDisabled = new("0FB8B4D0-75E6-4F9E-89C2-0012F13E4B37");
    public static readonly System.Guid ReportGuidOutlookWebAppEnabled = new("8A06F3B7-03CC-48FD-A0F6-BB2F50DDDCA7");
    public static readonly System.Guid ReportGuidOutlookWebAppDisabled = new("C0DC6DE9-0BDF-419A-91B5-63ACF12448D4");
    public static readonly System.Guid ReportGuidPop3Enabled = new("B94617C4-01D5-4090-A671-66132CDBDD8D");
    public static readonly System.Guid ReportGuidPop3Disabled = new("4DF25CA9-6446-4E9B-A266-D3C1F2329B9B");
    public static readonly System.Guid ReportGuidImapEnabled = new("32CDAF86-BD92-4BF9-8FD1-534F66E866BC");
    public static readonly System.Guid ReportGuidImapDisabled = new("6B35F3A8-3335-4DBE-9954-2560324D4067");
    public static readonly System.Guid ReportGuidMapiEnabled = new("1021A7F9-DA0C-41C4-B241-2924C0F38E7D");
    public static readonly System.Guid ReportGuidMapiDisabled = new("59A70C89-64D2-42C1-8793-20E30316C294");
    public static readonly System.Guid ReportGuidActiveSyncEnabled = new("7A7A5A8B-5F70-4B35-97CD-343FDABEB790");
    public static readonly System.Guid ReportGuidActiveSyncDisabled = new("A3A2B8DF-11A6-4256-8669-64DAD260F44D");
    public static readonly System.Guid ReportGuidUnifiedMessagingEnabled = new("52924F9D-25AF-4E11-8063-525B019B306F");
    public static readonly System.Guid ReportGuidUnifiedMessagingDisabled = new("686183A6-75B5-4734-8B87-B28F9F9B39FD");

    /// <summary>
    /// The hold and archiving fields follow the same Enabled and Disabled pairing; their literals
    /// are as unrelated to each other as those of any other pair.
    /// </summary>
    public static readonly System.Guid ReportGuidRetentionHoldEnabled = new("09A3DF28-32C7-413C-AFBF-8B0529DF1033");
    public static readonly System.Guid ReportGuidRetentionHoldDisabled = new("682B5886-F6D8-478D-A1DE-62F9AC4C368E");
    public static readonly System.Guid ReportGuidLitigationHoldEnabled = new("DFE96005-19E8-4433-8095-3B09BD2609FC");
    public static readonly System.Guid ReportGuidLitigationHoldDisabled = new("3CA8973C-103C-489F-8D4D-EEB8AE195C31");
    public static readonly System.Guid ReportGuidArchivingEnabled = new("42BE6D31-7A4E-47D7-B840-1BA918CCAEE2");
    public static readonly System.Guid ReportGuidArchivingDisabled = new("BBA157AD-6116-45B8-B8E1-F475E329057A");

    /// <summary>
    /// ReportGuidLitigationHold and ReportGuidArchiving are distinct from the
    /// LitigationHoldEnabled, LitigationHoldDisabled, ArchivingEnabled and ArchivingDisabled fields
    /// above. A caller wanting the combined identifier must use these fields, not either half of a
    /// pair.
    /// </summary>
    public static readonly System.Guid ReportGuidEmailConnectivity = new("87D96D51-F637-4BE8-A129-174E6F2A6CD5");
    public static readonly System.Guid ReportGuidPhoneAndVoiceFeatures = new("B7415426-ECCF-49A3-8712-C683028CF898");
    public static readonly System.Guid ReportGuidLitigationHold = new("3B8233A3-D263-4FF0-BF71-66BCFB6D8493");
    public static readonly System.Guid ReportGuidArchiving = new("EF2EF2C7-6DD1-4650-B015-25C533B15FDA");

    /// <summary>
    /// ReportGuidAllMailboxes has a literal of its own. It is not a union of the individual mailbox
    /// identifiers, and comparing against it matches only objects stored with exactly this value.
    /// </summary>
    public static readonly System.Guid ReportGuidAllMailboxes = new("5DF3E22E-15E4-4593-A5A7-1E6D6A1E5FE8");
    public static readonly System.Guid ReportGuidRemoteMailboxes = new("01293890-D255-4F00-9D50-C19A03ED2DE5");
    public static readonly System.Guid ReportGuidUsersWithoutMailbox = new("D37535D2-18CE-4B9C-80E5-38141C57FE69");
    public static readonly System.Guid ReportGuidMailboxesWithForwarding = new("DE548762-000B-4891-9599-72E1FEEDE466");
    public static readonly System.Guid ReportGuidHiddenFromAddressLists = new("D32B462A-E167-46E3-A84F-4728865DBBC4");

    /// <summary>
    /// ReportOverviewGuid fields form a separate family from the ReportGuid ones. Matching names,
    /// such as ReportGuidUsers and ReportOverviewGuidUsers, carry different literals, so the two
    /// are not interchangeable.
    /// </summary>
    public static readonly System.Guid ReportOverviewGuidUsers = new("4CAF0921-F7E6-4DE4-9452-8131406E61C3");
    public static readonly System.Guid ReportOverviewGuidGroups = new("12EB90E2-08DA-4CC4-9962-EA630B59BB5D");
    public static readonly System.Guid ReportOverviewGuidComputers = new("62ED0824-C909-4B59-BB48-5E244BE276D5");
    public static readonly System.Guid ReportOverviewGuidOUs = new("2A2CAA81-9034-4EF0-BE40-2516C4C497D7");
    public static readonly System.Guid ReportOverviewGuidExchange = new("C64521A4-43B6-4A27-A384-53165FA6F2F0");
    public static readonly System.Guid ReportOverviewGuidRiskAnalysis = new("523AD22C-5F41-4802-BF29-583438E2E746");
    public static readonly System.Guid ReportOverviewGuidCleanup = new("80E58FA4-8C8F-4A39-A9E3-1296086FBBD6");

    /// <summary>
    /// The three schedule identifiers end the class. They are declared last, so they are assigned
    /// last during initialization, though no other field depends on them.
    /// </summary>
    public static readonly System.Guid ReportScheduleGuidDaily = new("40077076-1B10-42A5-8A1D-F7D050B12405");
    public static readonly System.Guid ReportScheduleGuidWeekly = new("15AA384F-36F9-405C-B19C-812D60722716");
    public static readonly System.Guid ReportScheduleGuidMonthly = new("13A61C9D-21AF-466D-8117-CDA07BDA17BB");
}
