/*
 * Anchor pointing to a list item by its id, serialized as "itemId:" plus the invariant-culture
 * number. Any int is accepted, including zero and negatives, so "itemId:-7" parses to an anchor
 * with ItemId -7.
 */
using Daldalio.Adaxes.Models;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.ListView.Anchors
{
	/// <summary>
	/// Якорь, указывающий на элемент списка по его идентификатору.
	/// </summary>
	[System.Text.Json.Serialization.JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<ItemIdListViewAnchor>))]
	public sealed class ItemIdListViewAnchor : ListViewAnchor
	{
		private readonly int itemId;

		/// <summary>
		/// Создает экземпляр <see cref="ItemIdListViewAnchor" />.
		/// </summary>
		/// <param name="itemId">Идентификатор элемента.</param>
		public ItemIdListViewAnchor(int itemId)
		{
			this.itemId = itemId;
		}

		public override ListViewAnchorType AnchorType
		{
			get { return ListViewAnchorType.ItemId; }
		}

		public override string ToString()
		{
			return ItemIdAnchorPrefix + itemId.ToString(CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Because the class is sealed, the as-cast matches only item-id anchors, so an index
			// or group anchor with the same number is never equal.
			ItemIdListViewAnchor anchor = obj as ItemIdListViewAnchor;
			if (anchor == null)
			{
				return false;
			}

			return itemId == anchor.itemId;
		}

		public override int GetHashCode()
		{
			// The anchor type term is mixed in, so equal ids hash alike within this kind.
			return AnchorType.GetHashCode() ^ itemId;
		}

		public int ItemId
		{
			get { return itemId; }
		}
	}
}
