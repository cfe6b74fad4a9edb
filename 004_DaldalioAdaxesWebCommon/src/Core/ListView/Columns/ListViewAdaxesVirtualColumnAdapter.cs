/*
 * Adapts an Adaxes virtual column to the list view. It maps the column's ADSI type to a list view
 * column type and supplies the ColumnInfo that the base adapter builds lazily. The base adapter
 * then uses that ColumnInfo for display text, filtering, grouping and sorting.
 */
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Column adapter for Adaxes virtual columns.
	/// </summary>
	public class ListViewAdaxesVirtualColumnAdapter : ColumnValueProcessorListViewColumnAdapter
	{
		private AdaxesVirtualColumn virtualColumn;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewAdaxesVirtualColumnAdapter"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="virtualColumn">The Adaxes virtual column info.</param>
		public ListViewAdaxesVirtualColumnAdapter(string columnName, AdaxesVirtualColumn virtualColumn)
			: base(columnName)
		{
			// The base constructor has already rejected a null or empty column name, so only the
			// virtual column needs checking here.
			if (virtualColumn == null)
			{
				throw new System.ArgumentNullException("virtualColumn");
			}

			this.virtualColumn = virtualColumn;
		}

		/// <see cref="IListViewColumnAdapter.ColumnType"/>
		public override ListViewColumnType ColumnType
		{
			get
			{
				// This is recomputed on every get. The base adapter reads it while sorting:
				// Timestamp turns an IADsLargeInteger or long into a TimestampValue, and Int64
				// turns an IADsLargeInteger into a long. String compares raw values by current
				// culture, while every other type compares display text.
				switch (this.virtualColumn.AdsType)
				{
					// ListViewColumnAdapterProvider sends DN-string virtual columns to
					// ListViewDNColumnAdapter, so this case applies only to adapters built outside
					// that provider.
					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING:
						return ListViewColumnType.DirectoryObject;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
						return ListViewColumnType.String;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_BOOLEAN:
						return ListViewColumnType.Boolean;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_INTEGER:
						return ListViewColumnType.Int32;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_OCTET_STRING:
						return ListViewColumnType.Binary;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_UTC_TIME:
						return ListViewColumnType.DateTime;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
						return ListViewColumnType.Int64;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_TIMESTAMP:
						return ListViewColumnType.Timestamp;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR:
						return ListViewColumnType.SecurityDescriptor;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY:
						return ListViewColumnType.DnWithBinary;

					case Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_WITH_STRING:
						return ListViewColumnType.DnWithString;
				};

				// Unlisted ADSI types fall back to Unknown, which sorts by display text.
				return ListViewColumnType.Unknown;
			}
		}

		/// <see cref="ColumnValueProcessorListViewColumnAdapter.CreateColumnInfo"/>
		protected override ColumnInfo CreateColumnInfo()
		{
			// Called at most once per adapter, on first access to the base ColumnInfo property,
			// which caches the result.
			return new ColumnInfo(this.ColumnName, this.virtualColumn);
		}
	}
}
