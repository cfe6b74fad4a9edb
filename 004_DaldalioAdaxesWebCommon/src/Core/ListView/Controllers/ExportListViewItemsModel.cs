using Daldalio.Adaxes.Web.Common.Reports.Documents;
using System;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    /// <summary>
    /// Encapsulates parameters of list view items export action.
    /// </summary>
    public class ExportListViewItemsModel
    {
        private ReportDocumentOptions documentOptions;
        private ListViewColumns columns;
        private string title;
        private bool selectedOnly;

        public ExportListViewItemsModel(
            ReportDocumentOptions documentOptions,
            string title,
            ListViewColumns columns,
            bool selectedOnly)
        {
            // Options are required because the export document type is read from them. The title
            // is allowed to be null.
            if (documentOptions == null)
            {
                throw new ArgumentNullException("documentOptions");
            }

            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            this.documentOptions = documentOptions;
            this.columns = columns;
            this.title = title;
            // When this is false the export covers all items rather than only the selected ones.
            this.selectedOnly = selectedOnly;
        }

        /// <summary>
        /// Document options.
        /// </summary>
        public ReportDocumentOptions DocumentOptions
        {
            get { return documentOptions; }
        }

        /// <summary>
        /// Settings of list view columns.
        /// </summary>
        public ListViewColumns Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Report title.
        /// </summary>
        public string Title
        {
            get { return title; }
        }

        /// <summary>
        /// Export only selected items? If false, then all items
        /// will be exported.
        /// </summary>
        public bool SelectedOnly
        {
            get { return selectedOnly; }
        }
    }
}
