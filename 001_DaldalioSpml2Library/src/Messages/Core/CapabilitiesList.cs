namespace Daldalio.Spml2Library.Messages.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Utils;

    /// <summary>
    /// Represents a capabilities element of the Core schema.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlSchema.Core)]
    public class CapabilitiesList
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "capabilities";

        private Collection<Capability> capabilities;

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilitiesList"/> class.
        /// </summary>
        public CapabilitiesList() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilitiesList"/> class
        /// with the specified list of capabilities.
        /// </summary>
        /// <param name="capabilities">List of capabilities.</param>
        /// <exception cref="ArgumentNullException">The value of the <paramref name="capabilities"/> argument was a null reference.</exception>
        public CapabilitiesList(IList<Capability> capabilities)
        {
            if (capabilities == null)
            {
                // The exception names the XML element, not the parameter.
                throw new ArgumentNullException(CapabilitiesList.ElementName);
            }

            // Collection wraps the given list rather than copying it, so changes to the caller's
            // list show up here.
            this.capabilities = new Collection<Capability>(capabilities);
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

            CapabilitiesList target = obj as CapabilitiesList;

            if (target == null)
            {
                return false;
            }

            CollectionEqualityComparer<Capability> comparer =
                new CollectionEqualityComparer<Capability>();

            // Compared only by capability contents; this class has no base state to check.
            return comparer.AreEquivalent(this.Capabilities, target.Capabilities);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            CollectionEqualityComparer<Capability> comparer = 
                new CollectionEqualityComparer<Capability>();

            // The getter never returns null, so this branch is always taken.
            if (this.Capabilities != null)
            {
                return comparer.GetHashCode(this.Capabilities);
            }

            return 0;
        }

        /// <summary>
        /// Gets the list of capabilities.
        /// </summary>
        /// <value>List of capabilities.</value>
        [XmlElement(ElementName = SpmlSchema.Capability)]
        public Collection<Capability> Capabilities
        {
            get
            {
                if (this.capabilities == null)
                {
                    this.capabilities = new Collection<Capability>();
                }

                return this.capabilities;
            }

            set
            {
                this.capabilities = value;
            }
        }
    }
}
