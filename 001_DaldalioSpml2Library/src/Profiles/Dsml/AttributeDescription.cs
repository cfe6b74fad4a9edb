using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
    /// <summary>
    /// An "AttributeDescription" is the name of an attribute type.
    /// </summary>
    [XmlRoot(ElementName = AttributeDescription.ElementName, Namespace = "urn:oasis:names:tc:DSML:2:0:core")]
    public class AttributeDescription
    {
        /// <summary>
        /// The element name.
        /// </summary>
        public const string ElementName = "attribute";

        /// <summary>
        /// The name.
        /// </summary>
        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeDescription"/> class.
        /// </summary>
        public AttributeDescription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeDescription"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public AttributeDescription(string name)
        {
            // Goes through the property so the constructor applies the same null, empty and
            // pattern checks as the setter.
            this.Name = name;
        }

        /// <summary>
        /// Returns true if the two objects are equivalent.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True when the objects are equivalent, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj == this)
            {
                return true;
            }

            AttributeDescription descr = obj as AttributeDescription;
            if (descr == null)
            {
                return false;
            }

            // Names compare case-sensitively, so "cn" and "CN" are different descriptions.
            return StringComparer.Ordinal.Equals(this.Name, descr.Name);
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // A null name, possible only after the parameterless constructor, hashes as 0 before
            // the constant is mixed in.
            return (this.Name == null ? 0 : StringComparer.Ordinal.GetHashCode(this.Name)) ^ 1116974160;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        /// <exception cref="DsmlProfileException">On attempt to set the value to null or empty,
        /// or if the name does not match the following regular expression: ^((([0-2](\.[0-9]+)+)|([a-zA-Z]+([a-zA-Z0-9]|[-])*))(;([a-zA-Z0-9]|[-])+)*)$ and attribute name validation is enabled.</exception>
        /// <remarks>
        /// <para>To disable the validation against the regular expression, set the ValidateAttributeNames boolean property to <c>false</c> in the settings file.</para>
        /// <para>Here is a sample fragment of settings file with the validation disabled:
        /// <code>
        /// <![CDATA[
        /// <spmlSettings>
        ///    <dsmlProfile validateAttributeNames="false" />
        /// </spmlSettings>
        /// ]]>
        /// </code>
        /// </para>
        /// </remarks>
        [XmlAttribute("name")]
        public string Name
        {
            get { return this.name; }
            set
            {
                // Emptiness is always rejected; only the pattern check below can be turned off by
                // settings.
                ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
                AttributeDescriptionValueValidator.EnsureIsValid(value);
                this.name = value;
            }
        }
    }
}
