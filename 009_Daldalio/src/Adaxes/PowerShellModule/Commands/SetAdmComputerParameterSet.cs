/*
 * Declares the dynamic parameters for setting a computer. Almost every property reads and writes
 * through the inherited GetPropertyValue and SetPropertyValue under a name equal to its own, so
 * both accessors of a property must use the same string. ChangePasswordAtLogon is the exception:
 * it lives in a private field and SetAdmComputerCommandExecutor turns it into pwdLastSet. All
 * parameters are optional, and all except SamAccountName belong only to the Identity parameter
 * set.
 */
using System;
using System.Collections;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    // Class does not override Equals because it does not use due to reference implementation 
    [SuppressMessage("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals", Justification = "Reference implementation")]
    public class SetAdmComputerParameterSet : PropertyParameterSet
    {
        #region Public properties based on ADS_USER_FLAG
        /// <summary>
        /// The booleans grouped here are nullable, so an explicit $false is distinct from a
        /// parameter that was never bound.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public bool? Enabled
        {
            get { return GetPropertyValue<bool?>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool? AccountNotDelegated
        {
            get { return GetPropertyValue<bool?>("AccountNotDelegated"); }
            set { SetPropertyValue("AccountNotDelegated", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool? AllowReversiblePasswordEncryption
        {
            get { return GetPropertyValue<bool?>("AllowReversiblePasswordEncryption"); }
            set { SetPropertyValue("AllowReversiblePasswordEncryption", value); }
        }

        /// <summary>
        /// Kept out of the inherited property store, unlike its neighbours. The executor reads this
        /// field and writes pwdLastSet as 0 for $true or -1 for $false.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public bool? ChangePasswordAtLogon
        {
            get { return changePasswordAtLogon; }
            set { changePasswordAtLogon = value; }
        }
        private bool? changePasswordAtLogon;

        [Parameter(ParameterSetName = "Identity")]
        public bool? CannotChangePassword
        {
            get { return GetPropertyValue<bool?>("CannotChangePassword"); }
            set { SetPropertyValue("CannotChangePassword", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool? PasswordNeverExpires
        {
            get { return GetPropertyValue<bool?>("PasswordNeverExpires"); }
            set { SetPropertyValue("PasswordNeverExpires", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool? PasswordNotRequired
        {
            get { return GetPropertyValue<bool?>("PasswordNotRequired"); }
            set { SetPropertyValue("PasswordNotRequired", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool? TrustedForDelegation
        {
            get { return GetPropertyValue<bool?>("TrustedForDelegation"); }
            set { SetPropertyValue("TrustedForDelegation", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool? ProtectedFromAccidentalDeletion
        {
            get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
            set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
        }
        #endregion

        #region Public properties
        [Parameter(ParameterSetName = "Identity")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string DisplayName
        {
            get { return GetPropertyValue<string>("DisplayName"); }
            set { this.SetPropertyValue("DisplayName", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string DNSHostName
        {
            get { return GetPropertyValue<string>("DNSHostName"); }
            set { this.SetPropertyValue("DNSHostName", value); }
        }

        /// <summary>
        /// Nullable, so the parameter accepts $null as well as a date.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public DateTime? AccountExpirationDate
        {
            get { return GetPropertyValue<DateTime?>("AccountExpirationDate"); }
            set { SetPropertyValue("AccountExpirationDate", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string HomePage
        {
            get { return GetPropertyValue<string>("HomePage"); }
            set { SetPropertyValue("HomePage", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string Location
        {
            get { return GetPropertyValue<string>("Location"); }
            set { SetPropertyValue("Location", value); }
        }

        /// <summary>
        /// Typed as object, so binding accepts any value and leaves its interpretation to whatever
        /// reads the stored property.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public object ManagedBy
        {
            get { return GetPropertyValue<object>("ManagedBy"); }
            set { SetPropertyValue("ManagedBy", value); }
        }

        /// <summary>
        /// ManagedByList, ServicePrincipalNames and Certificates take a Hashtable, which is stored
        /// as passed without checking its keys here.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public Hashtable ManagedByList
        {
            get { return GetPropertyValue<Hashtable>("ManagedByList"); }
            set { SetPropertyValue("ManagedByList", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string OperatingSystem
        {
            get { return GetPropertyValue<string>("OperatingSystem"); }
            set { SetPropertyValue("OperatingSystem", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string OperatingSystemHotfix
        {
            get { return GetPropertyValue<string>("OperatingSystemHotfix"); }
            set { SetPropertyValue("OperatingSystemHotfix", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string OperatingSystemServicePack
        {
            get { return GetPropertyValue<string>("OperatingSystemServicePack"); }
            set { SetPropertyValue("OperatingSystemServicePack", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string OperatingSystemVersion
        {
            get { return GetPropertyValue<string>("OperatingSystemVersion"); }
            set { SetPropertyValue("OperatingSystemVersion", value); }
        }

        /// <summary>
        /// The only parameter without a ParameterSetName, so it is available in every parameter set
        /// of the cmdlet, not just Identity.
        /// </summary>
        [Parameter]
        public string SamAccountName
        {
            get { return GetPropertyValue<string>("SamAccountName"); }
            set { this.SetPropertyValue("SamAccountName", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public Hashtable ServicePrincipalNames
        {
            get { return GetPropertyValue<Hashtable>("ServicePrincipalNames"); }
            set { SetPropertyValue("ServicePrincipalNames", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string UserPrincipalName
        {
            get { return GetPropertyValue<string>("UserPrincipalName"); }
            set { SetPropertyValue("UserPrincipalName", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public Hashtable Certificates
        {
            get { return GetPropertyValue<Hashtable>("Certificates"); }
            set { SetPropertyValue("Certificates", value); }
        }

        #endregion
    }
}
