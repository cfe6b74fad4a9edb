/*
 * Adapts a link column of a list view. It asks for up to four data fields named by a
 * ColumnLinkInfo, reads them back per item as strings, and hands the client a
 * LinkColumnClientValue of link, display name, warning and empty message. Sorting uses the display
 * name, falls back to the empty message, and compares in the current culture. The column offers no
 * grouping and never matches a filter.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	public class ListViewLinkColumnAdapter : ListViewColumnAdapter
	{
		public ListViewLinkColumnAdapter(string columnName, ColumnLinkInfo linkInfo)
			: base(columnName)
		{
			if (linkInfo == null)
			{
				throw new ArgumentNullException("linkInfo");
			}
			this.linkInfo = linkInfo;
		}

		public override ListViewColumnType ColumnType
		{
			get
			{
				return ListViewColumnType.Unknown;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
			if (fetchInfoBuilder == null)
			{
				throw new ArgumentNullException("fetchInfoBuilder");
			}

			// Only non-empty property names are requested, so an unset part of the link info adds
			// no data field. The same names are read back in GetClientDataFieldValue and
			// GetValueForSort.
			if (!String.IsNullOrEmpty(linkInfo.LinkPropertyName))
			{
				fetchInfoBuilder.AddDataField(linkInfo.LinkPropertyName);
			}
			if (!String.IsNullOrEmpty(linkInfo.DisplayNamePropertyName))
			{
				fetchInfoBuilder.AddDataField(linkInfo.DisplayNamePropertyName);
			}
			if (!String.IsNullOrEmpty(linkInfo.WarningPropertyName))
			{
				fetchInfoBuilder.AddDataField(linkInfo.WarningPropertyName);
			}
			if (!String.IsNullOrEmpty(linkInfo.EmptyMessagePropertyName))
			{
				fetchInfoBuilder.AddDataField(linkInfo.EmptyMessagePropertyName);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override object GetClientDataFieldValue(ListItem item, ListItemValues itemValues)
		{
			// Each part is null when its property name is empty or its value is missing or not a
			// string, so the client value may hold any mix of nulls.
			string link = GetPropertyValue(itemValues, linkInfo.LinkPropertyName);
			string displayName = GetPropertyValue(itemValues, linkInfo.DisplayNamePropertyName);
			string warningMessage = GetPropertyValue(itemValues, linkInfo.WarningPropertyName);
			string emptyMessage = GetPropertyValue(itemValues, linkInfo.EmptyMessagePropertyName);

			return new LinkColumnClientValue(link, displayName, warningMessage, emptyMessage);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
		{
			// No group provider is created, whatever the mode.
			return null;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override bool DoValuesMatchFilter(ListItem item, ListItemValues itemValues, string filterTerm)
		{
			// Filtering never matches on this column, even when the link or display text contains
			// the term.
			return false;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override object GetValueForSort(ListItem item, ListItemValues itemValues)
		{
			// Example: a display name of "" and an empty message of "None" sort as "None". If both
			// are empty, null is returned.
			string displayName = GetPropertyValue(itemValues, linkInfo.DisplayNamePropertyName);
			if (!String.IsNullOrEmpty(displayName))
			{
				return displayName;
			}

			if (!String.IsNullOrEmpty(linkInfo.EmptyMessagePropertyName))
			{
				string emptyMessage = GetPropertyValue(itemValues, linkInfo.EmptyMessagePropertyName);
				if (!String.IsNullOrEmpty(emptyMessage))
				{
					return emptyMessage;
				}
			}

			return null;
		}

		/// <summary>
		/// Values reach StringComparer.CurrentCulture as objects. Strings compare by culture, and a
		/// null, as GetValueForSort can return, sorts before any string.
		/// </summary>
		public override int CompareValues<T>(T x, T y)
		{
			return StringComparer.CurrentCulture.Compare(x, y);
		}

		#region Helpers

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		private string GetPropertyValue(ListItemValues itemValues, string propertyName)
		{
			if (String.IsNullOrEmpty(propertyName))
			{
				return null;
			}

			// The "as string" cast turns a value of any other type into null rather than throwing.
			object result = itemValues.GetColumnValue(propertyName);
			if (result != null)
			{
				return result as string;
			}
			return null;
		}

		#endregion

		#region Fields

		private ColumnLinkInfo linkInfo;

		#endregion
	}
}
