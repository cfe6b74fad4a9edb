/*
 * Holds the single dynamic parameter of the group membership executor: the members to add or
 * remove.
 */
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.PowerShellModule.Directory;
using System.Security.Principal;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;

namespace Daldalio.Adaxes.PowerShellModule.Commands 
{
    // Class does not override Equals because it does not use due to reference implementation 
    [SuppressMessage("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals", Justification="Reference implementation")]
    public class SetAdmGroupMembersParameterSet : PropertyParameterSet
    {
        #region Public properties
        /// <summary>
        /// Mandatory in the Identity set and bound at position 1. ValidateNotNullOrEmpty rejects
        /// $null or an empty array, and the object element type passes any identity form on to
        /// resolution.
        /// </summary>
        [Parameter(ParameterSetName = "Identity", Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public object[] Members
        {
            get { return this.members; }
            set { this.members = value; }
        }
        private object[] members;
        #endregion
    }
}
