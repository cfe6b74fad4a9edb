/*
 * Carries the result of computing one report chart: an untyped chart value, the total number of
 * items and a list of operation result messages. All three are set once in the constructor and
 * exposed through read-only properties.
 */
using System.Collections.Generic;

using Sft = Daldalio.Adaxes.Interop.Adsi.Reports;
using Soft = Daldalio.Adaxes.Models.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

public class ReportChartData
{
    private readonly object value;
    private readonly int totalItemsCount;

    private readonly IList<Soft.OperationResultMessageDto> log;

    /// <summary>
    /// Arguments are stored unchecked, and Log returns the list passed in, not a copy.
    /// </summary>
    public ReportChartData(
        object value,
        int totalItemsCount,
        IList<Soft.OperationResultMessageDto> log)
    {
        this.value = value;
        this.totalItemsCount = totalItemsCount;
        this.log = log;
    }
    public object Value
    {
        get { return this.value; }
    }

    public int TotalItemsCount
    {
        get { return this.totalItemsCount; }
    }

    public IList<Soft.OperationResultMessageDto> Log
    {
        get { return this.log; }
    }
}
