using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
	/// <summary>
	///   An element that represents the reference to
	///   Attribute.
	/// </summary>
	public class RawAttributeDefinitionReference : Extensible {
		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinitionReference"/> class.
		/// </summary>
		public RawAttributeDefinitionReference() {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinitionReference"/> class
		///   with the given name.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinitionReference(string name) : this(name, null, false) {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinitionReference"/> class
		///   with the given name and schema.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <param name="schema">
		///   <para>
		///     The value of <see cref="Schema"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinitionReference(string name, string schema) : this(name, schema, false) {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinitionReference"/> class
		///   with the given name.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <param name="schema">
		///   <para>
		///     The value of <see cref="Schema"/>.
		///   </para>
		/// </param>
		/// <param name="isRequired">
		///   <para>
		///     The value of <see cref="IsRequired"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinitionReference(string name, string schema, bool isRequired) {
			// A null schema means the reference has no schema location.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.name = name;
			this.schema = schema;
			this.isRequired = isRequired;
		}

		/// <summary>
		///   Gets or sets the (within the document) the location of the
		///   XML document which contains the target referenced AttributeDefinition
		///   (as the base URI for relative XPath references).
		/// </summary>
		/// <value>
		///   <para>
		///     (Within the document) the location of the XML document
		///     which contains the target referenced AttributeDefinition.
		///   </para>
		/// </value>
		[XmlAttribute("schema")]
		public string Schema {
			get { return schema; }
			set { schema = value; }
		}

		/// <summary>
		///   Gets or sets a value indicating whether this attribute must be
		///   present on all entries of this object class.
		/// </summary>
		/// <value>
		///   <para>
		///     <c>true</c> if the specified attribute must be present on all
		///     entries of this object class; otherwise,
		///     <c>false.</c> The default value is: <c>false</c>.
		///   </para>
		/// </value>
		[XmlAttribute("required")]
		[DefaultValue(false)]
		public bool IsRequired {
			get { return isRequired; }
			set { isRequired = value; }
		}

		/// <summary>
		///   Gets or sets an Name of the corresponding <see cref="RawAttributeDefinition"/> element on a consumer system.
		/// </summary>
		/// <value>
		///   <para>
		///     An Name of the corresponding
		///     <see cref="RawAttributeDefinition"/> element on a consumer
		///     system.
		///   </para>
		/// </value>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value assigned to the property (<c>value</c>) is <c>null</c>
		///     or an empty string (&quot;&quot;).
		///   </para>
		/// </exception>
		[XmlAttribute("name")]
		public string Name {
			get { return name; }
			set {
				// The setter applies the same non-empty rule as the constructor, and it also
				// applies during XML deserialization.
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

				name = value;
			}
		}

		/// <summary>
		///   Indicates whether this instance and a specified object are equal.
		/// </summary>
		/// <param name="obj">
		///   <para>
		///     Another object to compare to.
		///   </para>
		/// </param>
		/// <returns>
		///   <c>true</c> if <paramref name="obj"/> and this instance are the
		///   same type and represent the same value; otherwise,
		///   <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			if (obj == this) {
				return true;
			}

			if (obj == null) {
				return false;
			}

			RawAttributeDefinitionReference other = obj as RawAttributeDefinitionReference;
			if (other == null) {
				return false;
			}

			if (!base.Equals(obj)) {
				return false;
			}

			// When only one side has a schema, the two references are not equal. When both are
			// null, the comparison goes on to the name and the required flag.
			if ((Schema == null) || (other.Schema == null)) {
				if (!((Schema == null) && (other.Schema == null))) {
					return false;
				}
			}

			// The schema is compared with string.Equals, which is ordinal and case-sensitive, like
			// the name.
			return ((Schema != null) ? Schema.Equals(other.Schema) : true)
				&& StringComparer.Ordinal.Equals(Name, other.Name)
				&& IsRequired == other.IsRequired;
		}

		/// <summary>
		///   Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		///   <para>
		///     A 32-bit signed integer hash code.
		///   </para>
		/// </returns>
		public override int GetHashCode() {
			return base.GetHashCode()
				^ IsRequired.GetHashCode()
				^ ((Schema == null) ? 0 : Schema.GetHashCode())
				^ (Name != null ? StringComparer.Ordinal.GetHashCode(Name) : 0);
		}

		#region Finals

		/// <summary>
		///   The name of AttributeDefinition.
		/// </summary>
		private string name;

		/// <summary>
		///   (Within the document) the location of the XML document
		///   which contains the target referenced AttributeDefinition.
		/// </summary>
		private string schema;

		/// <summary>
		///   Whether this attribute must be present on all entries of
		///   this object class.
		/// </summary>
		private bool isRequired;

		#endregion
	}
}
