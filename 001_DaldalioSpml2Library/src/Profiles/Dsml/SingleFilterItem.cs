/*
 * Base for filter nodes that wrap at most one child filter item, such as the root filter and NOT.
 * The child is kept out of XmlSerializer and travels through FilterItem's ChildNodes hook as an
 * array with zero or one element. Equality and hashing delegate to the child, so comparing two
 * nodes compares their subtrees recursively.
 */
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Diagnostics.Contracts;
	using System.Xml;

	public abstract class SingleFilterItem : FilterItem
	{
		#region Fields
		private FilterItem item;
		#endregion

		#region Construction
		protected SingleFilterItem()
		{
		}

		protected SingleFilterItem(FilterItem item)
		{
			this.item = item;
		}
		#endregion Construction

		#region Overriden Object Members
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(obj, this))
				return true;

			SingleFilterItem other = obj as SingleFilterItem;
			if (other == null)
				return false;

			// object.Equals treats two null children as equal and otherwise calls the child's own
			// Equals.
			return object.Equals(this.Item, other.Item);
		}

		public override int GetHashCode()
		{
			// An empty node hashes as 0; otherwise the child's hash is XORed with a fixed
			// constant.
			return this.Item == null
				?	0
				:	this.Item.GetHashCode() ^ 226887241;
		}
		#endregion

		#region Override FilterItem members
		protected override void DeserializeFromXmlElements(XmlElement[] xmlElements)
		{
			// Resetting first means an empty or null array leaves the node with no child.
			this.item = null;
			// Only the first element is used; any further elements are ignored.
			if (xmlElements != null && xmlElements.Length > 0)
				this.item = FilterItem.CreateFilterItem(xmlElements[0]);
		}

		protected override XmlElement[] SerializeToXmlElements()
		{
			if (this.item == null)
				return new XmlElement[0];
			else
				return new XmlElement[1] { this.item.ToXmlElement() };
		}
		#endregion
		#region Properties

		#region Item
		/// <summary>
		/// Kept out of XmlSerializer so the child is written only once, through ChildNodes.
		/// </summary>
		[XmlIgnore]
		public FilterItem Item
		{
			get { return this.item; }
			set { this.item = value; }
		}
		#endregion
		#endregion Properties
	}
}
