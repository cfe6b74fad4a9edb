/*
 * Provides the name column of a list view, whose text comes from the list item's entity rather
 * than from fetched data fields. That text is a directory object's display name, the description
 * of an approval request or log record, or a custom entity's own value. The same text feeds client
 * data, filtering and sorting. Grouping depends on the mode. "firstLetter", compared ignoring
 * case, groups by the uppercased first character. Any other mode, null included, groups through
 * ColumnValueProcessor using a static case-ignoring string column description.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	public class ListViewNameColumnAdapter : ListViewColumnAdapter
	{
		public ListViewNameColumnAdapter(IResourceProvider resourceProvider)
			: base("name")
		{
			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}
			this.resourceProvider = resourceProvider;
		}

		public override ListViewColumnType ColumnType
		{
			get
			{
				return ListViewColumnType.String;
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
			// Only whole items are requested, since GetValue reads the name from the item's entity
			// and never from column values.
			fetchInfoBuilder.SetFetchItems();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override object GetClientDataFieldValue(ListItem item, ListItemValues itemValues)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			return GetValue(item, itemValues);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
		{
			// Any mode other than "firstLetter", null included, falls back to the default
			// provider, so an unknown mode never fails.
			if (StringComparer.OrdinalIgnoreCase.Equals(FirstLetterGroupByMode, mode))
			{
				return new FirstLetterListViewColumnGroupProvider(this);
			}
			return new DefaultListViewColumnGroupProvider();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override bool DoValuesMatchFilter(ListItem item, ListItemValues itemValues, string filterTerm)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// A null or empty filter term is rejected before matching through the base
			// DoesValueMatchFilter.
			ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, "filterTerm");

			return DoesValueMatchFilter(GetValue(item, itemValues), filterTerm);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override object GetValueForSort(ListItem item, ListItemValues itemValues)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			return GetValue(item, itemValues);
		}

		public override int CompareValues<T>(T x, T y)
		{
			// Names are compared by current culture. A null name, as for an unhandled entity type,
			// sorts before any text.
			return StringComparer.CurrentCulture.Compare(x, y);
		}

		/// <summary>
		/// Describes the name as a case-ignoring string, so the default group provider can classify
		/// values through ColumnValueProcessor.
		/// </summary>
		private static readonly ColumnInfo columnInfo = new ColumnInfo("name", NtdsSyntax.CaseIgnoreString, null);

		private static string GetValue(ListItem item, ListItemValues itemValues)
		{
			// Each cast relies on EntityType matching the entity's actual class, and a mismatch
			// throws InvalidCastException. itemValues is not read here, and any other entity type
			// gives null.
			switch (item.EntityType)
			{
				case ListItemEntityType.DirectoryObject:
					DirectoryObject obj = (DirectoryObject)item.Entity;
					return obj.DisplayName;
				case ListItemEntityType.ApprovalRequest:
					ApprovalRequestListItemEntity request = (ApprovalRequestListItemEntity)item.Entity;
					return request.Description;
				case ListItemEntityType.LogRecord:
					LogRecordListItemEntity entity = (LogRecordListItemEntity)item.Entity;
					return entity.Description;
				case ListItemEntityType.Custom:
					CustomListItemEntity custom = (CustomListItemEntity)item.Entity;
					return custom.GetValue();
				default:
					return null;
			}
		}

		private class DefaultListViewColumnGroupProvider : ListViewColumnGroupProvider
		{
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
				Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
				Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
			public override ListViewGroup GetGroup(ListItem item, ListItemValues itemValues)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}

				string value = GetValue(item, itemValues);
				// The value group from ColumnValueProcessor is converted to a list-view group.
				// Null or empty names are passed on to it unchanged.
				return ListViewColumnGroupProvider.ToListViewGroup(ColumnValueProcessor.GetValueGroup(columnInfo, value, null));
			}
		}

		private class FirstLetterListViewColumnGroupProvider : ListViewColumnGroupProvider
		{
			private ListViewNameColumnAdapter columnAdapter;

			/// <summary>
			/// Keeps the outer adapter so the caption of the unspecified group can come from its
			/// resource provider.
			/// </summary>
			public FirstLetterListViewColumnGroupProvider(ListViewNameColumnAdapter columnAdapter)
			{
				this.columnAdapter = columnAdapter;
			}

			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
				Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
				Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
			public override ListViewGroup GetGroup(ListItem item, ListItemValues itemValues)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}

				string value = GetValue(item, itemValues);
				// Items with no name fall into the localized "Common.Unspecified" group, created
				// with 1 as its second argument where letter groups use 0.
				if (String.IsNullOrEmpty(value))
				{
					return new ListViewGroup(columnAdapter.resourceProvider.GetString("Common.Unspecified"), 1);
				}
				// Only the first UTF-16 character is taken, then uppercased in the current
				// culture. For example, "alice" and "Adam" both land in group "A".
				return new ListViewGroup(value.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture), 0);
			}
		}

		#region Constants

		private const string FirstLetterGroupByMode = "firstLetter";

		#endregion

		#region Fields

		private IResourceProvider resourceProvider;

		#endregion
	}
}
