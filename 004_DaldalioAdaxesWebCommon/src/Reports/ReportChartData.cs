/*
 * Holds a computed chart result: an untyped chart value, the total item count and the log messages
 * gathered while computing it. All three are stored exactly as passed, without validation.
 */
using Daldalio.Adaxes.Web.Common.Core;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    /// <summary>
    /// Contains report chart repesentation data.
    /// </summary>
    public class ReportChartData
    {
        private object value;
        private int totalItemsCount;
        private IList<OperationResultMessage> log;

        public ReportChartData(object value, int totalItemsCount, IList<OperationResultMessage> log)
        {
            this.value = value;
            this.totalItemsCount = totalItemsCount;
            this.log = log;
        }

        public object Value
        {
            get { return value; }
        }

        public int TotalItemsCount
        {
            get { return totalItemsCount; }
        }

        public IList<OperationResultMessage> Log
        {
            get { return log; }
        }
    }
}
