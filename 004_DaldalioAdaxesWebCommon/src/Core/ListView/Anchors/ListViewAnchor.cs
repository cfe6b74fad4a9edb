using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Anchors
{
	/// <summary>
	/// Represents lost view anchor.
	/// </summary>
	[TypeConverter(typeof(ListViewAnchorTypeConverter))]
	public abstract class ListViewAnchor
	{
		/// <summary>
		/// Gets the anchor type.
		/// </summary>
		public abstract ListViewAnchorType AnchorType
		{
			get;
		}

		/// <summary>
		/// Attempts to parse the given string into a <see cref="ListViewAnchor"/> instance.
		/// </summary>
		/// <param name="str">A string to parse.</param>
		/// <param name="result">When the method returns, contains a <see cref="ListViewAnchor"/> instance identical to the value represented by the parameter,
		/// </param>
		/// <returns><b>True</b> if <paramref name="str"/> was converted successfully; otherwise, <b>false</b>.</returns>
		public static bool TryParse(string str, out ListViewAnchor result)
		{
			// Null, empty and unknown prefixes all give false and a null result.
			if (String.IsNullOrEmpty(str))
			{
				result = null;
				return false;
			}
			// Prefixes match regardless of case, and the length check turns a bare prefix such as
			// "itemId:" into a failure instead of an empty number.
			if (str.StartsWith(ItemIdAnchorPrefix, StringComparison.OrdinalIgnoreCase) && str.Length > ItemIdAnchorPrefix.Length)
			{
				int itemId;
				// Integer style allows a leading sign and surrounding white space; numbers outside
				// the Int32 range fail to parse.
				if (!Int32.TryParse(str.Substring(ItemIdAnchorPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out itemId))
				{
					result = null;
					return false;
				}
				result = new ItemIdListViewAnchor(itemId);
				return true;
			}
			if (str.StartsWith(GroupIdAnchorPrefix, StringComparison.OrdinalIgnoreCase) && str.Length > GroupIdAnchorPrefix.Length)
			{
				int groupId;
				if (!Int32.TryParse(str.Substring(GroupIdAnchorPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out groupId))
				{
					result = null;
					return false;
				}
				// A zero group id throws here instead of returning false.
				result = new GroupIdListViewAnchor(groupId);
				return true;
			}
			if (str.StartsWith(IndexAnchorPrefix, StringComparison.OrdinalIgnoreCase) && str.Length > IndexAnchorPrefix.Length)
			{
				int index;
				if (!Int32.TryParse(str.Substring(IndexAnchorPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
				{
					result = null;
					return false;
				}
				// A negative index throws here instead of returning false.
				result = new IndexListViewAnchor(index);
				return true;
			}
			result = null;
			return false;
		}

		#region Constant

		/// <summary>
		/// These prefixes must stay the same as the text the ToString overrides write, or saved
		/// anchors stop parsing.
		/// </summary>
		protected const string IndexAnchorPrefix = "index:";
		protected const string ItemIdAnchorPrefix = "itemId:";
		protected const string GroupIdAnchorPrefix = "groupId:";

		#endregion
	}
}
