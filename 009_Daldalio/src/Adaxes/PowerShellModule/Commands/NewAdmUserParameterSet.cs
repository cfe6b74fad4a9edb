/*
 * Declares the parameters for creating a user account, and every one of them can bind by name from
 * properties of piped objects. Most properties are thin wrappers over the inherited
 * GetPropertyValue and SetPropertyValue helpers, keyed by a string equal to the property name, so
 * their values land in one shared name-to-value store. AccountPassword, ChangePasswordAtLogon and
 * Type keep their values in private fields instead, so those values stay out of that store. Name
 * passes straight through to the base class. Nullable types let an omitted parameter be told apart
 * from one given as false or as a real date.
 */
using System;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Adds no methods of its own; everything it does comes from how each accessor routes its
    /// value, either to the keyed store, to a private field or to the base class.
    /// </summary>
    public class NewAdmUserParameterSet : NewAdmObjectBaseParameterSet
    {
        #region Fields

        /// <summary>
        /// Backing field for Type. It is read and written only through that property and never
        /// through the keyed store, so nothing that reads the store's entries will find it there.
        /// </summary>
        private string type;
        /// <summary>
        /// Nullable, so three states survive binding: null when the parameter is left out, and true
        /// or false when it is given. It is kept as a field, not as a store entry.
        /// </summary>
        private bool? changePasswordAtLogon;
        /// <summary>
        /// The setter keeps the SecureString reference it is handed as is. No copy is made here,
        /// and the value never passes through SetPropertyValue.
        /// </summary>
        private SecureString accountPassword;

        #endregion

        #region Properties

        #region AccountExpirationDate

        /// <summary>
        /// DateTime? lets this parameter carry no date at all, which is distinct from any real date
        /// value such as DateTime.MinValue.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public DateTime? AccountExpirationDate
        {
            get { return GetPropertyValue<DateTime?>("AccountExpirationDate"); }
            set { SetPropertyValue("AccountExpirationDate", value); }
        }

        #endregion AccountExpirationDate

        #region AccountNotDelegated

        /// <summary>
        /// The key literal in the getter must match the one in the setter exactly; if the two
        /// differ, a value that is set is stored under one key and looked up under another.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AccountNotDelegated
        {
            get { return GetPropertyValue<bool?>("AccountNotDelegated"); }
            set { SetPropertyValue("AccountNotDelegated", value); }
        }

        #endregion AccountNotDelegated

        #region AccountPassword

        /// <summary>
        /// Reads and writes the private field directly, so the password does not go into the keyed
        /// store that the other properties share.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SecureString AccountPassword
        {
            get { return accountPassword; }
            set { accountPassword = value; }
        }

        #endregion AccountPassword

        #region AllowReversiblePasswordEncryption

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AllowReversiblePasswordEncryption
        {
            get { return GetPropertyValue<bool?>("AllowReversiblePasswordEncryption"); }
            set { SetPropertyValue("AllowReversiblePasswordEncryption", value); }
        }

        #endregion AllowReversiblePasswordEncryption

        #region CannotChangePassword

        /// <summary>
        /// Example: "-CannotChangePassword $false" stores false under this key, while leaving the
        /// parameter out makes no SetPropertyValue call for it at all.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? CannotChangePassword
        {
            get { return GetPropertyValue<bool?>("CannotChangePassword"); }
            set { SetPropertyValue("CannotChangePassword", value); }
        }

        #endregion CannotChangePassword

        #region Certificates

        /// <summary>
        /// Array-typed, so several certificates bind together in one call, either from a single
        /// piped property or from one argument.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public X509Certificate[] Certificates
        {
            get { return GetPropertyValue<X509Certificate[]>("Certificates"); }
            set { SetPropertyValue("Certificates", value); }
        }

        #endregion Certificates

        #region ChangePasswordAtLogon

        /// <summary>
        /// Like AccountPassword, this bypasses the keyed store and uses its own field, so the flag
        /// is held apart from the attribute values gathered there.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ChangePasswordAtLogon
        {
            get { return changePasswordAtLogon; }
            set { changePasswordAtLogon = value; }
        }

        #endregion ChangePasswordAtLogon

        #region City

        /// <summary>
        /// Plain string properties from here on follow one pattern: a key literal identical to the
        /// property name, used in both accessors.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string City
        {
            get { return GetPropertyValue<string>("City"); }
            set { SetPropertyValue("City", value); }
        }

        #endregion City

        #region Company

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Company
        {
            get { return GetPropertyValue<string>("Company"); }
            set { SetPropertyValue("Company", value); }
        }

        #endregion Company

        #region Country

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Country
        {
            get { return GetPropertyValue<string>("Country"); }
            set { SetPropertyValue("Country", value); }
        }

        #endregion Country

        #region Department

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Department
        {
            get { return GetPropertyValue<string>("Department"); }
            set { SetPropertyValue("Department", value); }
        }

        #endregion Department

        #region Description

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        #endregion Description

        #region DisplayName

        /// <summary>
        /// Same string pattern as the properties above; the key "DisplayName" must stay spelled
        /// identically in the getter and the setter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string DisplayName
        {
            get { return GetPropertyValue<string>("DisplayName"); }
            set { SetPropertyValue("DisplayName", value); }
        }

        #endregion DisplayName

        #region Division

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Division
        {
            get { return GetPropertyValue<string>("Division"); }
            set { SetPropertyValue("Division", value); }
        }

        #endregion Division

        #region EmailAddress

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string EmailAddress
        {
            get { return GetPropertyValue<string>("EmailAddress"); }
            set { SetPropertyValue("EmailAddress", value); }
        }

        #endregion EmailAddress

        #region EmployeeID

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string EmployeeID
        {
            get { return GetPropertyValue<string>("EmployeeID"); }
            set { SetPropertyValue("EmployeeID", value); }
        }

        #endregion EmployeeID

        #region EmployeeNumber

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string EmployeeNumber
        {
            get { return GetPropertyValue<string>("EmployeeNumber"); }
            set { SetPropertyValue("EmployeeNumber", value); }
        }

        #endregion EmployeeNumber

        #region Enabled

        /// <summary>
        /// bool? again separates three states: left out, $true or $false, so an explicit false
        /// stays distinguishable from no choice at all.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            get { return GetPropertyValue<bool?>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }

        #endregion Enabled

        #region Fax

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Fax
        {
            get { return GetPropertyValue<string>("Fax"); }
            set { SetPropertyValue("Fax", value); }
        }

        #endregion Fax

        #region GivenName

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string GivenName
        {
            get { return GetPropertyValue<string>("GivenName"); }
            set { SetPropertyValue("GivenName", value); }
        }

        #endregion GivenName

        #region HomeDirectory

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string HomeDirectory
        {
            get { return GetPropertyValue<string>("HomeDirectory"); }
            set { SetPropertyValue("HomeDirectory", value); }
        }

        #endregion HomeDirectory

        #region HomeDrive

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string HomeDrive
        {
            get { return GetPropertyValue<string>("HomeDrive"); }
            set { SetPropertyValue("HomeDrive", value); }
        }

        #endregion HomeDrive

        #region HomePage

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string HomePage
        {
            get { return GetPropertyValue<string>("HomePage"); }
            set { SetPropertyValue("HomePage", value); }
        }

        #endregion HomePage

        #region HomePhone

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string HomePhone
        {
            get { return GetPropertyValue<string>("HomePhone"); }
            set { SetPropertyValue("HomePhone", value); }
        }

        #endregion HomePhone

        #region Initials

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Initials
        {
            get { return GetPropertyValue<string>("Initials"); }
            set { SetPropertyValue("Initials", value); }
        }

        #endregion Initials

        #region LogonWorkstations

        /// <summary>
        /// Typed as a single string rather than an array, so any list of workstations arrives as
        /// one value and this class does not split it.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string LogonWorkstations
        {
            get { return GetPropertyValue<string>("LogonWorkstations"); }
            set { SetPropertyValue("LogonWorkstations", value); }
        }
        
        #endregion LogonWorkstations
        
        #region Manager
        
        /// <summary>
        /// Typed as object, so binding applies no type conversion here. The getter returns the
        /// stored value unchanged as object, and interpreting it is left to whatever code reads it.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public object Manager
        {
            get { return GetPropertyValue<object>("Manager"); }
            set { SetPropertyValue("Manager", value); }
        }

        #endregion Manager

        #region MobilePhone

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string MobilePhone
        {
            get { return GetPropertyValue<string>("MobilePhone"); }
            set { SetPropertyValue("MobilePhone", value); }
        }

        #endregion MobilePhone

        #region Name

        /// <summary>
        /// The only property in this class with a Position. Position = 1 lets the name be passed
        /// without its parameter name, in the slot after any Position 0 parameter. The value is
        /// held by the base class, not by this class's keyed store or fields.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Position = 1)]
        public override string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        #endregion Name

        #region Office

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Office
        {
            get { return GetPropertyValue<string>("Office"); }
            set { SetPropertyValue("Office", value); }
        }

        #endregion Office

        #region OfficePhone

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string OfficePhone
        {
            get { return GetPropertyValue<string>("OfficePhone"); }
            set { SetPropertyValue("OfficePhone", value); }
        }

        #endregion OfficePhone

        #region Organization

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Organization
        {
            get { return GetPropertyValue<string>("Organization"); }
            set { SetPropertyValue("Organization", value); }
        }
        
        #endregion Organization
        
        #region OtherName

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string OtherName
        {
            get { return GetPropertyValue<string>("OtherName"); }
            set { SetPropertyValue("OtherName", value); }
        }
        
        #endregion OtherName
        
        #region PasswordNeverExpires

        /// <summary>
        /// Like the other bool? account flags, it stores nothing under its key until a value is
        /// bound, and a bound false is kept as false rather than dropped.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? PasswordNeverExpires
        {
            get { return GetPropertyValue<bool?>("PasswordNeverExpires"); }
            set { SetPropertyValue("PasswordNeverExpires", value); }
        }

        #endregion PasswordNeverExpires

        #region PasswordNotRequired

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? PasswordNotRequired
        {
            get { return GetPropertyValue<bool?>("PasswordNotRequired"); }
            set { SetPropertyValue("PasswordNotRequired", value); }
        }

        #endregion PasswordNotRequired

        #region POBox

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string POBox
        {
            get { return GetPropertyValue<string>("POBox"); }
            set { SetPropertyValue("POBox", value); }
        }

        #endregion POBox

        #region PostalCode

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string PostalCode
        {
            get { return GetPropertyValue<string>("PostalCode"); }
            set { SetPropertyValue("PostalCode", value); }
        }

        #endregion PostalCode

        #region ProfilePath

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfilePath
        {
            get { return GetPropertyValue<string>("ProfilePath"); }
            set { SetPropertyValue("ProfilePath", value); }
        }

        #endregion ProfilePath

        #region ProtectedFromAccidentalDeletion

        /// <summary>
        /// Another nullable flag: the getter type argument bool? must match the type the setter
        /// stores under "ProtectedFromAccidentalDeletion".
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ProtectedFromAccidentalDeletion
        {
            get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
            set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
        }

        #endregion ProtectedFromAccidentalDeletion

        #region SamAccountName

        /// <summary>
        /// A store-backed string like the others. This class does not check length or characters,
        /// so any such rules are left to code outside it.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string SamAccountName
        {
            get { return GetPropertyValue<string>("SamAccountName"); }
            set { SetPropertyValue("SamAccountName", value); }
        }

        #endregion SamAccountName

        #region ScriptPath

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ScriptPath
        {
            get { return GetPropertyValue<string>("ScriptPath"); }
            set { SetPropertyValue("ScriptPath", value); }
        }

        #endregion ScriptPath

        #region ServicePrincipalNames
        
        /// <summary>
        /// string[] lets several names bind together in one value; an empty array is a different
        /// value from leaving the parameter out.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] ServicePrincipalNames
        {
            get { return GetPropertyValue<string[]>("ServicePrincipalNames"); }
            set { SetPropertyValue("ServicePrincipalNames", value); }
        }
        
        #endregion
        
        #region SmartcardLogonRequired

        /// <summary>
        /// Nullable flag. Leaving it out keeps it distinct from an explicit false.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SmartcardLogonRequired
        {
            get { return GetPropertyValue<bool?>("SmartcardLogonRequired"); }
            set { SetPropertyValue("SmartcardLogonRequired", value); }
        }

        #endregion SmartcardLogonRequired

        #region State

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string State
        {
            get { return GetPropertyValue<string>("State"); }
            set { SetPropertyValue("State", value); }
        }

        #endregion State

        #region StreetAddress

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string StreetAddress
        {
            get { return GetPropertyValue<string>("StreetAddress"); }
            set { SetPropertyValue("StreetAddress", value); }
        }

        #endregion StreetAddress

        #region Surname

        /// <summary>
        /// Store-backed string under the key "Surname". It is independent of GivenName and
        /// DisplayName, and this class does not derive either one from the other.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Surname
        {
            get { return GetPropertyValue<string>("Surname"); }
            set { SetPropertyValue("Surname", value); }
        }

        #endregion Surname

        #region Title

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        #endregion Title

        #region TrustedForDelegation

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? TrustedForDelegation
        {
            get { return GetPropertyValue<bool?>("TrustedForDelegation"); }
            set { SetPropertyValue("TrustedForDelegation", value); }
        }

        #endregion TrustedForDelegation

        #region Type

        /// <summary>
        /// Held in its own field rather than in the keyed store, so it stays separate from the
        /// attribute values gathered there, as AccountPassword and ChangePasswordAtLogon do.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        #endregion Type

        #region UserPrincipalName

        /// <summary>
        /// Last of the store-backed strings. A new attribute added in the same way needs its own
        /// key literal, matched in both accessors.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string UserPrincipalName
        {
            get { return GetPropertyValue<string>("UserPrincipalName"); }
            set { SetPropertyValue("UserPrincipalName", value); }
        }

        #endregion UserPrincipalName

        #endregion Properties
    }
}
