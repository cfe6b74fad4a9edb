using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml.Schema {
	/// <summary>
	///   A raw class that encapsulates open content for raw attribute
	///   definition.
	/// </summary>
	public class RawAttributeDefinition : Extensible {
		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinition"/> class.
		/// </summary>
		public RawAttributeDefinition() {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinition"/> class.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of the <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinition(string name) : this(name, null, null, false) {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinition"/>.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of the <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <param name="type">
		///   <para>
		///     The value of the <see cref="Type"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinition(string name, string type) : this(name, type, null, false) {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinition"/>.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of the <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <param name="type">
		///   <para>
		///     The value of the <see cref="Type"/>.
		///   </para>
		/// </param>
		/// <param name="description">
		///   <para>
		///     The value of the <see cref="Description"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinition(string name, string type, string description) : this(name, type, description, false) {}

		/// <summary>
		///   Initializes a new instance of the
		///   <see cref="RawAttributeDefinition"/>.
		/// </summary>
		/// <param name="name">
		///   <para>
		///     The value of the <see cref="Name"/>.
		///   </para>
		/// </param>
		/// <param name="type">
		///   <para>
		///     The value of the <see cref="Type"/>.
		///   </para>
		/// </param>
		/// <param name="description">
		///   <para>
		///     The value of the <see cref="Description"/>.
		///   </para>
		/// </param>
		/// <param name="isMultivalued">
		///   <para>
		///     The value of the <see cref="IsMultivalued"/>.
		///   </para>
		/// </param>
		/// <exception cref="ArgumentException">
		///   <para>
		///     The value of <paramref name="name"/> is <c>null</c> or an empty
		///     string (&quot;&quot;).
		///   </para>
		/// </exception>
		public RawAttributeDefinition(string name, string type, string description, bool isMultivalued) {
			// Only this constructor checks the name. The parameterless one used by XmlSerializer
			// leaves the name null until the Name setter assigns it.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.name = name;
			// A null type is kept as null, and the Type getter later reports the default type
			// instead.
			Description = description;
			IsMultivalued = isMultivalued;
			this.type = type;
		}

		/// <summary>
		///   Gets or sets the description of the attribute.
		/// </summary>
		/// <value>
		///   <para>
		///     The description of the attribute.
		///   </para>
		/// </value>
		[XmlAttribute("description")]
		public string Description { get; set; }

		/// <summary>
		///   Gets or sets a value indicating whether the attribute is
		///   multivalued.
		/// </summary>
		/// <value>
		///   <para>
		///     <c>true</c> if the attribute is multivalued, <c>false</c>
		///     otherwise
		///   </para>
		/// </value>
		[XmlAttribute("multivalued")]
		[DefaultValue(false)]
		public bool IsMultivalued { get; set; }

		/// <summary>
		///   Gets or sets the attribute the name.
		/// </summary>
		/// <value>
		///   <para>
		///     The attribute name.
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
				// Unlike RawObjectClassDefinition.Name, this setter rejects null or empty values.
				// An empty name attribute in the XML therefore fails deserialization.
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

				name = value;
			}
		}

		/// <summary>
		///   Gets or sets the attribute type.
		/// </summary>
		/// <value>
		///   <para>
		///     The attribute type.
		///   </para>
		/// </value>
		[XmlAttribute("type")]
		[DefaultValue(DefaultType)]
		public string Type {
			get {
				// A missing type reads as the default type. Because of DefaultValue, the
				// serializer leaves the attribute out when the value equals the default.
				if (type == null) {
					return DefaultType;
				}
				return type;
			}
			set {
				type = value;
			}
		}

		/// <summary>
		///   Converts <see cref="Type"/> to
		///   <see cref="XmlTypeCode"/>.
		/// </summary>
		/// <returns>
		///   The <see cref="XmlTypeCode"/> corresponding to the
		///   <see cref="Type"/>.
		/// </returns>
		public XmlTypeCode TypeCode {
			// The type is converted on every read, so changing Type also changes TypeCode.
			get { return DefaultDsmlValueConverter.Instance.GetTypeCode(Type); }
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
		///     same type and represent the same value; otherwise, <c>false</c>.
		///   </para>
		/// </returns>
		public override bool Equals(object obj) {
			if (obj == this) {
				return true;
			}

			if (obj == null) {
				return false;
			}

			RawAttributeDefinition other = obj as RawAttributeDefinition;
			if (other == null) {
				return false;
			}

			// Open content from the base class must also match.
			if (!base.Equals(obj)) {
				return false;
			}

			// The comparison uses the Type getter, so a null type and an explicit default type
			// count as equal. All strings are compared case-sensitively.
			return StringComparer.Ordinal.Equals(Description, other.Description)
				&& StringComparer.Ordinal.Equals(Name, other.Name)
				&& StringComparer.Ordinal.Equals(Type, other.Type)
				&& IsMultivalued == other.IsMultivalued;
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
			// The hash uses the same members as Equals, including the defaulted type, so equal
			// instances hash alike.
			return base.GetHashCode()
				^ (Description != null ? StringComparer.Ordinal.GetHashCode(Description) : 0)
				^ (Name != null ? StringComparer.Ordinal.GetHashCode(Name) : 0)
				^ (Type != null ? StringComparer.Ordinal.GetHashCode(Type) : 0)
				^ IsMultivalued.GetHashCode();
		}

		#region Finals

		/// <summary>
		/// This is the type reported when none is set. It must stay identical to the DefaultValue
		/// attribute on Type.
		/// </summary>
		private const string DefaultType = "xsd:string";

		/// <summary>
		///   The name of the attribute definition.
		/// </summary>
		private string name;

		/// <summary>
		///   The type of the attribute definition.
		/// </summary>
		private string type;

		#endregion
	}
}
