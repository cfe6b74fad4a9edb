using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
  /// <summary>
  ///   Represents a reference to an yet not processed object class.
  /// </summary>
	public class RawObjectClassDefinitionReference : Extensible {
    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinitionReference"/> class.
    /// </summary>
    public RawObjectClassDefinitionReference() { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinitionReference"/> class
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
    public RawObjectClassDefinitionReference(string name) : this(name, null) { }

    /// <summary>
    ///   Initializes a new instance of the
    ///   <see cref="RawObjectClassDefinitionReference"/> class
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
    public RawObjectClassDefinitionReference(string name, string schema) {
      // Only the constructor enforces a non-empty name. The Name setter accepts any value.
      ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
      this.name = name;
      this.schema = schema;
    }

    /// <summary>
    ///   Gets or sets (within the document) the location of the XML
    ///   document which contains the target referenced ObjectClass
    ///   (as the base URI for relative XPath references).
    /// </summary>
    /// <value>
    ///   <para>
    ///     (Within the document) the location of the XML document which
    ///     contains the target referenced ObjectClass (as the base URI for
    ///     relative XPath references).
    ///   </para>
    /// </value>
    [XmlAttribute("schemaref")]
    public string Schema {
      // In XML this value is written as the "schemaref" attribute, while
      // RawAttributeDefinitionReference uses "schema".
      get { return schema; }
      set { schema = value; }
    }

    /// <summary>
    ///   Gets or sets an Name of the corresponding
    ///   <see cref="RawObjectClassDefinition"/> element on a consumer system.
    /// </summary>
    /// <value>
    ///   <para>
    ///     An Name of the corresponding
    ///     <see cref="RawObjectClassDefinition"/> element on a consumer
    ///     system.
    ///   </para>
    /// </value>
    [XmlAttribute("name")]
    public string Name {
      get { return name; }
      set { name = value; }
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
    ///   <para>
    ///     <c>true</c> if <paramref name="obj"/> and this instance are the
    ///     same type and represent the same value; otherwise,
    ///     <c>false</c>.
    ///   </para>
    /// </returns>
		public override bool Equals(object obj) {
			if (obj == this) {
				return true;
			}

			if (obj == null) {
				return false;
			}

			RawObjectClassDefinitionReference other = obj as RawObjectClassDefinitionReference;
			if (other == null) {
				return false;
			}

			if (!base.Equals(obj)) {
				return false;
			}

			// When only one side has a schema, the two references are not equal. Two null schemas
			// are treated as equal.
			if ((Schema == null) || (other.Schema == null)) {
				if (!((Schema == null) && (other.Schema == null))) {
					return false;
				}
			}

			// Both the schema and the name are compared case-sensitively.
			return ((Schema != null) ? Schema.Equals(other.Schema) : true)
				&& StringComparer.Ordinal.Equals(Name, other.Name);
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
			// The hash uses the same members as Equals.
			return base.GetHashCode()
				^ ((Schema == null) ? 0 : Schema.GetHashCode())
				^ (Name != null ? StringComparer.Ordinal.GetHashCode(Name) : 0);
		}

		/// <summary>
		///   The name of the referenced object class.
		/// </summary>
		private string name;

		/// <summary>
		///   (Within the document) the location of the XML document
		///   which contains the target referenced ObjectClass.
		/// </summary>
		private string schema;
	}
}
