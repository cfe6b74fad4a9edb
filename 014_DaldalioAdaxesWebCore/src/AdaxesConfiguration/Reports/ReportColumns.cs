/*
 * Extends the shared column settings (visible columns, sort, grouping) with a list of allowed
 * columns and a case-insensitive map of report custom columns keyed by id. ConvertToRawColumn and
 * ConvertToRawColumns turn column names into what the report interop layer takes: the raw
 * custom-column object for a known custom id, otherwise the name string. CreateCustom makes a copy
 * with other column settings that shares the same allowed list and custom map.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using Sft = Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

public class ReportColumns : ColumnsDto
{
    private readonly string[] allowedColumns;
    private readonly IReadOnlyDictionary<string, ReportCustomColumn> customColumns;

    public ReportColumns(string[] visibleColumns, SortByDto sortBy, string groupBy, string[] allowedColumns, ReportCustomColumn[] customColumns)
        : base(visibleColumns, sortBy, groupBy)
    {
        this.allowedColumns = allowedColumns;
        var columns = new Dictionary<string, ReportCustomColumn>(StringComparer.OrdinalIgnoreCase);
        if (customColumns != null)
        {
            foreach (var column in customColumns)
            {
                // On duplicate ids, compared case-insensitively, the first entry wins: "Col1"
                // followed by "col1" keeps only "Col1". Checking first keeps Add from throwing.
                if (!columns.ContainsKey(column.Id))
                    columns.Add(column.Id, column);
            }
        }

        this.customColumns = columns;
    }

    /// <summary>
    /// Leaves allowedColumns null and the custom map empty, so every name converts to itself.
    /// </summary>
    public ReportColumns(ColumnsDto prototype)
        : base(prototype)
    {
        this.customColumns = new Dictionary<string, ReportCustomColumn>();
    }

    private ReportColumns(ColumnsDto prototype, string[] allowedColumns, IReadOnlyDictionary<string, ReportCustomColumn> customColumns)
        : base(prototype)
    {
        this.allowedColumns = allowedColumns;
        this.customColumns = customColumns;
    }

    public IReadOnlyCollection<string> AllowedColumns
    {
        get { return this.allowedColumns; }
    }

    public IReadOnlyDictionary<string, ReportCustomColumn> CustomColumns
    {
        get { return this.customColumns; }
    }

    public object ConvertToRawColumn(string columnName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(columnName, nameof(columnName));

        ReportCustomColumn customRColumn;
        // With a custom column "Age" registered, "age" returns its raw object, while "Name"
        // returns the string "Name".
        if (customColumns.TryGetValue(columnName, out customRColumn))
            return customRColumn.GetRawColumn();

        return columnName;
    }

    public object[] ConvertToRawColumns(IList<string> columnNames)
    {
        if (columnNames == null)
            throw new ArgumentNullException(nameof(columnNames));

        var rawColumns = new object[columnNames.Count];

        for (int i = 0; i < columnNames.Count; i++)
            rawColumns[i] = this.ConvertToRawColumn(columnNames[i]);

        return rawColumns;
    }

    public ReportColumns CreateCustom(ColumnsDto overrides)
    {
        if (overrides == null)
            throw new ArgumentNullException(nameof(overrides));

        var newColmuns = new ReportColumns(overrides, this.allowedColumns, this.customColumns);
        return newColmuns;
    }
}
