using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML "NamespacePrefixMapping" object.
    /// </summary>
    public class NamespacePrefixMapping : Extensible
    {
        private string prefix;
        /// <summary>
        /// Named xmlNamespace because it is written as the XML attribute "namespace".
        /// </summary>
        private string xmlNamespace;

		/// <summary>
		/// Standard default constructor.
		/// </summary>
		public NamespacePrefixMapping()
		{
		}

		/// <summary>
		/// Creates an instance of <see cref="NamespacePrefixMapping"/>.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <param name="xmlNamespace">The XML namespace.</param>
        public NamespacePrefixMapping(string prefix, string xmlNamespace)
        {
            // The constructor rejects empty strings as well as null, but the property setters only
            // reject null. An empty value can therefore still be set after construction.
            ExceptionHelper.ThrowIfNullOrEmpty(prefix, "prefix");
            ExceptionHelper.ThrowIfNullOrEmpty(xmlNamespace, "xmlNamespace");

            // Assigned to the fields directly. The setters would repeat only the null check that
            // was already done.
            this.prefix = prefix;
            this.xmlNamespace = xmlNamespace;
        }

        #region Object overrides
        /// <summary>
        /// Indicates whether the current object is equal to <paramref name="obj"/> by value.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="Object"/> to be compared with the current object.
        /// </param>
        /// <returns>
        /// <b>true</b> if <paramref name="obj"/> is equal to the current object by value; <b>false</b> otherwise.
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
            NamespacePrefixMapping namespacePrefixMapping = obj as NamespacePrefixMapping;
            if (namespacePrefixMapping == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }
            // Both values are compared ordinally, so prefixes or namespaces that differ only in
            // case are different mappings.
            return StringComparer.Ordinal.Equals(this.Prefix, namespacePrefixMapping.Prefix) &&
                  StringComparer.Ordinal.Equals(this.XmlNamespace, namespacePrefixMapping.XmlNamespace);
        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures
        /// like a hash table.
        /// </summary>
        /// <returns>
        /// An integer that represents the hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                (this.Prefix == null ? 0 : StringComparer.Ordinal.GetHashCode(this.Prefix)) ^
                (this.XmlNamespace == null ? 0 : StringComparer.Ordinal.GetHashCode(this.XmlNamespace)) ^
                -1371558794;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the prefix of the namespace to which the mapping should be applied.
        /// It must be serialized as XML attribute named "prefix"
        /// </summary>
        [XmlAttribute("prefix")]
        public string Prefix
        {
            get
            {
                return this.prefix;
            }
            set
            {
                // Null is rejected, but an empty string is accepted here.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.prefix = value;
            }
        }

        /// <summary>
        /// Gets or sets the XML Namespace of this object, i.e. the namespace to which the mapping should be applied.
        /// It must be serialized as XML attribute named "namespace"
        /// </summary>
		[XmlAttribute("namespace")]
		public string XmlNamespace
        {
            get
            {
                return this.xmlNamespace;
            }
            set
            {
                // Null is rejected, but an empty string is accepted here.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.xmlNamespace = value;
            }
        }
        #endregion
    }
}
