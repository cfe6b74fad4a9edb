/*
 * Declares the dynamic parameters that New-AdmComputer adds to the base creation parameters.
 * PowerShell binds each one, and most of them come from the pipeline by property name, so a piped
 * object whose property names match fills them in. Most values are stored by name through the base
 * class's GetPropertyValue and SetPropertyValue, with each key spelled the same as its property.
 * AccountPassword and ChangePasswordAtLogon are held in private fields instead, and Name reuses
 * the base class's own property. ManagedByList binds only in the "Identity" parameter set.
 */
using System;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using Daldalio.Adaxes.PowerShellModule.Directory;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Represents a set of parameters that is added by Lorverio to the PowerShell command
    /// 'New-AdmComputer'.
    /// </summary>
    public class NewAdmComputerParameterSet : NewAdmObjectBaseParameterSet
    {
        /// <summary>
        /// Kept in a field instead of the property store, which keeps this value out of the
        /// attributes that are written.
        /// </summary>
        private SecureString accountPassword;
        /// <summary>
        /// Also stored in a field; null means the parameter was not given.
        /// </summary>
        private bool? changePasswordAtLogon;

        /// <summary>
        /// Nullable types let an omitted parameter stay null, so that only the parameters actually
        /// given are set.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public DateTime? AccountExpirationDate
        {
            // The getter and setter use the same key, so a value bound by PowerShell is read back
            // from the same store entry; changing the key in only one of them would split the two.
            get { return GetPropertyValue<DateTime?>("AccountExpirationDate"); }
            set { SetPropertyValue("AccountExpirationDate", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AccountNotDelegated
        {
            // A nullable switch-like value has three states: true, false, or null when omitted, so
            // an explicit $false is stored and is kept apart from leaving the parameter out.
            get { return GetPropertyValue<bool?>("AccountNotDelegated"); }
            set { SetPropertyValue("AccountNotDelegated", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SecureString AccountPassword
        {
            // Read and written directly on the field, so this value never passes through
            // SetPropertyValue and is not among the values the other parameters share.
            get { return accountPassword; }
            set { accountPassword = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AllowReversiblePasswordEncryption
        {
            get { return GetPropertyValue<bool?>("AllowReversiblePasswordEncryption"); }
            set { SetPropertyValue("AllowReversiblePasswordEncryption", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? CannotChangePassword
        {
            get { return GetPropertyValue<bool?>("CannotChangePassword"); }
            set { SetPropertyValue("CannotChangePassword", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public X509Certificate[] Certificates
        {
            // The whole array is stored as one value under one key, so binding a new array
            // replaces the stored one rather than adding to it.
            get { return GetPropertyValue<X509Certificate[]>("Certificates"); }
            set { SetPropertyValue("Certificates", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ChangePasswordAtLogon
        {
            // Backed by the field like AccountPassword, so this getter returns null until
            // PowerShell binds a value and never reads the property store.
            get { return changePasswordAtLogon; }
            set { changePasswordAtLogon = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string DisplayName
        {
            get { return GetPropertyValue<string>("DisplayName"); }
            set { SetPropertyValue("DisplayName", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string DNSHostName
        {
            get { return GetPropertyValue<string>("DNSHostName"); }
            set { SetPropertyValue("DNSHostName", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            get { return GetPropertyValue<bool?>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string HomePage
        {
            get { return GetPropertyValue<string>("HomePage"); }
            set { SetPropertyValue("HomePage", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Location
        {
            get { return GetPropertyValue<string>("Location"); }
            set { SetPropertyValue("Location", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public object ManagedBy
        {
            // Typed as object so that any value can be bound, not only a string; the getter
            // returns it as stored, with no conversion in this class.
            get { return GetPropertyValue<object>("ManagedBy"); }
            set { SetPropertyValue("ManagedBy", value); }
        }

        /// <summary>
        /// Bound only in the "Identity" parameter set and not taken from the pipeline by property
        /// name.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public string[] ManagedByList
        {
            // Unlike ManagedBy, this takes an array of strings, and it binds only when the
            // "Identity" parameter set is in use.
            get { return GetPropertyValue<string[]>("ManagedByList"); }
            set { SetPropertyValue("ManagedByList", value); }
        }

        /// <summary>
        /// Overridden so that Name binds at position 1 and can come from the pipeline by property
        /// name.
        /// </summary>
        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true)]
        public override string Name
        {
            // Both accessors delegate to the base property, so Name is stored wherever the base
            // class keeps it; only the parameter attributes differ here.
            get { return base.Name; }
            set { base.Name = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string OperatingSystem
        {
            get { return GetPropertyValue<string>("OperatingSystem"); }
            set { SetPropertyValue("OperatingSystem", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string OperatingSystemHotfix
        {
            get { return GetPropertyValue<string>("OperatingSystemHotfix"); }
            set { SetPropertyValue("OperatingSystemHotfix", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string OperatingSystemServicePack
        {
            get { return GetPropertyValue<string>("OperatingSystemServicePack"); }
            set { SetPropertyValue("OperatingSystemServicePack", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string OperatingSystemVersion
        {
            get { return GetPropertyValue<string>("OperatingSystemVersion"); }
            set { SetPropertyValue("OperatingSystemVersion", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? PasswordNeverExpires
        {
            get { return GetPropertyValue<bool?>("PasswordNeverExpires"); }
            set { SetPropertyValue("PasswordNeverExpires", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? PasswordNotRequired
        {
            get { return GetPropertyValue<bool?>("PasswordNotRequired"); }
            set { SetPropertyValue("PasswordNotRequired", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ProtectedFromAccidentalDeletion
        {
            get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
            set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string SamAccountName
        {
            get { return GetPropertyValue<string>("SamAccountName"); }
            set { SetPropertyValue("SamAccountName", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] ServicePrincipalNames
        {
            // When PowerShell binds a single string to this array parameter, it becomes a
            // one-element array, so callers may pass one name or many.
            get { return GetPropertyValue<string[]>("ServicePrincipalNames"); }
            set { SetPropertyValue("ServicePrincipalNames", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? TrustedForDelegation
        {
            get { return GetPropertyValue<bool?>("TrustedForDelegation"); }
            set { SetPropertyValue("TrustedForDelegation", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string UserPrincipalName
        {
            // Stored under its own key, apart from SamAccountName and DNSHostName; this class sets
            // none of them from the others.
            get { return GetPropertyValue<string>("UserPrincipalName"); }
            set { SetPropertyValue("UserPrincipalName", value); }
        }
    }
}
