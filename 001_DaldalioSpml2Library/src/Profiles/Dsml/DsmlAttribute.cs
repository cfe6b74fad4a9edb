/*
 * Models a named DSML attribute with a list of string-backed values, and maps it to the DSML core
 * "attr" element for XmlSerializer. The name is validated whenever it is set, and the value list
 * is created on first read, so callers never see a null list. Equality and hashing combine an
 * ordinal name comparison with a comparison of the value collections, so two attributes compare
 * equal whenever their names match exactly and their values compare equivalent.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = DsmlOceObjectTypeResolver.AttrElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class DsmlAttribute : OpenContentXmlSerializableElement
	{
		/// <summary>
		/// Attribute name kept as a public constant for callers that must single out the type
		/// attribute; nothing in this class checks for it.
		/// </summary>
		public const string ReservedTypeAttributeName = "objectclass";

		#region Fields
		private string name;
		/// <summary>
		/// Stays null until a constructor or the Values getter creates it, or until the setter
		/// assigns it, possibly null again.
		/// </summary>
		private Collection<DsmlValue> values;
		#endregion

		#region Construction
		/// <summary>
		/// Leaves the name null; XmlSerializer needs this constructor and then assigns Name through
		/// the validating setter.
		/// </summary>
		public DsmlAttribute()
		{
		}

		public DsmlAttribute(string name)
		{
			this.Name = name;
			this.values = new Collection<DsmlValue>();
		}

		public DsmlAttribute(string name, DsmlValue value)
		{
			this.Name = name;
			// Values is read through the property, so the lazy getter creates the list before the
			// single value is added.
			this.Values.Add(value);
		}

		public DsmlAttribute(string name, IList<DsmlValue> values)
		{
			this.Name = name;
			if (values != null)
			{
				this.values = new Collection<DsmlValue>();
				// Copies the items, so later changes to the caller's list don't reach this
				// attribute; a null list leaves the field null for the getter to replace.
				foreach(DsmlValue value in values)
					this.values.Add(value);
			}
		}
		#endregion

		#region override Object members
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			DsmlAttribute other = obj as DsmlAttribute;
			if (other == null)
				return false;

			// Case-sensitive comparison, so "cn" and "CN" are different attributes.
			if (!StringComparer.Ordinal.Equals(this.Name, other.Name))
				return false;

			CollectionEqualityComparer<DsmlValue> comparer = new CollectionEqualityComparer<DsmlValue>();
			if (!comparer.AreEquivalent(this.Values, other.Values))
				return false;
			return true;
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<DsmlValue> comparer = new CollectionEqualityComparer<DsmlValue>();

			// A null name adds 0, and a fixed constant is XORed in, so equal name and values
			// always give equal hashes.
			return (this.Name == null ? 0 : StringComparer.Ordinal.GetHashCode(Name))
				^ comparer.GetHashCode(this.Values)
				^ 1935030810;
		}

		#endregion

		#region Properties
		#region Name
		[XmlAttribute("name")]
		public string Name
		{
			get { return name; }
			set
			{
				// Applies on every assignment, including the one XmlSerializer makes while reading
				// the name attribute, so invalid XML names fail during deserialization.
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
				AttributeDescriptionValueValidator.EnsureIsValid(value);

				name = value;
			}
		}
		#endregion

		#region Values
		[XmlElement(ElementName = "value")]
		public Collection<DsmlValue> Values
		{
			get
			{
				// Replaces a null left by the default constructor or by assigning null, so Equals
				// and GetHashCode always get a collection.
				if (values == null)
					values = new Collection<DsmlValue>();

				return values;
			}
			set { values = value; }
		}
		#endregion
		#endregion
	}
}
