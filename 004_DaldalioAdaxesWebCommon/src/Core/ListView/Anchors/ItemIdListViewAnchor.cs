using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Anchors
{
	/// <summary>
	/// Represents the lost view anchor item as an anchor type.
	/// </summary>
	public sealed class ItemIdListViewAnchor : ListViewAnchor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ItemIdListViewAnchor"/> class.
		/// </summary>
		/// <param name="itemId">A last active item id.</param>
		public ItemIdListViewAnchor(int itemId)
		{
			// Any value is accepted here, including zero and negative ids.
			this.itemId = itemId;
		}

		/// <summary>
		/// Gets the anchor type.
		/// </summary>
		public override ListViewAnchorType AnchorType
		{
			get
			{
				return ListViewAnchorType.ItemId;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Int32.ToString",
			Justification = "Invariant representation is required here.")]
		public override string ToString()
		{
			// The invariant culture gives text that round-trips through ListViewAnchor.TryParse;
			// for example 42 gives "itemId:42".
			return ItemIdAnchorPrefix + itemId.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Overrides <see cref="Object.Equals(Object)"/>.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals(this, obj))
			{
				return true;
			}

			ItemIdListViewAnchor other = obj as ItemIdListViewAnchor;
			if (other == null)
			{
				return false;
			}

			// Equality needs both the same class and the same id.
			return itemId == other.itemId;
		}

		/// <summary>
		/// Overrides <see cref="Object.GetHashCode()"/>.
		/// </summary>
		public override int GetHashCode()
		{
			// The anchor type is mixed in so the same number in other anchor kinds hashes
			// differently in most cases.
			return AnchorType.GetHashCode() ^ itemId;
		}

		/// <summary>
		/// Gets the last active list view item id.
		/// </summary>
		public int ItemId
		{
			get
			{
				return itemId;
			}
		}

		#region Fields

		private int itemId;

		#endregion
	}
}
