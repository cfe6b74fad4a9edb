/*
 * Describes a report's custom column from its ADM_REPORTCUSTOMCOLUMNTYPE_ENUM type in two ways.
 * One is as a list-view column type. The other is as a ColumnInfo of NTDS syntax and optional
 * converter, which the ColumnValueProcessor-based base adapter obtains from CreateColumnInfo. Both
 * switches cover the same cases and must be kept in step when a type is added.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Core.ListItems;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	public class ListViewReportCustomColumnAdapter : ColumnValueProcessorListViewColumnAdapter
	{
		private ADM_REPORTCUSTOMCOLUMNTYPE_ENUM reportColumnType;

		public ListViewReportCustomColumnAdapter(string columnName,
			ADM_REPORTCUSTOMCOLUMNTYPE_ENUM reportColumnType) : base(columnName)
		{
			this.reportColumnType = reportColumnType;
		}

		public override ListViewColumnType ColumnType
		{
			get
			{
				switch (reportColumnType)
				{
					case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccStringType:
						return ListViewColumnType.String;
					case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccInt32Type:
						return ListViewColumnType.Int32;
					case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccDateType:
						return ListViewColumnType.DateTime;
					case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccTimestampType:
						return ListViewColumnType.Timestamp;
					case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccBooleanType:
						return ListViewColumnType.Boolean;
					// Link columns are shown as URLs, but CreateColumnInfo describes them as plain
					// directory strings, like string columns.
					case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccLinkType:
						return ListViewColumnType.Url;
					default:
						return ListViewColumnType.Unknown;
				}
			}
		}

		#region Abstract implementation

		protected override ColumnInfo CreateColumnInfo()
		{
			NtdsSyntax ntdsSyntax;
			PropertyValueConverter valueConverter = null;

			switch (reportColumnType)
			{
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccStringType:
					ntdsSyntax = NtdsSyntax.DirectoryString;
					break;

				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccInt32Type:
					ntdsSyntax = NtdsSyntax.Integer;
					break;

				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccDateType:
					ntdsSyntax = NtdsSyntax.GeneralizedTime;
					break;

				// Timestamps are held as large integers and go through TimestampConverter. Every
				// other type keeps a null converter.
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccTimestampType:
					ntdsSyntax = NtdsSyntax.LargeInteger;
					valueConverter = PropertyValueConverter.TimestampConverter;
					break;

				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccBooleanType:
					ntdsSyntax = NtdsSyntax.Boolean;
					break;

				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.adm_rccLinkType:
					ntdsSyntax = NtdsSyntax.DirectoryString;
					break;

				// An unrecognized type yields Undefined syntax, matching the Unknown column type
				// returned by ColumnType.
				default:
					ntdsSyntax = NtdsSyntax.Undefined;
					break;
			}

			return new ColumnInfo(ColumnName, ntdsSyntax, valueConverter);
		}

		#endregion
	}
}
