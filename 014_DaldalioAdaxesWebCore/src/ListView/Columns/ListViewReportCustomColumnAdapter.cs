/*
 * Column adapter for report custom columns, typed by a report column type enum rather than a
 * schema syntax. The enum is mapped twice: to the list view column type and to the syntax in the
 * ColumnInfo given to the base class, so the two switches must stay in step. URL columns map to
 * the Url column type but to String syntax, and unknown types map to Unknown in both. Nothing is
 * added to the fetch info for the ResetValues purpose.
 */
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils.ColumnValues;
using System;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    /// <exclude/>
    [ServiceRegistration]
    public class ListViewReportCustomColumnAdapter : ColumnValueProcessorListViewColumnAdapter
    {
        /// <summary>
        /// Set once at construction. Both type mappings below read it.
        /// </summary>
        private readonly ADM_REPORTCUSTOMCOLUMNTYPE_ENUM reportColumnType;

        public ListViewReportCustomColumnAdapter(
            string columnName, ADM_REPORTCUSTOMCOLUMNTYPE_ENUM reportColumnType, ListViewColumnAdapterContext context)
            : base(columnName, context)
        {
            this.reportColumnType = reportColumnType;
        }

        public override ListViewColumnType ColumnType
        {
            get
            {
                // Must match the syntax chosen in CreateColumnInfo for the same enum value.
                switch (this.reportColumnType)
                {
                case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TEXT:
                    return ListViewColumnType.String;

                case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_NUMBER:
                    return ListViewColumnType.Int32;

                case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_DATETIME:
                    return ListViewColumnType.DateTime;

                case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TIMESTAMP:
                    return ListViewColumnType.Timestamp;

                case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_BOOL:
                    return ListViewColumnType.Boolean;

                case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_URL:
                    return ListViewColumnType.Url;

                default:
                    return ListViewColumnType.Unknown;
                }
            }
        }

        protected override ColumnInfo CreateColumnInfo()
        {
            SyntaxType type;
            // For example, a NUMBER column gets ColumnInfo with SyntaxType.Int32, matching
            // ListViewColumnType.Int32 from ColumnType.
            switch (this.reportColumnType)
            {
            case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TEXT:
                type = SyntaxType.String;
                break;

            case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_NUMBER:
                type = SyntaxType.Int32;
                break;

            case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_DATETIME:
                type = SyntaxType.DateTime;
                break;

            case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TIMESTAMP:
                type = SyntaxType.Timestamp;
                break;

            case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_BOOL:
                type = SyntaxType.Boolean;
                break;

            case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_URL:
                // Inexact.
                type = SyntaxType.String;
                break;

            default:
                type = SyntaxType.Unknown;
                break;
            }

            return new ColumnInfo(this.ColumnName, type);
        }

        public override void AddRequiredFetchInfo(
            ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
        {
            // For ResetValues nothing is added to the builder. Every other purpose uses the base
            // fetch behaviour.
            if (purpose != AddRequiredFetchInfoPurpose.ResetValues)
            {
                base.AddRequiredFetchInfo(fetchInfoBuilder, purpose);
            }
        }
    }
}
