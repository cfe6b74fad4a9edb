using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.ListItems;

using System;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// A set of parameters for <see cref="ListViewExportOperation"/>.
    /// </summary>
    public class ListViewExportOperationParams : ExportOperationParams
    {
        /// <summary>
        /// List items for export.
        /// </summary>
        public required IListItems Items { get; init; }

        /// <summary>
        /// Id of the report that is being used to generate an exporting report.
        /// </summary>
        public Guid? ReportId { get; set; }

        /// <summary>
        /// A set of arguments for the report.
        /// </summary>
        public ReportArgumentsDto ReportArguments { get; set; }
    }
}
