using System;
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
    /// <summary>
    /// A <see cref="ConfigurationElement"/> that specifies parameters for the "Members" <see cref="DirectoryObjectOperationElement"/>
    /// </summary>
    public class DirectoryObjectMembersOperationParametersElement
        : OperationParametersBaseElement,
            IEquatable<DirectoryObjectMembersOperationParametersElement>
    {
        /// <summary>
        /// Both the ConfigurationProperty attribute and the indexer use this name, so it is the
        /// only XML element name read for Parameters.
        /// </summary>
        private const string parametersElementName = "parameters";

        #region IEquatable Implementation
        
        /// <summary>
        /// Two instances are equal when their Parameters are equal; no other state is compared.
        /// </summary>
        public bool Equals(DirectoryObjectMembersOperationParametersElement other)
        {
            if (other == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (Parameters.Equals(other.Parameters))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Object Overrides

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // The types must match exactly, so an instance of a derived type never equals this
            // one, even with equal Parameters.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((DirectoryObjectMembersOperationParametersElement)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.Parameters.GetHashCode();
        }

        #endregion Object Overrides

        #region Members

        #region Public Properties

        /// <summary> 
        /// Gets or sets an actual <see cref="DirectoryObjectMembersParametersElement"/>.
        /// </summary>
        [ConfigurationProperty(parametersElementName)]
        public DirectoryObjectMembersParametersElement Parameters
        {
            get
            {
                // The as cast yields null instead of throwing when the stored value is not of this
                // type.
                return this[parametersElementName] as DirectoryObjectMembersParametersElement;
            }
            set
            {
                this[parametersElementName] = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Gets a deep copy of the current <see cref="DirectoryObjectMembersOperationParametersElement"/> instance.
        /// </summary>
        /// <returns>A deep copy of the current <see cref="DirectoryObjectMembersOperationParametersElement"/> instance.</returns>
        public override object GetDeepCopy()
        {
            // The copy starts as a default instance. CopyTo then writes into the copy's own
            // Parameters element rather than assigning this one's.
            DirectoryObjectMembersOperationParametersElement copy 
                = new DirectoryObjectMembersOperationParametersElement();

            this.CopyTo(copy);

            return copy;
        }

        /// <summary>
        /// Determines whether the current <see cref="DirectoryObjectMembersOperationParametersElement"/> instance
        /// is a default instance.
        /// </summary>
        /// <returns>
        /// <b>true</b> if the current <see cref="DirectoryObjectMembersOperationParametersElement"/> instance is a default
        /// instance; otherwise, <b>false</b>.
        /// </returns>
        public override bool IsDefault()
        {
            // Default instance of the DirectoryObjectMembersOperationParametersElement class
            DirectoryObjectMembersOperationParametersElement defaultInstance
                = new DirectoryObjectMembersOperationParametersElement();

            // Default means Parameters equal those of a freshly constructed instance, as Equals
            // decides above.
            if (this.Equals(defaultInstance))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the default instance of the current <see cref="DirectoryObjectMembersOperationParametersElement"/> class.
        /// </summary>
        /// <returns>
        /// The default instance of the current <see cref="DirectoryObjectMembersOperationParametersElement"/> class.
        /// </returns>
        public override object GetDefault()
        {
            // Each call returns a new instance, so a caller can change it without affecting other
            // callers.
            return new DirectoryObjectMembersOperationParametersElement();
        }

        /// <summary>
        /// Copies the contents to a specified object.
        /// </summary>
        /// <param name="destination">A destination object.</param>
        public override void CopyTo(object destination)
        {
            // The destination must be this type or a subtype; any other object throws
            // InvalidCastException.
            DirectoryObjectMembersOperationParametersElement destinationTyped = 
                (DirectoryObjectMembersOperationParametersElement)destination;

            // Writes into the destination's existing Parameters element instead of replacing it.
            this.Parameters.CopyTo(destinationTyped.Parameters);
        }

        #endregion Public Methods

        #endregion Members
    }
}
