/*
 * Keeps one shared, case-insensitive map from virtual column names to small nested objects that
 * each derive one computed value from a directory search result. Each column object lists the
 * attributes it needs fetched (GetPropertiesToLoad), turns a search result into a raw value
 * (GetRawValue), and can supply display text (FormatValue), a sort comparer (ValueComparer) and a
 * labelled, weighted group (GetGroupForValue). The map is built once, on first use of the Columns
 * getter, under a lock on the singleton instance. GetColumn and IsVirtualColumn both read that
 * map, so either call triggers the build. Most columns answer only for certain object types
 * (users, computers, groups) and return null for the rest.
 */
namespace Daldalio.Adaxes.Utils.ColumnValues;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;

/// <summary>
/// Contains a list of Adaxes virtual column names.
/// </summary>
public class AdaxesVirtualColumns
{
    /// <summary>
    /// This property is a singleton. Thread sync is done with the standard pattern:
    /// <see href="http://msdn.microsoft.com/en-us/library/ff650316.aspx"/>
    /// </summary>
    private static readonly AdaxesVirtualColumns instance = new AdaxesVirtualColumns();

    #region Column Name Constants

    #region Multi-Object Virtual Columns

    /// <summary>
    /// The Parent column for objects returned from search results.
    /// Returns object's parent DN.
    /// </summary>
#pragma warning disable SA1310
    public const string Parent = "adm-VirtualColumnParent";
#pragma warning restore SA1310

    /// <summary>
    /// The Domain column for objects returned from search results.
    /// Returns object's domain name.
    /// </summary>
#pragma warning disable SA1310
    public const string Domain = "adm-VirtualColumnDomain";
#pragma warning restore SA1310

    /// <summary>
    /// The Type column for all objects returned from search results.
    /// Returns object's object type (Organizational unit, user, etc.).
    /// </summary>
#pragma warning disable SA1310
    public const string Type = "adm-VirtualColumnType";
#pragma warning restore SA1310

    /// <summary>
    /// Indicates whether the user account has expired.
    /// </summary>
    public const string AccountExpired = "adm-VirtualColumnAccountExpired";

    /// <summary>
    /// Indicates whether the user account has been locked.
    /// </summary>
    public const string AccountLockedOut = "adm-VirtualColumnAccountLockedOut";

    /// <summary>
    /// Indicates whether the user's account is not delegated.
    /// In ADUC this option is named "Account is sensitive and cannot be delegated".
    /// </summary>
    public const string CannotBeDelegated = "adm-VirtualColumnCannotBeDelegated";

    /// <summary>
    /// Indicates whether the computer's or user's account is disabled.
    /// </summary>
    public const string Disabled = "adm-VirtualColumnDisabled";

    /// <summary>
    /// Indicates whether the user's account does not require Kerberos pre-authentication.
    /// </summary>
    public const string KerberosPreAuthNotRequired = "adm-VirtualColumnKerberosPreAuthNotRequired";

    /// <summary>
    /// Indicates whether the user should change password at next logon.
    /// </summary>
    public const string MustChangePassword = "adm-VirtualColumnMustChangePassword";

    /// <summary>
    /// Indicates whether the user's password has expired.
    /// </summary>
    public const string PasswordExpired = "adm-VirtualColumnPasswordExpired";

    /// <summary>
    /// Indicates whether the user's password does not expire.
    /// </summary>
    public const string PasswordNeverExpires = "adm-VirtualColumnPasswordNeverExpires";

    /// <summary>
    /// Indicates whether the user's password is not required.
    /// </summary>
    public const string PasswordNotRequired = "adm-VirtualColumnPasswordNotRequired";

    /// <summary>
    /// Indicates whether the computer's account is a read-only domain controller's account.
    /// </summary>
    public const string ReadOnlyDomainController = "adm-VirtualColumnReadOnlyDomainController";

    /// <summary>
    /// Indicates whether the user's password is stored using reversible encryption.
    /// </summary>
    public const string ReversiblePassword = "adm-VirtualColumnReversiblePassword";

    /// <summary>
    /// Indicates whether smart card is required for interactive login.
    /// </summary>
    public const string SmartCardRequired = "adm-VirtualColumnSmartcardRequired";

    /// <summary>
    /// Indicates whether the computer's or user's account is trusted
    /// for delegation.
    /// </summary>
    public const string TrustedForDelegation = "adm-VirtualColumnTrustedForDelegation";

    /// <summary>
    /// Indicates whether the user's account uses AES keys.
    /// </summary>
    public const string UseAes = "adm-VirtualColumnUseAes";

    /// <summary>
    /// Indicates whether the computer's or user's account uses DES encryption types.
    /// </summary>
    public const string UseDesEncryptionTypes = "adm-VirtualColumnUseDesEncryptionTypes";

    /// <summary>
    /// Indicates whether the group is a security group.
    /// </summary>
    public const string SecurityGroup = "adm-VirtualColumnGroupTypeNoScope";

    /// <summary>
    /// Indicates the scope of the group. For on-premises AD groups, is one of <see cref="ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP"/>,
    /// <see cref="ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP"/> and <see cref="ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP"/>;
    /// for Azure AD groups, is empty.
    /// </summary>
    public const string GroupScope = "adm-VirtualColumnGroupScope";

    /// <summary>
    /// Indicates the combination of scope and type of the group. This virtual property is a combination
    /// of <see cref="SecurityGroup"/> and <see cref="GroupScope"/>.
    /// </summary>
    public const string GroupType = "adm-VirtualColumnGroupTypeAndScope";

    /// <summary>
    /// Indicates the type of the computer: "Member Computer",
    /// "Read only domain controller" or "Domain controller".
    /// </summary>
    public const string ComputerType = "adm-VirtualColumnComputerType";

    /// <summary>
    /// A list of authenticator apps the user has connected to their account.
    /// </summary>
    public const string AuthenticatorApps = "adm-VirtualColumnAuthenticatorApps";

    /// <summary>
    /// Indicates group membership type of group: assigned or rule-based.
    /// </summary>
    public const string GroupMembershipType = "adm-VirtualColumnGroupMembershipType";

    /// <summary>
    /// Indicates update schedule of rule-based group.
    /// </summary>
    public const string GroupMembershipUpdateSchedule = "adm-VirtualColumnGroupMembershipUpdateSchedule";

    /// <summary>
    /// Indicates last update duration of rule-based group membership.
    /// </summary>
    public const string GroupMembershipLastUpdateDuration = "adm-VirtualColumnGroupMembershipLastUpdateDuration";

    /// <summary>
    /// Indicates visibility option of group.
    /// </summary>
    public const string Visibility = "adm-VirtualColumnVisibility";

    /// <summary>
    /// Indicates the type of the directory the object resides in: on-premises or Azure AD.
    /// </summary>
    public const string DirectoryType = "adm-VirtualColumnDirectoryType";

    /// <summary>
    /// Indicates whether the user is a guest.
    /// </summary>
    public const string Guest = "adm-VirtualColumnGuest";
    #endregion Multi-Object Virtual Columns
    #endregion Column Name Constants

    /// <summary>
    /// Private lock object for the one-time build of the column map; no code outside this instance
    /// can take the same lock.
    /// </summary>
    private readonly object syncRoot = new object();
    /// <summary>
    /// Null until the Columns getter first runs; from then on it holds the one map built by
    /// CreateColumns, and nothing in this class reassigns it.
    /// </summary>
    private Dictionary<string, AdaxesVirtualColumn> columns;

    /// <summary>
    /// Gets the singleton instance of <see cref="AdaxesVirtualColumns"/> class.
    /// </summary>
    public static AdaxesVirtualColumns Instance => instance;

    /// <summary>
    /// Lazily builds and returns the name-to-column map. Both public lookups go through this
    /// getter, so whichever is called first, on whatever thread, pays for creating every column
    /// object at once.
    /// </summary>
    internal Dictionary<string, AdaxesVirtualColumn> Columns
    {
        get
        {
            // The check outside the lock lets every call after the first return at once without
            // contending for the lock.
            if (this.columns == null)
            {
                lock (this.syncRoot)
                {
                    // Checked again inside the lock because another thread may have finished the
                    // build while this one waited. Without this second check CreateColumns could
                    // run twice, and two callers could end up holding different map instances.
                    if (this.columns == null)
                    {
                        this.columns = CreateColumns();
                    }
                }
            }

            return this.columns;
        }
    }

    /// <summary>
    /// Gets the virtual column description.
    /// </summary>
    /// <param name="col">Virtual column name.</param>
    /// <returns>Virtual column description.</returns>
    public AdaxesVirtualColumn GetColumn(string col)
    {
        // Unknown names give null rather than an exception. Matching ignores case, so
        // "ADM-VIRTUALCOLUMNPARENT" finds the Parent column. A null name makes the Dictionary
        // lookup throw ArgumentNullException.
        return this.Columns.TryGetValue(col, out AdaxesVirtualColumn value) ? value : null;
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="col"/> is a virtual Adaxes column
    /// name. The comparison is case-insensitive.
    /// </summary>
    /// <param name="col">Column name.</param>
    /// <returns><see langword="true"/> if the <paramref name="col"/> is a virtual Adaxes column
    /// name. The comparison is case-insensitive.</returns>
    public bool IsVirtualColumn(string col)
    {
        // Same case-insensitive lookup as GetColumn, reporting only whether the name is
        // registered. Like GetColumn, it builds the map on first use.
        return this.Columns.ContainsKey(col);
    }

    private static Dictionary<string, AdaxesVirtualColumn> CreateColumns()
    {
        // The OrdinalIgnoreCase comparer is what makes both lookups ignore case. A collection
        // initializer calls Add, which throws ArgumentException on a duplicate key, so two name
        // constants that differ only in case would make the first access to Columns fail. Thirteen
        // names share AdaxesVirtualColumnAccountOptions, which chooses its bit mask from the name
        // passed in. GroupScope and GroupType share AdaxesVirtualColumnGroupType and differ only
        // in the onlyScope argument.
        return new Dictionary<string, AdaxesVirtualColumn>(StringComparer.OrdinalIgnoreCase)
        {
            { Parent, new AdaxesVirtualColumnParent() },
            { Domain, new AdaxesVirtualColumnDomain() },
            { Type, new AdaxesVirtualColumnType() },
            { AccountExpired, new AdaxesVirtualColumnAccountExpired() },
            { AccountLockedOut, new AdaxesVirtualColumnAccountOptions(AccountLockedOut) },
            { PasswordExpired, new AdaxesVirtualColumnAccountOptions(PasswordExpired) },
            { UseAes, new AdaxesVirtualColumnAccountOptions(UseAes) },
            { ReadOnlyDomainController, new AdaxesVirtualColumnRoDc() },
            { CannotBeDelegated, new AdaxesVirtualColumnAccountOptions(CannotBeDelegated) },
            { Disabled, new AdaxesVirtualColumnAccountOptions(Disabled) },
            { KerberosPreAuthNotRequired, new AdaxesVirtualColumnAccountOptions(KerberosPreAuthNotRequired) },
            { MustChangePassword, new AdaxesVirtualColumnAccountOptions(MustChangePassword) },
            { PasswordNeverExpires, new AdaxesVirtualColumnAccountOptions(PasswordNeverExpires) },
            { PasswordNotRequired, new AdaxesVirtualColumnAccountOptions(PasswordNotRequired) },
            { ReversiblePassword, new AdaxesVirtualColumnAccountOptions(ReversiblePassword) },
            { SmartCardRequired, new AdaxesVirtualColumnAccountOptions(SmartCardRequired) },
            { TrustedForDelegation, new AdaxesVirtualColumnAccountOptions(TrustedForDelegation) },
            { UseDesEncryptionTypes, new AdaxesVirtualColumnAccountOptions(UseDesEncryptionTypes) },
            { SecurityGroup, new AdaxesVirtualColumnSecurityGroup() },
            { GroupScope, new AdaxesVirtualColumnGroupType(true) },
            { GroupType, new AdaxesVirtualColumnGroupType(false) },
            { ComputerType, new AdaxesVirtualColumnComputerType() },
            { AuthenticatorApps, new AdaxesVirtualColumnAuthenticatorApps() },
            { GroupMembershipType, new AdaxesVirtualColumnGroupMembershipType() },
            { GroupMembershipUpdateSchedule, new AdaxesVirtualColumnGroupMembershipUpdateSchedule() },
            { GroupMembershipLastUpdateDuration, new AdaxesVirtualColumnGroupMembershipUpdateDuration() },
            { Visibility, new AdaxesVirtualColumnVisibility() },
            { DirectoryType, new AdaxesVirtualColumnDirectoryType() },
            { Guest, new AdaxesVirtualColumnGuest() },
        };
    }

    #region Nested Virtual Column Implementation Classes

    /// <summary>
    /// Shows the distinguished name one level above the object, worked out from the object's own DN
    /// alone.
    /// </summary>
    private class AdaxesVirtualColumnParent : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnParent);

        public override SyntaxType Syntax => SyntaxType.DN;

        public override string[] GetPropertiesToLoad()
        {
            // The value comes only from the DN returned by GetDnFromSearchResult, so no attribute
            // is listed here.
            return null;
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            string dnString = GetDnFromSearchResult(searchResult);
            // A missing or empty DN leaves the cell empty, and no parsing is attempted.
            if (string.IsNullOrEmpty(dnString))
            {
                return null;
            }

            DN dn;
            // A string the DN parser rejects yields null instead of letting InvalidDNException
            // escape to the caller that is filling the column.
            try
            {
                dn = new DN(dnString);
            }
            catch (InvalidDNException)
            {
                return null;
            }

            // A DN made only of dc components names a domain root, which has no parent inside the
            // directory tree, so the cell stays empty. For example, "DC=corp,DC=local" gives null.
            if (AreAllRdnsDcRdnTypes(dn))
            {
                return null;
            }

            // Example: "CN=User1,OU=Sales,DC=corp,DC=local" gives "OU=Sales,DC=corp,DC=local", the
            // DN with its first RDN removed.
            return dn.Parent.ToString();
        }

        /// <summary>
        /// Parent values are never grouped.
        /// </summary>
        public override ColumnValueGroup? GetGroupForValue(object value, string objectType) => null;

        /// <summary>
        /// Compares each RDN type with "dc", ignoring case, so "DC" and "dc" both count. A DN with
        /// no RDNs at all also returns true, because the loop never runs.
        /// </summary>
        private static bool AreAllRdnsDcRdnTypes(DN dn)
        {
            foreach (Rdn rdn in dn.Rdns)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals("dc", rdn.Type))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Shows the domain name for an object, derived from its DN through DisplayNameBuilder with the
    /// caller's service context.
    /// </summary>
    private class AdaxesVirtualColumnDomain : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnDomain);

        public override SyntaxType Syntax => SyntaxType.String;

        public override string[] GetPropertiesToLoad()
        {
            return null;
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            string dnString = GetDnFromSearchResult(searchResult);
            if (string.IsNullOrEmpty(dnString))
            {
                return null;
            }

            try
            {
                // Parsing and domain lookup share one try block, so a malformed DN yields null
                // just as it does in the Parent column.
                return DisplayNameBuilder.GetDomainName(new DN(dnString), context);
            }
            catch (InvalidDNException)
            {
                return null;
            }
        }

        /// <summary>
        /// Domain values are never grouped.
        /// </summary>
        public override ColumnValueGroup? GetGroupForValue(object value, string objectType) => null;
    }

    private class AdaxesVirtualColumnType : AdaxesVirtualColumn
    {
        /// <summary>
        /// Maps type display names to groups, ignoring case. InetOrgPerson is folded into the
        /// "User" group with the same weight as User. The mailbox kinds keep separate labels but
        /// share one weight. These labels are fixed strings, not looked up through
        /// LocalizationContext. Any name missing from this map is handled in GetGroupForValue.
        /// </summary>
        private readonly Dictionary<string, ColumnValueGroup> groupMap = new Dictionary<string, ColumnValueGroup>(StringComparer.OrdinalIgnoreCase)
        {
            { "Organizational Unit", new ColumnValueGroup("Organizational Unit", (int)TypeGroupWeight.OU) },
            { "Container", new ColumnValueGroup("Container", (int)TypeGroupWeight.Container) },
            { "User", new ColumnValueGroup("User", (int)TypeGroupWeight.User) },
            { "InetOrgPerson", new ColumnValueGroup("User", (int)TypeGroupWeight.User) },
            { "Group", new ColumnValueGroup("Group", (int)TypeGroupWeight.Group) },
            { "Room Mailbox", new ColumnValueGroup("Room Mailbox", (int)TypeGroupWeight.Mailbox) },
            { "Equipment Mailbox", new ColumnValueGroup("Equipment Mailbox", (int)TypeGroupWeight.Mailbox) },
            { "Linked Mailbox", new ColumnValueGroup("Linked Mailbox", (int)TypeGroupWeight.Mailbox) },
            { "Public Folder Mailbox", new ColumnValueGroup("Public Folder Mailbox", (int)TypeGroupWeight.Mailbox) },
            { "System Mailbox", new ColumnValueGroup("System Mailbox", (int)TypeGroupWeight.Mailbox) },
        };

        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnType);

        public override SyntaxType Syntax => SyntaxType.String;

        public override string[] GetPropertiesToLoad()
        {
            // objectClass is requested so that the on-premises branch of GetRawValue can detect it
            // in the result.
            return new string[] { "objectClass" };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            // Without a search result or a non-empty ObjectType there is nothing to name, so both
            // the on-premises and Azure branches are skipped.
            if (searchResult == null || string.IsNullOrEmpty(searchResult.ObjectType))
            {
                // no object type -- class cannot be calculated on this situation
                return null;
            }

            // try to calculate for On-Premises
            if (searchResult.ContainsProperty("objectClass"))
            {
                // On-premises objects are named from ObjectType using the schema from the context.
                // With a null context, the ?. operator passes a null schema.
                return ObjectClassNameHelper.GetObjectClassDisplayName(searchResult.ObjectType, context?.Schema, false);
            }

            // try to calculate for Azure AD
            if (searchResult.ContainsProperty("adm-ObjectType"))
            {
                // Azure objects carry their type text in adm-ObjectType, which is returned as it
                // is whenever it is a non-empty string.
                string azureObjectType = AdmSearchResult.ExtractValue(searchResult, "adm-ObjectType") as string;
                if (!string.IsNullOrEmpty(azureObjectType))
                {
                    return azureObjectType;
                }
            }

            // Fallback when neither branch produced a name, for example an Azure result whose
            // adm-ObjectType is empty. The display name of the generic "top" class is shown
            // instead of leaving the cell blank.
            return ObjectClassNameHelper.GetObjectClassDisplayName("top", context?.Schema, false);
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            // Null and non-string values get no group at all, which differs from columns that put
            // them in an "Other" group.
            if (value == null)
            {
                return null;
            }

            var typeName = value as string;
            if (typeName == null)
            {
                return null;
            }

            // Example: "InetOrgPerson" maps to label "User", weight 3. "Computer" is not in the
            // map, so it gets a new group labelled "Computer" with weight Other (100). Every
            // unmapped type therefore shares weight 100 but keeps its own label.
            return this.groupMap.TryGetValue(typeName, out ColumnValueGroup foundGroup) ? foundGroup : new ColumnValueGroup(typeName, (int)TypeGroupWeight.Other);
        }
    }

    /// <summary>
    /// Boolean column telling whether a user's account expiry time has already passed.
    /// </summary>
    private class AdaxesVirtualColumnAccountExpired : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnAccountExpired);

        public override SyntaxType Syntax => SyntaxType.Boolean;

        public override string[] GetPropertiesToLoad()
        {
            return new string[] { "accountExpires" };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            string type = searchResult.ObjectType;
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // Only user and inetOrgPerson objects get a value. Other types yield null and so land
            // in the "Other" group instead of Yes or No.
            if (!comparer.Equals(type, "user") && !comparer.Equals(type, "inetOrgPerson"))
            {
                return null;
            }

            if (!searchResult.ContainsProperty("accountExpires"))
            {
                return null;
            }

            // The attribute's Values are cast to object[]. Only the first element is used, and it
            // must be a boxed long; anything else leaves the cell null.
            var values = (object[])searchResult.GetPropertyByName("accountExpires").Values;
            if (values == null || values.Length == 0)
            {
                return null;
            }

            object firstValue = values[0];
            if (!(firstValue is long number))
            {
                return null;
            }

            // The "never" and "unspecified" markers, as recognised by AdsLargeInteger, count as
            // not expired rather than being converted to a date.
            if (AdsLargeInteger.IsNever(number) || AdsLargeInteger.IsUnspecified(number))
            {
                return false;
            }

            // The expiry is compared with local DateTime.Now at the moment of evaluation. The same
            // account can therefore read false on one pass and true on a later one once its expiry
            // time passes.
            return AdsiConvert.ToDateTime(number) < DateTime.Now;
        }

        /// <summary>
        /// Non-boolean values, including the null given to non-users, go to "Other" with weight
        /// 1000. True goes to the Yes group with weight 0 and false to the No group with weight 1,
        /// which keeps the weights ordered Yes, No, Other.
        /// </summary>
        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            bool boolValue;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            if (boolValue)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupAccountExpiredYes), 0);
            }
            else
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupAccountExpiredNo), 1);
            }
        }
    }

    /// <summary>
    /// One class serving thirteen boolean account-option columns. Each instance tests one bit mask
    /// against an account-control attribute, except MustChangePassword, which has its own rule. The
    /// mask also acts as the key that picks the column title and group labels.
    /// </summary>
    private class AdaxesVirtualColumnAccountOptions : AdaxesVirtualColumn
    {
        /// <summary>
        /// Mask used for the UseAes column. The constructor pairs it with the computed attribute,
        /// and it also serves as a case label in both switches below.
        /// </summary>
        private const int useAesKeysFlag = 0x8000000;

        /// <summary>
        /// True for the columns whose bit is read from msDS-User-Account-Control-Computed instead
        /// of userAccountControl; see AccountOptionsPropertyName.
        /// </summary>
        private readonly bool computed;
        /// <summary>
        /// Bit mask tested in GetRawValue and the switch key for titles and labels. int.MinValue
        /// marks MustChangePassword, which is not a single-bit test.
        /// </summary>
        private readonly int flag;
        /// <summary>
        /// Used only as the fallback title when the mask matches no known column.
        /// </summary>
        private readonly string columnName;
        private readonly bool validForUsers;
        /// <summary>
        /// Only Disabled, TrustedForDelegation and UseDesEncryptionTypes set this, so every other
        /// option column leaves computer objects empty.
        /// </summary>
        private readonly bool validForComputers;

        /// <summary>
        /// Defaults make the column user-only and non-computed. A name that matches no branch
        /// leaves the mask at 0. The title then falls back to the name, the value is always false
        /// for users because x &amp; 0 is 0, and grouping returns null.
        /// </summary>
        public AdaxesVirtualColumnAccountOptions(string columnName)
        {
            this.columnName = columnName;
            this.computed = false;
            this.validForUsers = true;
            this.validForComputers = false;

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            // The first three branches read the computed attribute. The remaining branches read
            // the stored userAccountControl.
            if (comparer.Equals(AccountLockedOut, columnName))
            {
                this.computed = true;
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT;
            }
            else if (comparer.Equals(PasswordExpired, columnName))
            {
                this.computed = true;
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED;
            }
            else if (comparer.Equals(UseAes, columnName))
            {
                this.computed = true;
                this.flag = useAesKeysFlag;
            }
            else if (comparer.Equals(CannotBeDelegated, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED;
            }
            else if (comparer.Equals(Disabled, columnName))
            {
                // Disabled also applies to computer accounts, so both user and computer rows can
                // show it.
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
                this.validForComputers = true;
            }
            else if (comparer.Equals(KerberosPreAuthNotRequired, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH;
            }
            else if (comparer.Equals(MustChangePassword, columnName))
            {
                // Sentinel instead of a bit mask. GetRawValue checks for it and switches to
                // MustChangePasswordAtLogon.
                this.flag = int.MinValue;
            }
            else if (comparer.Equals(PasswordNeverExpires, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
            }
            else if (comparer.Equals(PasswordNotRequired, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
            }
            else if (comparer.Equals(ReversiblePassword, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED;
            }
            else if (comparer.Equals(SmartCardRequired, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED;
            }
            else if (comparer.Equals(TrustedForDelegation, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION;
                // Delegation trust also applies to computer accounts.
                this.validForComputers = true;
            }
            else if (comparer.Equals(UseDesEncryptionTypes, columnName))
            {
                this.flag = (int)ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY;
                // The DES-only setting also applies to computer accounts.
                this.validForComputers = true;
            }
        }

        public override string ColumnTitle
        {
            get
            {
                InjectableResourceId headerResId;
                // The switch is keyed on the mask rather than the name. It compiles only while
                // every case constant is distinct, which also ensures each mask maps to exactly
                // one title.
                switch (this.flag)
                {
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnCannotBeDelegated;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnDisabled;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnKerberosPreAuthNotRequired;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnAccountLockedOut;
                        break;
                    case int.MinValue:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnMustChangePassword;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnPasswordNeverExpires;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnPasswordNotRequired;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnReversiblePassword;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnSmartcardRequired;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnTrustedForDelegation;
                        break;
                    case useAesKeysFlag:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnUseAes;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnUseDesEncryptionTypes;
                        break;
                    case (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED:
                        headerResId = InjectableResourceId.AdaxesVirtualColumnPasswordExpired;
                        break;
                    default:
                        // Reached only when the mask matched no known column; in practice that
                        // means a mask of 0 from an unrecognised name.
                        return this.columnName;
                }

                return LocalizationContext.Current.GetString(headerResId);
            }
        }

        public override SyntaxType Syntax => SyntaxType.Boolean;

        public override string[] GetPropertiesToLoad()
        {
            // MustChangePassword needs pwdLastSet for its main test and userAccountControl for the
            // never-expires exception. Every other option needs objectClass plus the one attribute
            // holding its bit.
            if (this.flag == int.MinValue)
            {
                return new string[]
                {
                    "objectClass",
                    "pwdLastSet",
                    "userAccountControl",
                };
            }
            else
            {
                return new string[]
                {
                    "objectClass",
                    this.AccountOptionsPropertyName,
                };
            }
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            string type = searchResult.ObjectType;
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            // The comparisons ignore case. isComputer is evaluated only when the object is not a
            // user, so an object cannot count as both.
            bool isUser = comparer.Equals(type, "user") || comparer.Equals(type, "inetOrgPerson");
            bool isComputer = !isUser && comparer.Equals(type, "computer");
            // Groups, OUs and any other class leave the cell null.
            if (!isUser && !isComputer)
            {
                // not a user or a computer object
                return null;
            }

            if (!this.validForUsers && isUser)
            {
                return null;
            }

            // Example: Disabled on a computer passes, because validForComputers is true.
            // PasswordNeverExpires on a computer returns null here.
            if (!this.validForComputers && isComputer)
            {
                return null;
            }

            if (this.flag == int.MinValue)
            {
                // Handled before any attribute read, because int.MinValue is a marker and not a
                // mask to AND against.
                return MustChangePasswordAtLogon(searchResult);
            }

            string propertyName = this.AccountOptionsPropertyName;

            // A missing attribute, empty values or a first value that is not a boxed int each
            // leave the cell null rather than false.
            if (!searchResult.ContainsProperty(propertyName))
            {
                return null;
            }

            var values = (object[])searchResult.GetPropertyByName(propertyName).Values;
            if (values == null || values.Length == 0)
            {
                return null;
            }

            object firstValue = values[0];
            if (!(firstValue is int number))
            {
                return null;
            }

            // Any shared bit gives true. Example: with mask 0x10, a stored value of 0x210 ANDs to
            // 0x10, so the result is true; a stored value of 0x200 ANDs to 0, so the result is
            // false.
            return (number & this.flag) != 0;
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            bool boolValue;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else
            {
                // Null and non-boolean values go to "Other" with weight 1000, above the 0 and 1
                // used for Yes and No.
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            return this.GetGroupForValue(boolValue);
        }

        /// <summary>
        /// Chooses the attribute from the computed flag set in the constructor. The same name is
        /// used both in GetPropertiesToLoad and in the read, so the two always agree.
        /// </summary>
        private string AccountOptionsPropertyName => this.computed ? "msDS-User-Account-Control-Computed" : "userAccountControl";

        /// <summary>
        /// Returns true only when pwdLastSet is exactly 0 and the password is not set to never
        /// expire. Examples: pwdLastSet 0 with no never-expires bit gives true; pwdLastSet 0 with
        /// that bit set gives false; any non-zero pwdLastSet gives false. A missing or non-long
        /// pwdLastSet gives null.
        /// </summary>
        private static object MustChangePasswordAtLogon(IAdmSearchResult searchResult)
        {
            if (!searchResult.ContainsProperty("pwdLastSet"))
            {
                return null;
            }

            var values = (object[])searchResult.GetPropertyByName("pwdLastSet").Values;
            if (values == null || values.Length == 0)
            {
                return null;
            }

            object firstValue = values[0];
            if (!(firstValue is long number))
            {
                return null;
            }

            // Any non-zero timestamp means a password has been set, so no change is pending.
            if (number != 0)
            {
                return false;
            }

            // A missing, empty or non-int userAccountControl is treated as the never-expires bit
            // being clear, so the result stays true.
            if (searchResult.ContainsProperty("userAccountControl"))
            {
                var userFlagValues = (object[])searchResult.GetPropertyByName("userAccountControl").Values;
                if (userFlagValues != null && userFlagValues.Length > 0)
                {
                    firstValue = userFlagValues[0];
                    if (firstValue is int flags)
                    {
                        if ((flags & (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Picks the Yes or No label for the column's mask. Yes gets weight 0 and No weight 1. An
        /// unrecognised mask gets no group.
        /// </summary>
        private ColumnValueGroup? GetGroupForValue(bool v)
        {
            InjectableResourceId labelResId;
            switch (this.flag)
            {
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupCannotBeDelegatedYes : InjectableResourceId.AdaxesVirtualColumnGroupCannotBeDelegatedNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupDisabledYes : InjectableResourceId.AdaxesVirtualColumnGroupDisabledNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupKerberosPreAuthNotRequiredYes : InjectableResourceId.AdaxesVirtualColumnGroupKerberosPreAuthNotRequiredNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupAccountLockedOutYes : InjectableResourceId.AdaxesVirtualColumnGroupAccountLockedOutNo;
                    break;
                case int.MinValue:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupMustChangePasswordYes : InjectableResourceId.AdaxesVirtualColumnGroupMustChangePasswordNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupPasswordNeverExpiresYes : InjectableResourceId.AdaxesVirtualColumnGroupPasswordNeverExpiresNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupPasswordNotRequiredYes : InjectableResourceId.AdaxesVirtualColumnGroupPasswordNotRequiredNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupReversiblePasswordYes : InjectableResourceId.AdaxesVirtualColumnGroupReversiblePasswordNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupSmartcardRequiredYes : InjectableResourceId.AdaxesVirtualColumnGroupSmartcardRequiredNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupTrustedForDelegationYes : InjectableResourceId.AdaxesVirtualColumnGroupTrustedForDelegationNo;
                    break;
                case useAesKeysFlag:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupUseAesYes : InjectableResourceId.AdaxesVirtualColumnGroupUseAesNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupUseDesEncryptionTypesYes : InjectableResourceId.AdaxesVirtualColumnGroupUseDesEncryptionTypesNo;
                    break;
                case (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED:
                    labelResId = v ? InjectableResourceId.AdaxesVirtualColumnGroupPasswordExpiredYes : InjectableResourceId.AdaxesVirtualColumnGroupPasswordExpiredNo;
                    break;
                default:
                    return null;
            }

            return new ColumnValueGroup(LocalizationContext.Current.GetString(labelResId), v ? 0 : 1);
        }
    }

    /// <summary>
    /// Weights for group-type groups. Scope values are added to the OnPremise base of 100.
    /// Distribution (3) is the amount added for non-security groups in GetOnPremTypeWeight.
    /// </summary>
    private enum GroupTypeWeight
    {
        Local = 0,
        Global = 1,
        Universal = 2,
        Distribution = 3,
        OnPremise = 100,
    }

    /// <summary>
    /// Serves both the scope-only column and the combined scope-and-type column. It is also its own
    /// comparer, so rows sort by the text shown rather than by group weight.
    /// </summary>
    private class AdaxesVirtualColumnGroupType : AdaxesVirtualColumn, IComparer, IComparer<GroupTypeValue?>
    {
        /// <summary>
        /// True for the GroupScope column, false for GroupType. It decides which text, title and
        /// group this instance produces.
        /// </summary>
        private readonly bool onlyScope;

        public AdaxesVirtualColumnGroupType(bool onlyScope)
        {
            this.onlyScope = onlyScope;
        }

        /// <summary>
        /// Nulls sort after everything else. Values that are not GroupTypeValue become null through
        /// the as operator and are then treated as empty by the typed overload.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            var firstValue = x as GroupTypeValue?;
            var secondValue = y as GroupTypeValue?;

            return this.Compare(firstValue, secondValue);
        }

        /// <summary>
        /// Empty values sort last, then values whose display text is empty, then the rest by
        /// ordinal comparison of the localized text. Example: "Global Security" comes before
        /// "Universal Security" because 'G' (0x47) is less than 'U' (0x55). The order follows the
        /// label characters, not the weights used for grouping.
        /// </summary>
        public int Compare(GroupTypeValue? x, GroupTypeValue? y)
        {
            bool xIsNull = IsNull(x);
            bool yIsNull = IsNull(y);
            if (xIsNull && yIsNull)
            {
                return 0;
            }

            if (xIsNull)
            {
                return 1;
            }

            if (yIsNull)
            {
                return -1;
            }

            string a = this.GetDisplayValue(x.Value);
            string b = this.GetDisplayValue(y.Value);
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return 0;
            }

            if (string.IsNullOrEmpty(a))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(b))
            {
                return -1;
            }

            return string.CompareOrdinal(a, b);
        }

        public override string ColumnTitle => LocalizationContext.Current.GetString(
            this.onlyScope
            ? InjectableResourceId.AdaxesVirtualColumnGroupScope
            : InjectableResourceId.AdaxesVirtualColumnGroupTypeAndScope);

        /// <summary>
        /// The raw value is a GroupTypeValue object rather than a string, which is why this class
        /// supplies its own FormatValue and ValueComparer.
        /// </summary>
        public override SyntaxType Syntax => SyntaxType.Unknown;

        public override string[] GetPropertiesToLoad()
        {
            return GroupTypeValue.GetPropertiesToLoad();
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            // Every search result is wrapped, with no object-type check. A non-group presumably
            // yields a wrapper with neither part set, which the comparer and formatter treat as
            // empty.
            return new GroupTypeValue(searchResult);
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            if (value is GroupTypeValue groupTypeValue)
            {
                // The scope column groups by scope only; the combined column groups by scope and
                // type.
                return this.onlyScope ? GetColumnValueGroupForScope(groupTypeValue) : GetColumnValueGroupForType(groupTypeValue);
            }

            return null;
        }

        public override string FormatValue(object value)
        {
            // Produces the same text that the comparer sorts on, so the displayed order and the
            // displayed text agree.
            return GetDisplayValue(value);
        }

        /// <summary>
        /// Returns this instance, so sorting goes through the Compare overloads above.
        /// </summary>
        public override IComparer ValueComparer => this;

        private string GetDisplayValue(object value)
        {
            if (value is GroupTypeValue groupTypeValue)
            {
                return this.onlyScope ? GetScope(groupTypeValue) : GetType(groupTypeValue);
            }

            return string.Empty;
        }

        /// <summary>
        /// A value counts as empty when it is absent or when neither its on-premises part nor its
        /// Azure part is set.
        /// </summary>
        private static bool IsNull(GroupTypeValue? x)
        {
            return !x.HasValue || (!x.Value.OnPremise.HasValue && !x.Value.Azure.HasValue);
        }

        /// <summary>
        /// The on-premises part takes precedence over the Azure part when both are set. An
        /// on-premises global security group reads as the Global label, a space and the Security
        /// label. An Azure group shows only its kind label.
        /// </summary>
        private static string GetType(GroupTypeValue value)
        {
            if (value.OnPremise != null)
            {
                return string.Concat(GetOnPremScope(value.OnPremise.Value), " ", GetOnPremType(value.OnPremise.Value));
            }

            if (value.Azure != null)
            {
                return GetAzureScope(value.Azure.Value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Azure groups have no scope, so they show an empty string here.
        /// </summary>
        private static string GetScope(GroupTypeValue value)
        {
            if (value.OnPremise != null)
            {
                return GetOnPremScope(value.OnPremise.Value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks global, then domain local, then universal; the first bit found wins. A value with
        /// none of the three bits gets the NotAvailable label.
        /// </summary>
        private static string GetOnPremScope(ADS_GROUP_TYPE_ENUM groupType)
        {
            InjectableResourceId labelResId;

            if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
            {
                labelResId = InjectableResourceId.Global;
            }
            else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
            {
                labelResId = InjectableResourceId.Local;
            }
            else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
            {
                labelResId = InjectableResourceId.Universal;
            }
            else
            {
                labelResId = InjectableResourceId.NotAvailable;
            }

            return LocalizationContext.Current.GetString(labelResId);
        }

        private static string GetOnPremType(ADS_GROUP_TYPE_ENUM groupType)
        {
            // Any value without the security-enabled bit is labelled Distribution.
            var labelResId = (groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0
                             ? InjectableResourceId.Security
                             : InjectableResourceId.Distribution;
            return LocalizationContext.Current.GetString(labelResId);
        }

        /// <summary>
        /// Any Azure kind outside the four listed gets the Unknown label.
        /// </summary>
        private static string GetAzureScope(AzureADGroupType groupType)
        {
            InjectableResourceId labelResId;
            switch (groupType)
            {
                case AzureADGroupType.Microsoft365:
                    labelResId = InjectableResourceId.Microsoft365;
                    break;
                case AzureADGroupType.MailEnabledSecurity:
                    labelResId = InjectableResourceId.MailEnabledSecurity;
                    break;
                case AzureADGroupType.Security:
                    labelResId = InjectableResourceId.Security;
                    break;
                case AzureADGroupType.Distribution:
                    labelResId = InjectableResourceId.Distribution;
                    break;
                default:
                    labelResId = InjectableResourceId.Unknown;
                    break;
            }

            return LocalizationContext.Current.GetString(labelResId);
        }

        /// <summary>
        /// Follows the same check order as GetOnPremScope. Global gives 100 + 1 = 101, domain local
        /// 100 + 0 = 100, universal 100 + 2 = 102. With no scope bit, the base is replaced by 1000
        /// rather than added to.
        /// </summary>
        private static int GetOnPremScopeWeight(ADS_GROUP_TYPE_ENUM groupType)
        {
            int labelWeight = (int)GroupTypeWeight.OnPremise;
            if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
            {
                labelWeight += (int)GroupTypeWeight.Global;
            }
            else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
            {
                labelWeight += (int)GroupTypeWeight.Local;
            }
            else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
            {
                labelWeight += (int)GroupTypeWeight.Universal;
            }
            else
            {
                labelWeight = 1000;
            }

            return labelWeight;
        }

        private static int GetOnPremTypeWeight(ADS_GROUP_TYPE_ENUM groupType)
        {
            // Security groups add SecurityGroupWeight.Security (0) and others add
            // GroupTypeWeight.Distribution (3). So within one scope, security groups weigh less
            // than distribution groups.
            return ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
                ? (int)SecurityGroupWeight.Security
                : (int)GroupTypeWeight.Distribution;
        }

        private static ColumnValueGroup? GetColumnValueGroupForScope(GroupTypeValue value)
        {
            // Only on-premises values get a scope group. Azure and empty values get none.
            return value.OnPremise != null ? new ColumnValueGroup(GetOnPremScope(value.OnPremise.Value), GetOnPremScopeWeight(value.OnPremise.Value)) : null;
        }

        private static ColumnValueGroup? GetColumnValueGroupForType(GroupTypeValue value)
        {
            if (value.OnPremise != null)
            {
                // Sums the scope and type weights. Examples: domain local security is 100 + 0 =
                // 100, universal distribution is 102 + 3 = 105, and a value with no scope bit but
                // the security bit is 1000 + 0 = 1000.
                return new ColumnValueGroup(
                    GetOnPremScope(value.OnPremise.Value) + " " + GetOnPremType(value.OnPremise.Value),
                    GetOnPremScopeWeight(value.OnPremise.Value) + GetOnPremTypeWeight(value.OnPremise.Value));
            }
            else if (value.Azure != null)
            {
                // Azure groups are weighted by the underlying number of their AzureADGroupType
                // value.
                return new ColumnValueGroup(GetAzureScope(value.Azure.Value), (int)value.Azure.Value);
            }

            return null;
        }
    }

    /// <summary>
    /// Weights for the SecurityGroup column. Security is also used as the type part of on-premises
    /// combined weights.
    /// </summary>
    private enum SecurityGroupWeight
    {
        Security = 0,
        Distribution = 1,
    }

    /// <summary>
    /// Weights for the Type column's groups. Other (100) is given to any type name not found in its
    /// map.
    /// </summary>
    private enum TypeGroupWeight
    {
        OU = 1,
        Container = 2,
        User = 3,
        Group = 4,
        Mailbox = 5,
        Other = 100,
    }

    /// <summary>
    /// Boolean column taken from the Security part of GroupTypeValue.
    /// </summary>
    private class AdaxesVirtualColumnSecurityGroup : AdaxesVirtualColumn
    {
        /// <summary>
        /// Each Lazy builds its group once per column instance. Column instances live in the
        /// singleton's map, which is never replaced, so the label is fixed in whichever culture was
        /// current at first use.
        /// </summary>
        private readonly Lazy<ColumnValueGroup> groupSecurity = new Lazy<ColumnValueGroup>(
            () => new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Security), (int)SecurityGroupWeight.Security));

        private readonly Lazy<ColumnValueGroup> groupDistribution = new Lazy<ColumnValueGroup>(
            () => new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Distribution), (int)SecurityGroupWeight.Distribution));

        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnSecurityGroup);

        public override SyntaxType Syntax => SyntaxType.Boolean;

        public override string[] GetPropertiesToLoad()
        {
            return GroupTypeValue.GetPropertiesToLoad();
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            // Any value that is not a bool gets no group in GetGroupForValue.
            return new GroupTypeValue(searchResult).Security;
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            bool boolValue;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else
            {
                return null;
            }

            return boolValue ? this.groupSecurity.Value : this.groupDistribution.Value;
        }
    }

    /// <summary>
    /// Boolean column telling whether a computer account is a read-only domain controller, read
    /// from msDS-isRODC.
    /// </summary>
    private class AdaxesVirtualColumnRoDc : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnReadOnlyDomainController);

        public override SyntaxType Syntax => SyntaxType.Boolean;

        public override string[] GetPropertiesToLoad()
        {
            return new string[]
            {
                "objectClass",
                "msDS-isRODC",
            };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            // Only computer objects get a value; the comparison ignores case.
            if (!StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "computer"))
            {
                return null;
            }

            // A missing or empty attribute counts as false rather than null, so ordinary computers
            // fall in the No group instead of "Other".
            if (!searchResult.ContainsProperty("msDS-isRODC"))
            {
                return false;
            }

            var values = (object[])searchResult.GetPropertyByName("msDS-isRODC").Values;
            if (values == null || values.Length == 0)
            {
                return false;
            }

            // A first value that is not a bool becomes null through the as operator and is grouped
            // under "Other".
            return values[0] as bool?;
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            bool boolValue;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            var resId = boolValue ? InjectableResourceId.AdaxesVirtualColumnGroupReadOnlyDomainControllerYes : InjectableResourceId.AdaxesVirtualColumnGroupReadOnlyDomainControllerNo;
            // True gives the Yes group with weight 0, false the No group with weight 1; Other uses
            // 1000.
            return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), boolValue ? 0 : 1);
        }
    }

    /// <summary>
    /// String column classifying a computer as read-only domain controller, domain controller or
    /// member computer.
    /// </summary>
    private class AdaxesVirtualColumnComputerType : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnComputerType);

        public override SyntaxType Syntax => SyntaxType.String;

        public override string[] GetPropertiesToLoad()
        {
            return new string[]
            {
                "objectClass",
                "userAccountControl",
                "msDS-isRODC",
            };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            if (!StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "computer"))
            {
                return null;
            }

            // The read-only flag is checked first. Only a true value returns here; false, missing
            // or non-bool values fall through to the userAccountControl test.
            if (searchResult.ContainsProperty("msDS-isRODC"))
            {
                var values = (object[])searchResult.GetPropertyByName("msDS-isRODC").Values;
                if (values != null && values.Length > 0)
                {
                    object firstValue = values[0];
                    if (firstValue is bool boolValue && boolValue)
                    {
                        return LocalizationContext.Current.GetString(InjectableResourceId.ReadOnlyDomainController);
                    }
                }
            }

            // Without a readable int userAccountControl the type cannot be told, so the cell is
            // null.
            if (!searchResult.ContainsProperty("userAccountControl"))
            {
                return null;
            }

            var values2 = (object[])searchResult.GetPropertyByName("userAccountControl").Values;
            if (values2 == null || values2.Length == 0)
            {
                return null;
            }

            object firstValue2 = values2[0];
            if (!(firstValue2 is int userAccountControl))
            {
                return null;
            }

            // The server-trust bit marks a domain controller. Without it the computer is shown as
            // a member computer.
            InjectableResourceId typeResId = (userAccountControl & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0
                ? InjectableResourceId.DomainController
                : InjectableResourceId.MemberComputer;
            return LocalizationContext.Current.GetString(typeResId);
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            // Computer types are never grouped.
            return null;
        }
    }

    private class AdaxesVirtualColumnAuthenticatorApps : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnAuthenticatorApps);

        public override SyntaxType Syntax => SyntaxType.String;

        public override string[] GetPropertiesToLoad()
        {
            return new string[]
            {
                "adm-AuthenticatorApp",
                "objectClass",
            };
        }

        /// <summary>
        /// There is no object-type check here. Any object carrying adm-AuthenticatorApp gets a
        /// value, while grouping below treats only users specially.
        /// </summary>
        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            if (!searchResult.ContainsProperty("adm-AuthenticatorApp"))
            {
                return null;
            }

            object values = searchResult.GetPropertyByName("adm-AuthenticatorApp").Values;
            if (values == null)
            {
                return null;
            }

            var items = (object[])values;
            if (items.Length == 0)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder();
            // Joins the app names with ", " and uses the localized "and" text before the last one.
            // Three items A, B, C give "A, B" + and-text + "C". Two items give "A" + and-text +
            // "B". One item is just its name.
            for (int i = 0; i < items.Length; i++)
            {
                if (i > 0)
                {
                    // Separator. the last separator is "and"
                    if (i != items.Length - 1)
                    {
                        builder.Append(", ");
                    }
                    else
                    {
                        // AndTemplate is formatted with two empty arguments so that only its
                        // connecting text is appended.
                        builder.Append(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Adsi.Resources.Strings.AndTemplate, string.Empty, string.Empty));
                    }
                }

                object appName = items[i];
                // Append(object) writes the element's string form; a null element appends nothing.
                builder.Append(appName);
            }

            return builder.ToString();
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            // Non-users go to Unspecified with weight 1000. Users without apps go to NoApps with
            // weight 999. Users with apps get no group, so these two fixed groups weigh more than
            // any other.
            if (!IsUser(objectType))
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000);
            }

            if (value == null)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupAuthenticatorAppsNoApps), 999);
            }

            return null;
        }

        private static bool IsUser(string objectType)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "user")
                   || StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson");
        }
    }

    /// <summary>
    /// A base class for group membership virtual columns
    /// </summary>
    private abstract class AdaxesGroupMembershipVirtualColumn : AdaxesVirtualColumn
    {
        /// <summary>
        /// Sealed so that every membership column always requests adm-GroupMembershipType and
        /// objectClass, which IsRuleBasedGroup and the type checks rely on. Subclasses only add
        /// their own attributes through GetPropertiesToLoadInner.
        /// </summary>
        public sealed override string[] GetPropertiesToLoad()
        {
            var propertiesToLoad = new List<string>
            {
                "adm-GroupMembershipType",
                "objectClass",
            };

            propertiesToLoad.AddRange(this.GetPropertiesToLoadInner());
            return propertiesToLoad.ToArray();
        }

        /// <summary>
        /// A missing attribute, null values or an empty array all mean "not rule-based". The first
        /// element is unboxed to int, so it must be a boxed int. Callers here check the search
        /// result for null before calling.
        /// </summary>
        protected static bool IsRuleBasedGroup(IAdmSearchResult searchResult)
        {
            ExceptionHelper.ThrowIfNull(searchResult, nameof(searchResult));

            if (!searchResult.ContainsProperty("adm-GroupMembershipType"))
            {
                return false;
            }

            object values = searchResult.GetPropertyByName("adm-GroupMembershipType").Values;
            if (values == null)
            {
                return false;
            }

            var items = (object[])values;
            if (items.Length == 0)
            {
                return false;
            }

            return (int)items[0] == (int)ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
        }

        protected static bool IsGroup(string objectType)
        {
            // Group detection ignores case and accepts only objects whose type is "group".
            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "group");
        }

        /// <summary>
        /// Extra attributes a subclass needs beyond the two fixed ones; an empty array is allowed.
        /// </summary>
        protected abstract string[] GetPropertiesToLoadInner();
    }

    private class AdaxesVirtualColumnGroupMembershipType : AdaxesVirtualColumns.AdaxesGroupMembershipVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupMembershipType);

        public override SyntaxType Syntax => SyntaxType.Int32;

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            if (!IsGroup(searchResult.ObjectType))
            {
                return null;
            }

            // Non-groups get null. Every group gets a value, and a group without readable
            // rule-based data counts as assigned. The enum is returned as int?, matching the Int32
            // syntax.
            return IsRuleBasedGroup(searchResult) ? (int?)ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED : (int?)ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_ASSIGNED;
        }

        public override string FormatValue(object value)
        {
            // A null or non-int value formats to null, that is, an empty cell.
            ADM_GROUPMEMBERSHIPTYPE_ENUM? membershipType = ConvertToMembershipType(value);
            if (membershipType == null)
            {
                return null;
            }

            InjectableResourceId resId = GetInjectableResourceId(membershipType.Value);
            return LocalizationContext.Current.GetString(resId);
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            ADM_GROUPMEMBERSHIPTYPE_ENUM? membershipType = ConvertToMembershipType(value);
            if (membershipType == null)
            {
                // Unreadable values go to Unspecified with weight 1000. Assigned groups get 0 and
                // rule-based groups get 1.
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000);
            }

            InjectableResourceId resId = GetInjectableResourceId(membershipType.Value);
            int weight = membershipType.Value == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED ? 1 : 0;
            return new ColumnValueGroup(LocalizationContext.Current.GetString(resId), weight);
        }

        protected override string[] GetPropertiesToLoadInner()
        {
            return Array.Empty<string>();
        }

        private static ADM_GROUPMEMBERSHIPTYPE_ENUM? ConvertToMembershipType(object value)
        {
            // Null and values that are not boxed ints yield null. The InvalidCastException from
            // unboxing is caught here.
            if (value == null)
            {
                return null;
            }

            try
            {
                // Any int is accepted, even one outside the enum. GetInjectableResourceId then
                // labels every value other than rule-based as Assigned.
                return (ADM_GROUPMEMBERSHIPTYPE_ENUM)(int)value;
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        private static InjectableResourceId GetInjectableResourceId(ADM_GROUPMEMBERSHIPTYPE_ENUM membershipType)
        {
            return membershipType == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED
                   ? InjectableResourceId.RuleBased
                   : InjectableResourceId.Assigned;
        }
    }

    /// <summary>
    /// String column holding a rule-based group's update schedule as XML. It is turned into
    /// readable text and recurrence groups only when formatted or grouped.
    /// </summary>
    private class AdaxesVirtualColumnGroupMembershipUpdateSchedule : AdaxesVirtualColumns.AdaxesGroupMembershipVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupMembershipUpdateSchedule);

        public override SyntaxType Syntax => SyntaxType.String;

        /// <summary>
        /// Sorting uses AdsUpdateScheduleComparer rather than comparing the raw XML strings.
        /// </summary>
        public override IComparer ValueComparer => AdsUpdateScheduleComparer.Instance;

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            // Only rule-based groups have a schedule. Assigned groups and non-groups leave the
            // cell null.
            if (!IsGroup(searchResult.ObjectType) || !IsRuleBasedGroup(searchResult))
            {
                return null;
            }

            if (!searchResult.ContainsProperty("adm-GroupMembershipUpdateScheduleXml"))
            {
                return null;
            }

            object values = searchResult.GetPropertyByName("adm-GroupMembershipUpdateScheduleXml").Values;
            var items = (object[])values;
            if (items.Length == 0)
            {
                return null;
            }

            // The raw value is the first XML string, unparsed. FormatValue and GetGroupForValue
            // each deserialize it again on every call.
            return (string)items[0];
        }

        public override string FormatValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            // A non-null value must be a string, because of the direct cast.
            IAdmRecurrencePattern updateSchedule = GetUpdateSchedule((string)value);
            return UpdateScheduleDescriptionBuilder.BuildScheduleDescription(updateSchedule);
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            if (value == null)
            {
                // Groups with no schedule go to Unspecified with weight 1000, the highest weight
                // this column returns.
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000);
            }

            IAdmRecurrencePattern updateSchedule = GetUpdateSchedule((string)value);
            return GetRecurrenceTypeGroup(updateSchedule);
        }

        protected override string[] GetPropertiesToLoadInner()
        {
            return new[] { "adm-GroupMembershipUpdateScheduleXml" };
        }

        private static IAdmRecurrencePattern GetUpdateSchedule(string updateScheduleXml)
        {
            // The XML text is encoded as UTF-8 bytes and deserialized. The result is cast to
            // IAdmRecurrencePattern, which throws InvalidCastException if the XML holds some other
            // type.
            return (IAdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(Encoding.UTF8.GetBytes(updateScheduleXml));
        }

        private static ColumnValueGroup GetRecurrenceTypeGroup(IAdmRecurrencePattern updateSchedule)
        {
            string label;
            int weight;

            // Weights run from Once (0) through Minutely, Hourly, Daily and Weekly to Monthly (5).
            // Never gets 999 and any other recurrence type gets Unspecified with 1000.
            switch (updateSchedule.RecurrenceType)
            {
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_NONE:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Never);
                    weight = 999;
                    break;

                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Once);
                    weight = 0;
                    break;

                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Minutely);
                    weight = 1;
                    break;

                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Hourly);
                    weight = 2;
                    break;

                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Daily);
                    weight = 3;
                    break;

                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Weekly);
                    weight = 4;
                    break;

                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Monthly);
                    weight = 5;
                    break;

                default:
                    label = LocalizationContext.Current.GetString(InjectableResourceId.Unspecified);
                    weight = 1000;
                    break;
            }

            return new ColumnValueGroup(label, weight);
        }
    }

    /// <summary>
    /// Int64 column holding how long the last membership update of a rule-based group took.
    /// FormatValue and grouping read it as a count of TimeSpan ticks.
    /// </summary>
    private class AdaxesVirtualColumnGroupMembershipUpdateDuration : AdaxesVirtualColumns.AdaxesGroupMembershipVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupMembershipUpdateDuration);

        public override SyntaxType Syntax => SyntaxType.Int64;

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            // Only rule-based groups have a duration; everything else is left null.
            if (!IsGroup(searchResult.ObjectType) || !IsRuleBasedGroup(searchResult))
            {
                return null;
            }

            if (!searchResult.ContainsProperty("adm-GroupMembershipLastUpdateDuration"))
            {
                return null;
            }

            object values = searchResult.GetPropertyByName("adm-GroupMembershipLastUpdateDuration").Values;
            if (values == null)
            {
                return null;
            }

            var items = (object[])values;
            if (items.Length == 0)
            {
                return null;
            }

            // The first element is returned without a type check. FormatValue and GetGroupForValue
            // accept only a long and treat other types as empty or Unspecified.
            return items[0];
        }

        public override string FormatValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            // A value that is not a long formats to null, the same as a missing value.
            if (!(value is long))
            {
                return null;
            }

            // The long is taken as ticks. For example, 450,000,000 ticks is 45 seconds.
            var timeSpan = new TimeSpan((long)value);
            string text;
            if (timeSpan.Hours > 0)
            {
                // TotalHours is truncated and used as the hour field, so whole days fold into
                // hours. Example: 26 h 5 min 3 s shows as "26:05:03"; 2 h 5 min 3 s shows as
                // "02:05:03".
                text = string.Format(LocalizationContext.Current.CultureInfo, "{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                // Example: 45 seconds shows as "00:45" and 90 seconds as "01:30".
                text = string.Format(LocalizationContext.Current.CultureInfo, "{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
            }

            return text;
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            // Not calculated yet
            if (value == null)
            {
                // Weight 1001 places missing durations above MoreThanHour (1000), the highest
                // weight GetGroup gives.
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1001);
            }

            if (!(value is long))
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1001);
            }

            return GetGroup(new TimeSpan((long)value));
        }

        protected override string[] GetPropertiesToLoadInner()
        {
            return new[] { "adm-GroupMembershipLastUpdateDuration" };
        }

        /// <summary>
        /// Checks thresholds in rising order, and the first one the value is under wins. Example:
        /// 45 s is not under 30 s, but 0.75 min is under 1 min, so it goes to LessThanMinute with
        /// weight 3. 90 s is 1.5 min, so LessThanTwoMinutes with weight 4. One hour or more goes to
        /// MoreThanHour with weight 1000.
        /// </summary>
        private static ColumnValueGroup GetGroup(TimeSpan timeSpan)
        {
            if (timeSpan.TotalSeconds < 1)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanSecond), 0);
            }

            if (timeSpan.TotalSeconds < 5)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanFiveSeconds), 1);
            }

            if (timeSpan.TotalSeconds < 30)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanThirtySeconds), 2);
            }

            if (timeSpan.TotalMinutes < 1)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanMinute), 3);
            }

            if (timeSpan.TotalMinutes < 2)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanTwoMinutes), 4);
            }

            if (timeSpan.TotalMinutes < 5)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanFiveMinutes), 5);
            }

            if (timeSpan.TotalMinutes < 10)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanTenMinutes), 6);
            }

            if (timeSpan.TotalMinutes < 30)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanThirtyMinutes), 7);
            }

            if (timeSpan.TotalHours < 1)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanHour), 8);
            }

            return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.MoreThanHour), 1000);
        }
    }

    /// <summary>
    /// Int32 column holding a group's visibility setting. It is shown and grouped as localized
    /// Private, Public or HiddenMembers text.
    /// </summary>
    private class AdaxesVirtualColumnVisibility : AdaxesVirtualColumn
    {
        /// <summary>
        /// The header is taken from the Privacy resource, not from a resource named after the
        /// column.
        /// </summary>
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.Privacy);

        public override SyntaxType Syntax => SyntaxType.Int32;

        public override string[] GetPropertiesToLoad()
        {
            return new string[]
            {
                "visibility",
            };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            if (!searchResult.ContainsProperty("visibility"))
            {
                return null;
            }

            var values = (object[])searchResult.GetPropertyByName("visibility").Values;

            if (values == null || values.Length == 0)
            {
                return null;
            }

            // The first value is returned unchecked. Formatting and grouping turn anything that is
            // not an int into Unknown or "Other".
            return values[0];
        }

        public override string FormatValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (!(value is int rawVisibility))
            {
                return LocalizationContext.Current.GetString(InjectableResourceId.Unknown);
            }

            // Any int is cast, and values outside the three known members fall to the default
            // label.
            var visibility = (GroupVisibility)rawVisibility;
            switch (visibility)
            {
                case GroupVisibility.Private:
                    return LocalizationContext.Current.GetString(InjectableResourceId.Private);

                case GroupVisibility.Public:
                    return LocalizationContext.Current.GetString(InjectableResourceId.Public);

                case GroupVisibility.HiddenMembership:
                    return LocalizationContext.Current.GetString(InjectableResourceId.HiddenMembers);

                default:
                    return LocalizationContext.Current.GetString(InjectableResourceId.Unknown);
            }
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            if (value == null)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            bool isInt = value is int;

            int visibility;
            if (isInt)
            {
                visibility = (int)value;
            }
            else
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            // Known visibilities use the raw int itself as the weight. Unknown ones get "Other"
            // with weight 1000.
            switch ((GroupVisibility)visibility)
            {
                case GroupVisibility.Private:
                    return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Private), visibility);

                case GroupVisibility.Public:
                    return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Public), visibility);

                case GroupVisibility.HiddenMembership:
                    return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.HiddenMembers), visibility);

                default:
                    return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }
        }
    }

    /// <summary>
    /// String column showing whether an object comes from on-premises AD or Azure AD. The localized
    /// text is produced directly in GetRawValue, so there is no separate formatting step.
    /// </summary>
    private class AdaxesVirtualColumnDirectoryType : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnDirectoryType);

        public override SyntaxType Syntax => SyntaxType.String;

        public override string[] GetPropertiesToLoad()
        {
            return new string[]
            {
                "adm-DirectoryType",
            };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            object val = AdmSearchResult.ExtractValue(searchResult, "adm-DirectoryType");
            if (val == null)
            {
                return null;
            }

            // Only an int can name a directory type; any other value leaves the cell null.
            if (!(val is int rawDirectoryType))
            {
                return null;
            }

            var directoryType = (Daldalio.Adaxes.Directory.DirectoryType)rawDirectoryType;

            switch (directoryType)
            {
                // None gives an empty cell. Values outside the known members give the Unknown
                // label instead.
                case Daldalio.Adaxes.Directory.DirectoryType.None:
                    return null;

                case Daldalio.Adaxes.Directory.DirectoryType.OnPremise:
                    return LocalizationContext.Current.GetString(InjectableResourceId.OnPremisesAD);

                case Daldalio.Adaxes.Directory.DirectoryType.AzureAD:
                    return LocalizationContext.Current.GetString(InjectableResourceId.AzureAD);

                default:
                    return LocalizationContext.Current.GetString(InjectableResourceId.Unknown);
            }
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            // Directory types are never grouped.
            return null;
        }
    }

    /// <summary>
    /// Boolean column telling whether a user or inetOrgPerson object is a guest, read from
    /// adm-Guest.
    /// </summary>
    private class AdaxesVirtualColumnGuest : AdaxesVirtualColumn
    {
        public override string ColumnTitle => LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGuest);

        public override SyntaxType Syntax => SyntaxType.Boolean;

        public override string[] GetPropertiesToLoad()
        {
            return new string[] { "adm-Guest" };
        }

        public override object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            // Every other object type gets null, which puts it in the "Other" group.
            if (!StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "user")
                && !StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "inetOrgPerson"))
            {
                return null;
            }

            // A user without the attribute counts as not a guest, so it lands in the No group.
            if (!searchResult.ContainsProperty("adm-Guest"))
            {
                return false;
            }

            var values = (object[])searchResult.GetPropertyByName("adm-Guest").Values;

            // Returns true only when the first value is the boolean true. Empty values or a
            // non-bool first value give false.
            return !values.IsNullOrEmpty() && values[0] is bool g && g;
        }

        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            // Null and non-boolean values go to "Other" with weight 1000. Guests get weight 0 and
            // non-guests weight 1.
            if (value == null)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            bool isBool = value is bool;

            if (!isBool)
            {
                return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Other), 1000);
            }

            var boolValue = (bool)value;

            return boolValue
                       ? new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGuestYes), 0)
                       : new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGuestNo), 1);
        }
    }
    #endregion Nested Virtual Column Implementation Classes
}
