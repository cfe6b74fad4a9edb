using System;
using System.Globalization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.ListView.Anchors
{
    /// <summary>
    /// Якорь, указывающий на выделенные элементы.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ListViewAnchorTypeConverter))]
    [JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<ListViewAnchor>))]
    public abstract class ListViewAnchor
	{
		/// <summary>
		/// Префикс строки для якоря <see cref="IndexListViewAnchor" />.
		/// </summary>
		protected const string IndexAnchorPrefix = "index:";

		/// <summary>
		/// Префикс строки для якоря <see cref="ItemIdListViewAnchor" />.
		/// </summary>
		protected const string ItemIdAnchorPrefix = "itemId:";

		/// <summary>
		/// Префикс строки для якоря <see cref="GroupIdListViewAnchor" />.
		/// </summary>
		protected const string GroupIdAnchorPrefix = "groupId:";

		/// <summary>
		/// Тип якоря.
		/// </summary>
		public abstract ListViewAnchorType AnchorType { get; }

		/// <summary>
		/// Пытается десериализовать <see cref="ListViewAnchor" /> из его строкового представления.
		/// </summary>
		/// <param name="str">Строковое представление <see cref="ListViewAnchor" />.</param>
		/// <param name="result">Десериализованный <see cref="ListViewAnchor" />.</param>
		/// <returns>True, если десериализация успешна.</returns>
		public static bool TryParse(string str, out ListViewAnchor result)
		{
			// Null and empty input fail without throwing.
			if (String.IsNullOrEmpty(str))
			{
				result = null;
				return false;
			}

			// Prefixes match case-insensitively, and a bare prefix with no digits is rejected by
			// the length check.
			if (str.StartsWith(ItemIdAnchorPrefix, StringComparison.OrdinalIgnoreCase)
				&& str.Length > ItemIdAnchorPrefix.Length)
			{
				int itemId;
				// NumberStyles.Integer allows a sign and surrounding whitespace, e.g. "itemId: -5
				// " parses to -5.
				if (Int32.TryParse(
						str.Substring(ItemIdAnchorPrefix.Length),
						NumberStyles.Integer, CultureInfo.InvariantCulture,
						out itemId))
				{
					result = new ItemIdListViewAnchor(itemId);
					return true;
				}
				// A recognised prefix with an unparsable or overflowing number fails at once,
				// without trying the other prefixes.
				result = null;
				return false;
			}

			if (str.StartsWith(GroupIdAnchorPrefix, StringComparison.OrdinalIgnoreCase)
				&& str.Length > GroupIdAnchorPrefix.Length)
			{
				int groupId;
				if (Int32.TryParse(
						str.Substring(GroupIdAnchorPrefix.Length),
						NumberStyles.Integer, CultureInfo.InvariantCulture,
						out groupId))
				{
					// May throw ArgumentOutOfRangeException for 0, since the constructor rejects
					// it.
					result = new GroupIdListViewAnchor(groupId);
					return true;
				}
				result = null;
				return false;
			}

			if (str.StartsWith(IndexAnchorPrefix, StringComparison.OrdinalIgnoreCase)
				&& str.Length > IndexAnchorPrefix.Length)
			{
				int index;
				if (Int32.TryParse(
						str.Substring(IndexAnchorPrefix.Length),
						NumberStyles.Integer, CultureInfo.InvariantCulture,
						out index))
				{
					// May throw ArgumentOutOfRangeException for a negative index, since the
					// constructor rejects it.
					result = new IndexListViewAnchor(index);
					return true;
				}
				result = null;
				return false;
			}

			result = null;
			return false;
		}
	}
}
