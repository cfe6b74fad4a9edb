/*
 * Abstract base for property sets that describe configuration objects. Its protected constructor
 * registers Name, DistinguishedName, Guid and Description in the inherited Properties collection,
 * so every derived set starts with these four entries. Read-only accessors fetch them by the same
 * private name constants.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    
    /// <summary>
    /// Corresponds Powershell results of commands with ConfigurableObject in output, e.g Get-ThrottlingPolicy
    /// </summary>
    abstract class ConfigurationObjectPropertySet : PSPropertySet
    {
        #region Property names
        /// <summary>
        /// These constants are private, so derived classes reach these values only through the
        /// accessors below.
        /// </summary>
        private const string NameName = "Name";
        private const string DistinguishedNameName = "DistinguishedName";
        private const string GuidName = "Guid";
        private const string DescriptionName = "Description";
        #endregion

        #region Constructor
        protected ConfigurationObjectPropertySet()
        {
            Properties.Add(NameName, new PSProperty(NameName));
            Properties.Add(DistinguishedNameName, new PSProperty(DistinguishedNameName));
            Properties.Add(GuidName, new PSProperty(GuidName));
            Properties.Add(DescriptionName, new PSProperty(DescriptionName));
        }
        #endregion

        #region Easy access members
        public string Name
        {
            get { return (string)Properties[NameName].Value; }
        }

        public string DistinguishedName
        {
            get { return (string)Properties[DistinguishedNameName].Value; }
        }

        /// <summary>
        /// Unboxes the stored value directly. It throws NullReferenceException when no value is
        /// stored and InvalidCastException when the value is not a Guid.
        /// </summary>
        public Guid Guid
        {
            get { return (Guid)Properties[GuidName].Value; }
        }

        public string Description
        {
            get { return Properties[DescriptionName].GetValueAs<string>(); }
        }
        #endregion
    }
}
