/*
 * Extends list view columns with the report's allowed columns and its custom columns. Custom
 * columns are looked up by id without regard to case. ConvertToRawColumn and ConvertToRawColumns
 * turn column names into what the raw report expects: a custom column's raw object, or the plain
 * name. CreateCustom applies overridden view settings while keeping this instance's allowed and
 * custom columns.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportColumns : ListViewColumns
    {
        private string[] allowedColumns;
        private IReadOnlyDictionary<string, ReportCustomColumn> customColumns;

        public ReportColumns(string[] visibleColumns, ListViewSortParams sortBy, ListViewGroupParams groupBy,
            string[] allowedColumns, ReportCustomColumn[] customColumns) :
            base(visibleColumns, sortBy, groupBy)
        {
            this.allowedColumns = allowedColumns;
            // On a duplicate id, including one that differs only in case, the first column wins. A
            // null array yields an empty dictionary.
            var custColumnDict = new Dictionary<string, ReportCustomColumn>(StringComparer.OrdinalIgnoreCase);
            if (customColumns != null)
            {
                foreach (var custColumn in customColumns)
                {
                    if (!custColumnDict.ContainsKey(custColumn.Id))
                        custColumnDict.Add(custColumn.Id, custColumn);
                }
            }
            this.customColumns = custColumnDict;
        }

        public ReportColumns(ListViewColumns prototype) : base(prototype)
        {
            // Built from a prototype without report data, so AllowedColumns is null and the
            // dictionary is empty. This dictionary uses the default comparer, which is
            // case-sensitive.
            this.customColumns = new Dictionary<string, ReportCustomColumn>();
        }

        /// <summary>
        /// Shares the given array and dictionary by reference. CreateCustom relies on this to carry
        /// the report data across.
        /// </summary>
        ReportColumns(ListViewColumns prototype, string[] allowedColumns, IReadOnlyDictionary<string, ReportCustomColumn> customColumns) : base(prototype)
        {
            this.allowedColumns = allowedColumns;
            this.customColumns = customColumns;
        }

        public IReadOnlyCollection<string> AllowedColumns
        {
            get { return allowedColumns; }
        }

        public IReadOnlyDictionary<string, ReportCustomColumn> CustomColumns
        {
            get { return customColumns; }
        }

        public object ConvertToRawColumn(string columnName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, nameof(columnName));

            ReportCustomColumn custColumn;
            // A name that matches a custom column id maps to that column's raw object. Any other
            // name, such as "name", is returned unchanged as the string itself.
            if (customColumns.TryGetValue(columnName, out custColumn))
                return custColumn.GetRawColumn();

            return columnName;
        }

        public object[] ConvertToRawColumns(IList<string> columnNames)
        {
            if (columnNames == null)
                throw new ArgumentNullException(nameof(columnNames));

            // The output keeps the input's order and length, one raw column per name.
            var result = new object[columnNames.Count];
            for (int i = 0; i < columnNames.Count; i++)
                result[i] = ConvertToRawColumn(columnNames[i]);
            return result;
        }

        public ReportColumns CreateCustom(ListViewColumns overrides)
        {
            if (overrides == null)
                throw new ArgumentNullException(nameof(overrides));

            // Visible, sort and group settings come from overrides, while the allowed and custom
            // columns stay those of this instance.
            return new ReportColumns(overrides, allowedColumns, customColumns);
        }
    }
}
