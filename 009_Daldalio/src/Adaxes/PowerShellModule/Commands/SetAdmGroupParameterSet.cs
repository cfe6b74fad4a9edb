/*
 * Declares the dynamic parameters for setting a group. Each property reads and writes through the
 * inherited GetPropertyValue and SetPropertyValue under a name equal to its own, so both accessors
 * must use the same string. All parameters are optional and belong to the Identity parameter set,
 * including SamAccountName, which on the computer command is available in every set.
 */
using System.Collections;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Commands;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands 
{
    // Class does not override Equals because it does not use due to reference implementation 
    [SuppressMessage("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals", Justification="Reference implementation")]
    public class SetAdmGroupParameterSet : PropertyParameterSet
    {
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
        public bool? ProtectedFromAccidentalDeletion
        {
            get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
            set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
        }

        /// <summary>
        /// ValidateNotNull makes an explicit $null fail at binding even though the type is
        /// nullable. Leaving the parameter out is still allowed.
        /// </summary>
        [ValidateNotNull]
        [Parameter(ParameterSetName = "Identity")]
        public ADGroupCategory? GroupCategory
        {
            get { return GetPropertyValue<ADGroupCategory?>("GroupCategory"); }
            set { SetPropertyValue("GroupCategory", value); }
        }

        [ValidateNotNull]
        [Parameter(ParameterSetName = "Identity")]
        public ADGroupScope? GroupScope
        {
            // Reads the stored value as the non-nullable ADGroupScope and then casts it, unlike
            // GroupCategory, which reads the nullable type directly.
            get { return (ADGroupScope?)GetPropertyValue<ADGroupScope>("GroupScope"); }
            set { SetPropertyValue("GroupScope", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string HomePage
        {
            get { return GetPropertyValue<string>("HomePage"); }
            set { SetPropertyValue("HomePage", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public object ManagedBy
        {
            get { return GetPropertyValue<object>("ManagedBy"); }
            set { SetPropertyValue("ManagedBy", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string SamAccountName
        {
            get { return GetPropertyValue<string>("SamAccountName"); }
            set { this.SetPropertyValue("SamAccountName", value); }
        }

        /// <summary>
        /// Takes a Hashtable, which is stored as passed without checking its keys here.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public Hashtable ManagedByList
        {
            get { return GetPropertyValue<Hashtable>("ManagedByList"); }
            set { SetPropertyValue("ManagedByList", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string Email
        {
            get { return GetPropertyValue<string>("Email"); }
            set { SetPropertyValue("Email", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string MailNickname
        {
            get { return GetPropertyValue<string>("MailNickname"); }
            set { SetPropertyValue("MailNickname", value); }
        }

        /// <summary>
        /// Visibility and RequireSenderAuthenticationEnabled use non-nullable types, so their
        /// getters return a plain enum value or bool and never null.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public GroupVisibility Visibility
        {
            get { return GetPropertyValue<GroupVisibility>("Visibility"); }
            set { SetPropertyValue("Visibility", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public bool RequireSenderAuthenticationEnabled
        {
            get { return GetPropertyValue<bool>("RequireSenderAuthenticationEnabled"); }
            set { SetPropertyValue("RequireSenderAuthenticationEnabled", value); }
        }
        #endregion
    }
}
