using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Helper base class for <see cref="IListViewColumnAdapter"/> implementations that utilize <see cref="ColumnValueProcessor"/>.
	/// </summary>
	public abstract class ColumnValueProcessorListViewColumnAdapter : ListViewColumnAdapter
	{
		/// <summary>
		/// This field is filled lazily by the ColumnInfo property and then reused, so
		/// CreateColumnInfo runs at most once for each adapter unless two threads race on the first
		/// read.
		/// </summary>
		private ColumnInfo columnInfo;

		/// <summary>
		/// Creates a new <see cref="ColumnInfo"/> object for the adapter and initializes it,
		/// but, if at least a value is requested using <see cref="GetClientDataFieldValue"/>,
		/// the method is called only once, and the newly created object is stored in the
		/// <see cref="ColumnInfo"/> property.
		/// </summary>
		/// <returns>The initialized <see cref="ColumnInfo"/> object.</returns>
		protected abstract ColumnInfo CreateColumnInfo();

		/// <summary>
		/// Initializes the new instance of the <see cref="ColumnValueProcessorListViewColumnAdapter"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <exception cref="ArgumentNullException"><paramref name="columnName"/> is <c>null</c> or empty string.</exception>
		protected ColumnValueProcessorListViewColumnAdapter(string columnName)
			: base(columnName)
		{
		}

		/// <summary>
		/// Determines what pieces of information that are required to run this column adapter need to be fetched
		/// for a <see cref="ListItem"/> object and adds items to the fetch info builder.
		/// </summary>
		/// <param name="fetchInfoBuilder">The data fetch info builder.</param>
		/// <see cref="IListViewColumnAdapter.AddRequiredFetchInfo"/>
		/// <exception cref="System.ArgumentNullException">fetchInfoBuilder</exception>
		public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
			if (fetchInfoBuilder == null)
			{
				throw new ArgumentNullException("fetchInfoBuilder");
			}

			fetchInfoBuilder.AddDataField(this.ColumnName);

			// objectClass is fetched only when an empty value has its own display text, because
			// ExtractValue needs the object type to choose that text.
			if (ColumnValueProcessor.IsEmptyValueSignificant(this.ColumnInfo))
			{
				fetchInfoBuilder.AddDataField("objectClass");
			}
		}

		/// <summary>
		/// Gets the value that must be sent to the client-side from an item's data field.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>The object that will be serialized into JSON and sent to the client-side.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="item"/> or <paramref name="itemValues"/> is <c>null</c>.
		/// </exception>
		public override object GetClientDataFieldValue(ListItem item, ListItemValues itemValues)
		{
			if (itemValues == null)
			{
				throw new ArgumentNullException("itemValues");
			}

			// item is never used here, so only itemValues is checked even though the contract
			// mentions both.
			return this.GetFormattedValue(itemValues);
		}

		/// <summary>
		/// Creates the group provider.
		/// </summary>
		/// <param name="mode">The grouping mode.</param>
		/// <returns>The new <see cref="IListViewColumnGroupProvider"/> instance.</returns>
		/// <see cref="IListViewColumnAdapter.CreateGroupProvider"/>
		public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
		{
			// The mode is ignored; every grouping mode uses the same value-based groups.
			return new ColumnValueProcessorListViewColumnGroupProvider(this);
		}

		/// <summary>
		/// Checks whether a value of the column cell data field matches the filter.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <param name="filterTerm">The filter term.</param>
		/// <returns><c>true</c> if the value matches, <c>false</c> otherwise.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="item"/> or <paramref name="itemValues"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="filterTerm"/> is <c>null</c> or empty string.
		/// </exception>
		public override bool DoValuesMatchFilter(ListItem item, ListItemValues itemValues, string filterTerm)
		{
			if (itemValues == null)
			{
				throw new ArgumentNullException("itemValues");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, "filterTerm");

			// Filtering matches against the same display text the client sees, so a missing value
			// becomes an empty string and never matches.
			string cellText = this.GetFormattedValue(itemValues);
			return DoesValueMatchFilter(cellText, filterTerm);
		}

		/// <summary>
		/// Gets the value that will be used for sorting.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>
		/// The value that will be used for sorting. It must be a value type that implements <see cref="IComparable"/>
		/// or a reference type that implements <see cref="ICloneable"/>.
		/// </returns>
		/// <see cref="IListViewColumnAdapter.GetValueForSort"/>
		public override object GetValueForSort(ListItem item, ListItemValues itemValues)
		{
			// itemValues is not checked for null here, unlike in the other members.
			object value = itemValues.GetColumnValue(this.ColumnName);
			if (value == null)
			{
				return null;
			}

			// A timestamp is wrapped in TimestampValue, but only when the raw value is an
			// IADsLargeInteger or a boxed long. Any other type is returned unchanged.
			if (this.ColumnType == ListViewColumnType.Timestamp)
			{
				IADsLargeInteger largeInt = value as IADsLargeInteger;
				if (largeInt == null && value.GetType() != typeof(long))
				{
					return value;
				}

				return new TimestampValue(largeInt != null ? AdsLargeInteger.ToInt64(largeInt) : (long)value);
			}
			else if (this.ColumnType == ListViewColumnType.Int64)
			{
				// An Int64 stored as an ADSI large-integer COM object is unwrapped to a long, so
				// sorting compares numbers rather than COM references.
				IADsLargeInteger largeInt = value as IADsLargeInteger;
				if (largeInt != null)
				{
					return AdsLargeInteger.ToInt64(largeInt);
				}
			}

			return value;
		}

		/// <summary>
		/// Performs the comparison between two non-<c>null</c> values.
		/// </summary>
		/// <typeparam name="T">The type of values.</typeparam>
		/// <param name="x">The left side value.</param>
		/// <param name="y">The right side value.</param>
		/// <returns>An unsigned number that indicates comparison result.</returns>
		/// <see cref="IListViewColumnAdapter.CompareValues"/>
		public sealed override int CompareValues<T>(T x, T y)
		{
			// Value types use the default comparer directly. The null handling and display-text
			// comparison below apply only to reference types.
			if (typeof(T).IsValueType)
			{
				return Comparer<T>.Default.Compare(x, y);
			}

			if (x == null || y == null)
			{
				// A null is ranked before any non-null value: (null, "a") returns -1 and ("a",
				// null) returns 1.
				if (x == null && y == null) return 0;
				else if (x != null) return 1;
				else return -1;
			}

			// String columns compare the raw values in the current culture; every other reference
			// type is compared by its display text.
			if (this.ColumnType == ListViewColumnType.String)
			{
				return StringComparer.CurrentCulture.Compare(x, y);
			}

			string leftDisplayText = ColumnValueProcessor.GetValueDisplayText(this.ColumnInfo, x);
			string rightDisplayText = ColumnValueProcessor.GetValueDisplayText(this.ColumnInfo, y);

			return StringComparer.CurrentCulture.Compare(leftDisplayText, rightDisplayText);
		}

		/// <summary>
		/// Gets the <see cref="ColumnInfo" /> object that holds the information about the column,
		/// creating it if necessary.
		/// </summary>
		/// <value>The <see cref="ColumnInfo" /> object.</value>
		protected ColumnInfo ColumnInfo
		{
			get
			{
				if (this.columnInfo == null)
				{
					this.columnInfo = this.CreateColumnInfo();
				}

				return this.columnInfo;
			}
		}

		private object ExtractValue(ListItemValues itemValues)
		{
			object columnValue = itemValues.GetColumnValue(this.ColumnName);
			// A missing value gets substituted only when the column info says empty is
			// significant. Without an objectClass value, "top" is used as the object type.
			if (columnValue == null && ColumnValueProcessor.IsEmptyValueSignificant(this.ColumnInfo))
			{
				string objectType = GetObjectType(itemValues);
				columnValue = ColumnValueProcessor.GetEmptyValue(this.ColumnInfo, objectType ?? "top");
			}

			return columnValue;
		}

		private string GetFormattedValue(ListItemValues itemValues)
		{
			object columnValue = this.ExtractValue(itemValues);
			if (columnValue == null)
			{
				return string.Empty;
			}

			return ColumnValueProcessor.GetValueDisplayText(this.ColumnInfo, columnValue);
		}

		private static string GetObjectType(ListItemValues itemValues)
		{
			object[] objectClassValues = itemValues.GetColumnValues("objectClass");
			string objectType = null;

			if (objectClassValues != null && objectClassValues.Length > 0)
			{
				// The last objectClass value is taken as the object type. For example, ["top",
				// "person", "user"] gives "user".
				objectType = objectClassValues[objectClassValues.Length - 1] as string;
			}
			return objectType;
		}

		private class ColumnValueProcessorListViewColumnGroupProvider : ListViewColumnGroupProvider
		{
			private ColumnValueProcessorListViewColumnAdapter columnAdapter;

			public ColumnValueProcessorListViewColumnGroupProvider(ColumnValueProcessorListViewColumnAdapter columnAdapter)
			{
				this.columnAdapter = columnAdapter;
			}

			public override ListViewGroup GetGroup(ListItem item, ListItemValues itemValues)
			{
				if (itemValues == null)
				{
					throw new ArgumentNullException("itemValues");
				}

				object value = this.columnAdapter.ExtractValue(itemValues);

				// Here the object type is passed as it is, possibly null, whereas ExtractValue
				// falls back to "top".
				string objectClass = GetObjectType(itemValues);

				return ToListViewGroup(ColumnValueProcessor.GetValueGroup(this.columnAdapter.ColumnInfo, value, objectClass));
			}
		}
	}
}
