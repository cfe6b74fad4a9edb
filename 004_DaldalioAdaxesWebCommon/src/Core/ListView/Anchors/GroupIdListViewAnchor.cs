using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Anchors
{
	/// <summary>
	/// Represents the group ID as an anchor type.
	/// </summary>
	public sealed class GroupIdListViewAnchor : ListViewAnchor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupIdListViewAnchor"/> class.
		/// </summary>
		/// <param name="groupId">The identifier of a group.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="groupId"/> is 0.
		/// </exception>
		public GroupIdListViewAnchor(int groupId)
		{
			// Zero is rejected, so a parsed "groupId:0" throws out of TryParse rather than
			// returning false.
			if (groupId == 0)
			{
				throw new ArgumentOutOfRangeException("groupId");
			}
			this.groupId = groupId;
		}

		/// <summary>
		/// Gets the anchor type.
		/// </summary>
		public override ListViewAnchorType AnchorType
		{
			get
			{
				return ListViewAnchorType.GroupId;
			}
		}

		/// <summary>
		/// Gets the group identifier.
		/// </summary>
		public int GroupId
		{
			get
			{
				return groupId;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Int32.ToString",
			Justification = "Invariant representation is required here.")]
		public override string ToString()
		{
			// The invariant culture keeps the text parseable by ListViewAnchor.TryParse whatever
			// the server culture is; for example 5 gives "groupId:5".
			return GroupIdAnchorPrefix + groupId.ToString(CultureInfo.InvariantCulture);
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

			GroupIdListViewAnchor other = obj as GroupIdListViewAnchor;
			if (other == null)
			{
				return false;
			}

			// Only anchors of the same class compare equal, even if the numbers match.
			return groupId == other.groupId;
		}

		/// <summary>
		/// Overrides <see cref="Object.GetHashCode()"/>.
		/// </summary>
		public override int GetHashCode()
		{
			// Mixing in the anchor type makes equal numbers of different anchor kinds hash
			// differently in most cases.
			return AnchorType.GetHashCode() ^ groupId;
		}

		#region Fields

		private int groupId;

		#endregion
	}
}
