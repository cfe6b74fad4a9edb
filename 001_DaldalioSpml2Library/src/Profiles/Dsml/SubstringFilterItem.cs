/*
 * Substring filter for the DSML "substrings" element: for the named attribute it holds an optional
 * initial part, zero or more "any" parts and an optional final part, each as a DsmlValue element.
 * Name handling comes from NamedFilterItem, and all three parts take part in equality and hashing.
 */
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = SubstringFilterItem.ElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class SubstringFilterItem : NamedFilterItem
	{
		public const string ElementName = "substrings";

		#region Fields
		private DsmlValue initial;
		/// <summary>
		/// Null until the full constructor, the Any getter or the setter assigns it.
		/// </summary>
		private Collection<DsmlValue> any;
		private DsmlValue final;
		#endregion

		#region Construction
		public SubstringFilterItem()
		{
		}

		public SubstringFilterItem(string name) : base(name)
		{
		}

		public SubstringFilterItem(string name, DsmlValue initial, IList<DsmlValue> any, DsmlValue final) : base(name)
		{
			this.initial = initial;
			// A null list leaves the field null; otherwise the parts are copied in order, so later
			// changes to the caller's list don't reach this item.
			if (any != null)
			{
				this.any = new Collection<DsmlValue>();
				foreach(DsmlValue item in any)
					this.any.Add(item);
			}
			this.final = final;
		}
		#endregion Construction

		#region Overriden Object Members
		public override bool Equals(object obj)
		{
			// The base check compares the names; the parts are only compared once the names match.
			if (!base.Equals(obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			SubstringFilterItem other = obj as SubstringFilterItem;
			if (other == null)
				return false;

			// Because the Any getter replaces null with an empty collection, an item built with a
			// null list and one built with an empty list both give the comparer an empty
			// collection.
			CollectionEqualityComparer<DsmlValue> comparer = new CollectionEqualityComparer<DsmlValue>();

			// The initial and final parts are compared through DsmlValue's ordinal string
			// equality, and two null parts count as equal.
			return object.Equals(this.Initial, other.Initial)
				&& comparer.AreEquivalent(this.Any, other.Any)
				&& object.Equals(this.Final, other.Final);
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<DsmlValue> comparer = new CollectionEqualityComparer<DsmlValue>();

			// Null initial or final parts add 0, and reading Any here creates the collection if it
			// was still null.
			return base.GetHashCode()
				^ (this.Initial == null ? 0 : this.Initial.GetHashCode())
				^ comparer.GetHashCode(this.Any)
				^ (this.Final == null ? 0 : this.Final.GetHashCode())
				^ -1588939655;
		}
		#endregion
		#region Properties

		#region Initial
		[XmlElement(ElementName = "initial")]
		public DsmlValue Initial
		{
			get { return this.initial; }
			set { this.initial = value; }
		}
		#endregion

		#region Any
		/// <summary>
		/// Each entry becomes its own "any" element, written in collection order.
		/// </summary>
		[XmlElement(ElementName = "any")]
		public Collection<DsmlValue> Any
		{
			get
			{
				if (this.any == null)
					this.any = new Collection<DsmlValue>();

				return this.any;
			}
			set { this.any = value; }
		}
		#endregion

		#region Final
		[XmlElement(ElementName = "final")]
		public DsmlValue Final
		{
			get { return this.final; }
			set { this.final = value; }
		}
		#endregion
		#endregion
	}
}
