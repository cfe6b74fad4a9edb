/*
 * Wraps a raw report custom column from the interop layer, copying its id, display name and type
 * at construction. It keeps the raw object so ReportColumns can hand it back when converting names
 * to raw columns.
 */
using Daldalio.Adaxes.Utils;
using System;
using Sft = Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

public class ReportCustomColumn
{
    private readonly string id;
    private readonly string displayName;
    private readonly Sft.ADM_REPORTCUSTOMCOLUMNTYPE_ENUM type;
    private readonly Sft.IAdmReportCustomColumn rawColumn;

    public ReportCustomColumn(Sft.IAdmReportCustomColumn rawColumn)
    {
        if (rawColumn == null)
            throw new ArgumentNullException(nameof(rawColumn));

        this.rawColumn = rawColumn;

        this.id = rawColumn.ID;
        this.displayName = rawColumn.DisplayName;
        this.type = rawColumn.Type;
    }

    public string Id
    {
        get { return this.id; }
    }

    public string DisplayName
    {
        get { return this.displayName; }
    }

    public Sft.ADM_REPORTCUSTOMCOLUMNTYPE_ENUM Type
    {
        get { return this.type; }
    }

    /// <summary>
    /// Internal, so only this assembly can reach the wrapped interop object.
    /// </summary>
    internal object GetRawColumn()
    {
        return this.rawColumn;
    }
}
