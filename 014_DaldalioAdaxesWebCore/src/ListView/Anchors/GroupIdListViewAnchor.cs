/*
 * Anchor pointing to a group by a non-zero id. ToString writes the "groupId:" prefix plus the
 * invariant-culture number, and ListViewAnchor.TryParse reads it back. For example, id -3 gives
 * "groupId:-3", which parses to an equal anchor.
 */
using Daldalio.Adaxes.Models;
using System;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.ListView.Anchors
{
	/// <summary>
	/// Якорь, указывающий на группу по её идентификатору.
	/// </summary>
	[JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<GroupIdListViewAnchor>))]
	public sealed class GroupIdListViewAnchor : ListViewAnchor
	{
		private readonly int groupId;

		/// <summary>
		/// Создает экземпляр <see cref="GroupIdListViewAnchor" />.
		/// </summary>
		/// <param name="groupId">Ненулевой идентификатор группы.</param>
		public GroupIdListViewAnchor(int groupId)
		{
			// Only zero is rejected; negatives are allowed. Because TryParse calls this
			// constructor, "groupId:0" throws ArgumentOutOfRangeException instead of returning
			// false.
			if (groupId == 0)
			{
				throw new ArgumentOutOfRangeException("groupId");
			}
			this.groupId = groupId;
		}

		public override ListViewAnchorType AnchorType
		{
			get { return ListViewAnchorType.GroupId; }
		}

		public override string ToString()
		{
			return GroupIdAnchorPrefix + groupId.ToString(CultureInfo.InvariantCulture);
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

			GroupIdListViewAnchor anchor = obj as GroupIdListViewAnchor;
			if (anchor == null)
			{
				return false;
			}

			// The sealed class makes the as-cast an exact type check, so an item-id anchor with
			// the same number is not equal.
			return groupId == anchor.groupId;
		}

		public override int GetHashCode()
		{
			// Equal ids give equal hashes; the anchor type term separates anchor kinds that share
			// a number.
			return AnchorType.GetHashCode() ^ groupId;
		}

		public int GroupId
		{
			get { return groupId; }
		}
	}
}
