using System;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    [Flags]
    public enum FetchReportInfoOptions
    {
        ///<summary>No parameters or configuration elements should be fetched.</summary>
        None = 0x0,

        ///<summary>Chart info is fetched if it is available.</summary>
        ChartType = 0x1
    }
}
