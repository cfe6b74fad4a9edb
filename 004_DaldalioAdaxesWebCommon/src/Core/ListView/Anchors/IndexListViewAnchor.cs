using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Anchors
{
	/// <summary>
	/// Represents the lost view item index as an anchor type.
	/// </summary>
	public sealed class IndexListViewAnchor : ListViewAnchor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IndexListViewAnchor"/> class.
		/// </summary>
		/// <param name="index">A zero-based index.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is negative.
		/// </exception>
		public IndexListViewAnchor(int index)
		{
			// Negative indexes are rejected, so a parsed "index:-1" throws out of TryParse rather
			// than returning false.
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			this.index = index;
		}

		/// <summary>
		/// Gets the anchor type.
		/// </summary>
		public override ListViewAnchorType AnchorType
		{
			get
			{
				return ListViewAnchorType.Index;
			}
		}

		/// <summary>
		/// Gets the last active list view item index.
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Int32.ToString",
			Justification = "Invariant representation is required here.")]
		public override string ToString()
		{
			// The invariant culture keeps the text parseable by ListViewAnchor.TryParse; for
			// example 3 gives "index:3".
			return IndexAnchorPrefix + index.ToString(CultureInfo.InvariantCulture);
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

			IndexListViewAnchor other = obj as IndexListViewAnchor;
			if (other == null)
			{
				return false;
			}

			// Equality needs both the same class and the same index.
			return index == other.index;
		}

		/// <summary>
		/// Overrides <see cref="Object.GetHashCode()"/>.
		/// </summary>
		public override int GetHashCode()
		{
			// Combining with the anchor type keeps an index anchor and a group anchor with the
			// same number apart in most cases.
			return AnchorType.GetHashCode() ^ index;
		}

		#region Fields

		private int index;

		#endregion
	}
}
