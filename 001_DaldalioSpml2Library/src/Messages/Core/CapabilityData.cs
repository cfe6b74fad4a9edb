namespace Daldalio.Spml2Library.Messages.Core
{
    using System;
    using System.ComponentModel;

    using System.Xml.Serialization;

    /// <summary>
    /// Specifies additional data pertaining to the add operation.
    /// </summary>
    public class CapabilityData : Extensible
    {
        private string capabilityUri;

        private bool isMustUnderstand;

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityData"/> class.
        /// </summary>
        public CapabilityData() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityData"/> class.
        /// </summary>
        /// <param name="capabilityUri">The capability URI.</param>
        public CapabilityData(string capabilityUri)
            : this (capabilityUri, false)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityData"/> class.
        /// </summary>
        /// <param name="capabilityUri">The capability URI.</param>
        /// <param name="isMustUnderstand">if set to <c>true</c> the responding provider
        /// must understand and apply the specified PDS; otherwise, <c>false</c>.</param>
        /// <exception cref="T:System.ArgumentNullException">The value of the <paramref name="capabilityUri"/> argument was a null reference.</exception>
        public CapabilityData(string capabilityUri, bool isMustUnderstand)
        {
            // Only null is rejected; an empty URI is allowed.
            if (capabilityUri == null)
            {
                throw new ArgumentNullException("capabilityUri");
            }

            this.IsMustUnderstand = isMustUnderstand;
            this.CapabilityUri = capabilityUri;
        }
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            CapabilityData data = obj as CapabilityData;

            if (data == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // Both the URI and the must-understand flag must match after the base content.
            return object.Equals(this.CapabilityUri, data.CapabilityUri)
                && this.IsMustUnderstand == data.IsMustUnderstand;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The bool hash changes only the lowest bit.
            return base.GetHashCode()
                    ^ (this.CapabilityUri == null ? 0 : this.CapabilityUri.GetHashCode())
                    ^ (this.IsMustUnderstand.GetHashCode())
                    ^ 1767189981;
        }

        /// <summary>
        /// Gets or sets the capability URI.
        /// </summary>
        /// <value>The capability URI.</value>
        [XmlAttribute(SpmlSchema.CapabilityUri)]
        public string CapabilityUri
        {
            get
            {
                return this.capabilityUri;
            }

            set
            {
                this.capabilityUri = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the provider must understand and apply.
        /// the PDS given in this <see cref="CapabilityData"/> object.
        /// </summary>
        /// <value><c>true</c> if the responding provider must understand and apply the PDS
        /// given in this <see cref="CapabilityData"/> object; otherwise, <c>false</c>.</value>
        [XmlAttribute(SpmlSchema.MustUnderstand)]
        [DefaultValue(false)]
        public bool IsMustUnderstand
        {
            get
            {
                return this.isMustUnderstand;
            }

            set
            {
                this.isMustUnderstand = value;
            }
        }
    }
}
