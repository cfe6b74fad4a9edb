/*
 * Anchor pointing to a list item by a zero-based position. It is serialized as "index:" plus the
 * invariant-culture number, so index 3 gives "index:3", and ListViewAnchor.TryParse turns that
 * back into an equal anchor.
 */
using Daldalio.Adaxes.Models;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.ListView.Anchors
{
    /// <summary>
    /// Якорь, указывающий на элемент списка по индексу.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<IndexListViewAnchor>))]
    public sealed class IndexListViewAnchor : ListViewAnchor
	{
		private readonly int index;

		/// <summary>
		/// Создает экземпляр <see cref="IndexListViewAnchor" />.
		/// </summary>
		/// <param name="index">Неотрицательный индекс.</param>
		public IndexListViewAnchor(int index)
		{
			// Negative values are rejected, so TryParse on "index:-1" throws
			// ArgumentOutOfRangeException from here rather than returning false.
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			this.index = index;
		}

		public override ListViewAnchorType AnchorType
		{
			get { return ListViewAnchorType.Index; }
		}

		public override string ToString()
		{
			return IndexAnchorPrefix + index.ToString(CultureInfo.InvariantCulture);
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

			IndexListViewAnchor anchor = obj as IndexListViewAnchor;
			if (anchor == null)
			{
				return false;
			}

			// Being sealed, only another index anchor can match, and only by index.
			return index == anchor.index;
		}

		public override int GetHashCode()
		{
			// XOR with the anchor type hash keeps equal indexes hashing alike.
			return AnchorType.GetHashCode() ^ index;
		}

		public int Index
		{
			get { return index; }
		}
	}
}
