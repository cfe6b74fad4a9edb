using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;
	using System.Xml;

	/// <summary>
	/// Base for filter nodes that hold any number of child filter items, such as OR. The children
	/// live in Items, which XmlSerializer ignores; they are written and read only through
	/// FilterItem's ChildNodes hook, one XmlElement per child in list order. Equality and hashing
	/// pass the child lists to CollectionEqualityComparer, so comparing two items compares their
	/// subtrees recursively.
	/// </summary>
	public abstract class MultipleFilterItem : FilterItem
	{
		#region Fields
		/// <summary>
		/// Null until the list constructor, the Items getter or deserialization creates it.
		/// </summary>
		private Collection<FilterItem> items;
		#endregion

		#region Construction
		protected MultipleFilterItem()
		{
		}

		protected MultipleFilterItem(IList<FilterItem> items)
		{
			// A null list leaves the field null; otherwise the items are copied, so later changes
			// to the caller's list don't reach this item.
			if (items != null)
			{
				this.items = new Collection<FilterItem>();
				foreach(FilterItem item in items)
					this.items.Add(item);
			}
		}
		#endregion Construction

		#region Overriden Object Members
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(obj, this))
				return true;

			MultipleFilterItem other = obj as MultipleFilterItem;
			if (other == null)
				return false;

			CollectionEqualityComparer<FilterItem> comparer = new CollectionEqualityComparer<FilterItem>();
			// Child items are compared with their own Equals, so two trees compare equal only if
			// their nested items do as well.
			return comparer.Equals(this.Items, other.Items);
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<FilterItem> comparer = new CollectionEqualityComparer<FilterItem>();
			return comparer.GetHashCode(this.Items) ^ 1684629741;
		}
		#endregion

		#region Override FilterItem members
		protected override void DeserializeFromXmlElements(XmlElement[] xmlElements)
		{
			// Clearing first means each assignment to ChildNodes replaces the children instead of
			// adding to the old ones.
			this.Items.Clear();
			if (xmlElements != null)
			{
				// If one child has an unknown name or namespace, CreateFilterItem throws and the
				// children converted before it stay in the list.
				foreach(XmlElement xmlElement in xmlElements)
					this.Items.Add(FilterItem.CreateFilterItem(xmlElement));
			}
		}

		protected override XmlElement[] SerializeToXmlElements()
		{
			// Reads the field directly so that serializing an item with no children doesn't create
			// an empty list.
			if (this.items == null || this.items.Count == 0)
				return new XmlElement[0];

			List<XmlElement> xmlElements = new List<XmlElement>(this.items.Count);

			foreach(FilterItem item in this.items)
				xmlElements.Add(item.ToXmlElement());

			return xmlElements.ToArray();
		}
		#endregion
		#region Properties

		#region Items
		/// <summary>
		/// Kept out of XmlSerializer so that children are written only once, through ChildNodes.
		/// </summary>
		[XmlIgnore]
		public Collection<FilterItem> Items
		{
			get
			{
				if (this.items == null)
					this.items = new Collection<FilterItem>();

				return this.items;
			}
		}
		#endregion
		#endregion Properties
	}
}
