/*
 * Adapter for a virtual column described by a VirtualColumn. Its ColumnType comes from that
 * column's syntax, and the ColumnInfo used by base processing wraps the column name and the
 * definition. Columns of unknown syntax, and two named virtual columns, go to the client as
 * formatted display strings rather than typed values, so the client value type and the values
 * change together.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using ColumnInfo = Daldalio.Adaxes.Utils.ColumnValues.ColumnInfo;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    [ServiceRegistration]
    public class ListViewAdaxesVirtualColumnAdapter : ColumnValueProcessorListViewColumnAdapter
    {
        private readonly VirtualColumn virtualColumn;

        public ListViewAdaxesVirtualColumnAdapter(string columnName, VirtualColumn virtualColumn, ListViewColumnAdapterContext context)
            : base(columnName, context)
        {
            if (virtualColumn == null)
                throw new ArgumentNullException(nameof(virtualColumn));
            this.virtualColumn = virtualColumn;
        }

        public override ListViewColumnType ColumnType => ToColumnType(virtualColumn.Syntax);

        protected override DirectoryValueType GetClientValuesType()
        {
            if (ShouldConvertValueToString())
                return DirectoryValueType.String;
            
            return base.GetClientValuesType();
        }

        /// <summary>
        /// Each value becomes its display text via FormatValue before string DTO conversion, which
        /// is why GetClientValuesType reports String in exactly the same cases.
        /// </summary>
        protected override object[] GetClientValuesCore(ListItem item, IListItemValues itemValues)
        {
            if (ShouldConvertValueToString())
            {
                var values = ExtractValues(itemValues);
                if (values != null)
                    values = Array.ConvertAll(values, FormatValue);
                return ConvertClientValuesToDto(values, SyntaxType.String);
            }
            
            return base.GetClientValuesCore(item, itemValues);
        }

        protected override ColumnInfo CreateColumnInfo()
        {
            return new ColumnInfo(ColumnName, virtualColumn);
        }

        /// <summary>
        /// String conversion applies always for Unknown syntax, and for these two column names
        /// whatever their syntax; the name match ignores case.
        /// </summary>
        private bool ShouldConvertValueToString()
        {
            if (virtualColumn.Syntax == SyntaxType.Unknown)
                return true;

            if (StringComparer.OrdinalIgnoreCase.Equals(ColumnName, "adm-VirtualColumnReportSchedule")
                || StringComparer.OrdinalIgnoreCase.Equals(ColumnName, "adm-VirtualColumnGroupMembershipLastUpdateDuration"))
            {
                return true;
            }

            return false;
        }
    }
}
