/*
 * Holds a fixed set of named Guid values that other code reads through public fields. Each value
 * is parsed from a string literal once, when the class is first used. The class has no methods and
 * keeps no other state; regions only group the values by name. Every field is static readonly and
 * Guid is a value type, so readers get a copy and cannot replace or change the stored value.
 */
using System;

namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// A static class cannot be instantiated or inherited, so these fields are the class's only
    /// surface.
    /// </summary>
    public static class ObjectClassGuids
    {
        #region LDAP Object Classes

        /// <summary>
        /// The braced "{...}" spelling and the bare hyphenated spelling used further down both
        /// parse to the same 16 bytes, so the choice of style has no effect on equality or hashing.
        /// </summary>
        public static readonly Guid Top = new Guid("{BF967AB7-0DE6-11D0-A285-00AA003049E2}");
        public static readonly Guid Leaf = new Guid("{BF967A9E-0DE6-11D0-A285-00AA003049E2}");
        public static readonly Guid Device = new Guid("{BF967A8E-0DE6-11D0-A285-00AA003049E2}");


        #endregion


        #region Exchange 2003 Object Classes

        /// <summary>
        /// All field initializers run in order inside a single type initializer. If any literal
        /// failed to parse, the first access to any field of the class would throw
        /// TypeInitializationException, not only access to that field.
        /// </summary>
        public static readonly Guid MsExchConfigurationContainer = new Guid("{D03D6858-06F4-11D2-AA53-00C04FD7D83A}");
        public static readonly Guid MsExchExchangeServer = new Guid("{01A9AA9C-A981-11D2-A9FF-00C04F8EEDD8}");
        public static readonly Guid MsExchStorageGroup = new Guid("{3435244A-A982-11D2-A9FF-00C04F8EEDD8}");
        public static readonly Guid MsExchPrivateMDB = new Guid("{36145CF4-A982-11D2-A9FF-00C04F8EEDD8}");
        public static readonly Guid MsExchOrganizationContainer = new Guid("{366A319C-A982-11D2-A9FF-00C04F8EEDD8}");
        public static readonly Guid MsExchAdminGroup = new Guid("{E768A58E-A980-11D2-A9FF-00C04F8EEDD8}");

        #endregion


        #region Common Object Classes

        /// <summary>
        /// Guid cannot be declared const, so static readonly is how a fixed value is shared here.
        /// These fields are therefore not compile-time constants and cannot appear in constant case
        /// labels or as attribute arguments.
        /// </summary>
        public static readonly Guid AdmManagedDomain = new Guid("{83A5830A-2ED3-4181-B96E-0468946E4119}");
        public static readonly Guid AdmModificationLogInfo = new Guid("{A590A3F2-F331-480F-91A1-07F73CC9B37F}");
        public static readonly Guid AdmActionLogInfo = new Guid("{6E4D8583-217D-4B86-A529-D584E79FD7B3}");
        public static readonly Guid AdmConfigurationObjectContainer = new Guid("{5B3F8E25-1B50-40DA-B180-6282382AD64E}");
        public static readonly Guid AdmServiceLog = new Guid("{CAB7A180-508E-429A-91F5-9BDD1CD1B3FE}");
        public static readonly Guid AdmReportsRootContainer = new Guid("{D731277E-E960-4601-8681-A7F4A7793500}");
        public static readonly Guid AdmReportScheduledTask = new Guid("{AE027933-D55B-4994-A9D9-9FA75803CE95}");
        public static readonly Guid AdmCustomCommand = new Guid("{27A3B0E4-E179-4824-8901-117EE0940EDE}");

        public static readonly Guid AdmClientAppsContainer = new Guid("{7D50C6DD-3EE2-4C13-B6AC-F8D2E46AFF31}");
        public static readonly Guid AdmRestApiClientApp = new Guid("{82D661C9-968F-4B38-B077-069ECA082EA8}");

        public static readonly Guid AdmBusinessUnitQueries = new Guid("{69EAB56A-DAF9-4FA3-AA27-CED529E9AD66}");

        #endregion


        #region Person Object Classes

        public static readonly Guid Person = new Guid("{BF967AA7-0DE6-11D0-A285-00AA003049E2}");
        public static readonly Guid OrganizationalPerson = new Guid("{BF967AA4-0DE6-11D0-A285-00AA003049E2}");
        public static readonly Guid User = new Guid("{BF967ABA-0DE6-11D0-A285-00AA003049E2}");
        /// <summary>
        /// This literal has no braces, unlike its neighbours. Guid parsing accepts both forms, so
        /// the field compares equal to any Guid built from the same 32 hex digits.
        /// </summary>
        public static readonly Guid InetOrgPerson = new Guid("4828CC14-1437-45BC-9B07-AD6F015E5F28"); 

        #endregion


        #region Group Object Classes

        /// <summary>
        /// Also unbraced. Comparisons against this field with == or Equals check all 16 bytes, so
        /// the literal's spelling never matters to callers.
        /// </summary>
        public static readonly Guid Group = new Guid("BF967A9C-0DE6-11D0-A285-00AA003049E2");

        #endregion


        #region Printer Object Classes

        public static readonly Guid ConnectionPoint = new Guid("{5CB41ECF-0E4C-11D0-A286-00AA003049E2}");
        public static readonly Guid PrintQueue = new Guid("{BF967AA8-0DE6-11D0-A285-00AA003049E2}");

        #endregion


        #region Domain Object Classes

        public static readonly Guid BuiltinDomain = new Guid("{BF967A81-0DE6-11D0-A285-00AA003049E2}");
        /// <summary>
        /// Hex digits are parsed case-insensitively, so the lowercase spelling gives the same value
        /// as an uppercase one. Guid.ToString emits lowercase digits however the literal was
        /// written.
        /// </summary>
        public static readonly Guid Domain = new Guid("{19195a5a-6da0-11d0-afd3-00c04fd930c9}");
        public static readonly Guid DomainDns = new Guid("{19195a5b-6da0-11d0-afd3-00c04fd930c9}");

        #endregion


        #region OU Object Classes

        public static readonly Guid Contact = new Guid("{5CB41ED0-0E4C-11D0-A286-00AA003049E2}");
        /// <summary>
        /// A Guid built from the same digits taken from another source, such as a byte array in
        /// matching byte order, compares equal to this field.
        /// </summary>
        public static readonly Guid OrganizationalUnit = new Guid("BF967AA5-0DE6-11D0-A285-00AA003049E2");

        #endregion


        #region Computer Object Classes

        public static readonly Guid Computer = new Guid("{BF967A86-0DE6-11D0-A285-00AA003049E2}");

        #endregion


        #region Container Object Classes

        public static readonly Guid Container = new Guid("{BF967A8B-0DE6-11D0-A285-00AA003049E2}");
        public static readonly Guid MsDsDevice = new Guid("5DF2B673-6D41-4774-B3E8-D52E8EE9FF99");

        #endregion


        #region Admin object classes

        /// <summary>
        /// Fields in this region mix braced and bare literals. Both spellings parse to equal Guid
        /// values, so callers can compare against any of them the same way.
        /// </summary>
        public static readonly Guid AdmRole = new Guid("{748D3B0A-702D-4A9E-80FF-8C4099A6EB1E}");
        public static readonly Guid AdmBusinessRule = new Guid("{5D287090-755F-4591-A1C4-8D785976DE0B}");
        public static readonly Guid AdmPropertyPattern = new Guid("506F4627-80F1-4F88-A457-C9BCE1912099");
        public static readonly Guid AdmPropertyPatternContainer = new Guid("AA9F5D84-0C23-4D34-8210-11A38035EE9A");
        public static readonly Guid AdmScheduledTask = new Guid("626C0836-B4CF-498E-BE66-5DDC3AB776A7");
        public static readonly Guid AdmReportCategory = new Guid("53229483-8ED6-4AF4-AE4C-BC2CBF089016");
        public static readonly Guid AdmReport = new Guid("BEAA1A27-97A2-440F-BB37-88ED50A89765");
        public static readonly Guid AdmReportOverview = new Guid("0A711A84-40BC-4B35-99FC-BBE9EB74A6B0");

        #endregion


        #region Admin object classes related to mailbox

        /// <summary>
        /// Every field here uses the bare uppercase form. Parsing normalises case and braces, so
        /// this region behaves the same as the others.
        /// </summary>
        public static readonly Guid AdmRoomMailbox = new Guid("A7419CEB-84B8-440A-AF66-462FA3E006C6");
        public static readonly Guid AdmEquipmentMailbox = new Guid("69E51F5A-8D58-4ED9-8798-F9EB794A687D");
        public static readonly Guid AdmLinkedMailbox = new Guid("9D44CC8B-A3A3-490E-AF13-C9098785029A");
        public static readonly Guid AdmPublicFolderMailbox = new Guid("6CCDAAB1-1DF6-483B-A2F1-EC6F9996B191");
        public static readonly Guid AdmSystemMailbox = new Guid("CA8A8DCF-E30B-4A86-8F72-3EB53B35F11E");

        #endregion


        #region Admin Managed Domain Related Object Classes

        public static readonly Guid AdmWebUITypeConfiguration = new Guid("{27C91CFA-50AB-4C92-9152-DB0676808DD5}");
        public static readonly Guid AdmWebUICommonSignInConfiguration = new Guid("{86D8E598-8C08-4143-AF31-05F5F08DB658}");

        #endregion


        #region Logon GUIDs object classes

        public static readonly Guid AdmAuthTicketIdInvalidation = new Guid("{F8827A3B-6150-4063-885A-F4E7CB7F7F1F}");
        public static readonly Guid AdmAuthTicketInvalidationContainer = new Guid("{5CBBAC45-D83E-4AF0-892A-A0A7476246C6}");

        /// <summary>
        /// The lowercase, unbraced spelling still parses to an ordinary Guid equal to the uppercase
        /// form of the same digits.
        /// </summary>
        public static readonly Guid AdmAccountTokenContainer = new Guid("fdf621a8-14a9-4fd3-8e2f-86a93f99febc");
        public static readonly Guid AdmAccountToken = new Guid("da75f919-babf-465c-9dd1-ef42fcd4bdee");


        #endregion


        #region DeltaSync class

        /// <summary>
        /// This region holds a single value. Like every other field, it is assigned once in the
        /// type initializer and then only read.
        /// </summary>
        public static readonly Guid AdmManagedDomainBackup = new Guid("aa73b202-0321-4ecc-a1b5-fa949a70354d");

        #endregion


        #region OnAzure classes

        /// <summary>
        /// These lowercase literals follow the same parsing rules as the rest. Equality against
        /// values produced elsewhere depends only on the digits, not on how they were written.
        /// </summary>
        public static readonly Guid AdmAzureSyncedUser = new Guid("2f4a1a36-22f3-4542-b6bc-85b97817951d");
        public static readonly Guid AdmAzureSyncedGroup = new Guid("ee049c07-0c44-4dff-8840-f0366730178b");
        public static readonly Guid AdmAzureDomainDns = new Guid("0fb510bf-d3e0-4f17-ab8c-c385f5bac8fe");
        public static readonly Guid AdmAzureOrganizationalUnit = new Guid("50e783ef-8fa7-4c41-bef5-01ca4c3c912e");
        public static readonly Guid AdmAzureDeletedObjectContainer = new Guid("e531e4c9-9f82-45da-9caa-3abcab3f5286");
        #endregion
    }
}
