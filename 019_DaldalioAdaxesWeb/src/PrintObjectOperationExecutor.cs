using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides print operation for directory objects.
        /// </summary>
        public class PrintObjectOperationExecutor : CacheEnabledOperationExecutor
        {
            private static readonly string[] requiredFieldNames = new string[] { };

            private List<string> visibleColumnNames;
            /// <summary>
            /// Row keys collected during processing, then handed to the print page through the
            /// cache.
            /// </summary>
            private List<string> objectToPrintPaths; 

            /// <summary>
            /// Gets a value indicating whether to continue or stop the operation
            /// performance after an object in the grid is locked.
            /// </summary>
            /// <value>
            /// <c lang="cs">true</c> if continue the operation; otherwise, <c lang="cs">false</c>.
            /// </value>
            public override bool ContinueIfOperationLeft
            {
                get
                {
                    // Printing stops on a locked object, not just skipping it.
                    return false;
                }
            }

            public override string StatusMessage
            {
                get
                {
                    return Strings.LoadingSelectedObjects;
                }
            }

            /// <summary>
            /// Returns a collection of field names that are required to be loaded
            /// into grid rows.
            /// </summary>
            /// <remarks>
            /// Return an empty collection in cases when no additional fields are needed.
            /// </remarks>
            public override ICollection<string> GetRequiredFieldNames()
            {
                return requiredFieldNames;
            }

            /// <summary>
            /// Prepares operation to be performed.
            /// </summary>
            /// <param name="gridView">
            /// The <see cref="GridViewBase"/> the operation will be performed under.
            /// </param>
            /// <exception cref="ArgumentNullException"><paramref name="gridView"/> is null.</exception>
            public override void Prepare(IGridView gridView)
            {
                if (gridView == null)
                {
                    throw new ArgumentNullException("gridView");
                }

                base.Prepare(gridView);

                visibleColumnNames = new List<string>();
                // Only visible selective columns are printed, in the grid's column order.
                foreach (IGridViewColumn column in gridView.Columns)
                {
                    if (column.IsSelective && column.Visible)
                    {
                        visibleColumnNames.Add(column.Name);
                    }
                }

                // Reset on every Prepare, so a reused executor does not carry paths over from an
                // earlier run.
                objectToPrintPaths = new List<string>();
            }

            /// <summary>
            /// Performs the operation on the specified <paramref name="rowDataItem"/>.
            /// </summary>
            /// <param name="rowDataItem">The row data item, the action would be performed on.</param>
            /// <exception cref="ArgumentNullException"><paramref name="rowDataItem"/> is null.</exception>
            public override void ProcessRow(GridViewRowDataItem rowDataItem)
            {
                if (rowDataItem == null)
                {
                    throw new ArgumentNullException("rowDataItem");
                }

                // Only directory rows are printed. Their key is passed on as the object
                // identifier.
                if (rowDataItem as DirectoryGridViewRowDataItem != null)
                {
                    this.objectToPrintPaths.Add(rowDataItem.Key);
                }
            }

            /// <summary>
            /// Finishes the operation performance.
            /// </summary>
            /// <returns>
            /// The <see cref="Daldalio.Adaxes.Web.PendingOperationStatus"/> object or any object that implements 
            /// <see cref="System.IDisposable"/> to dispose resources used by this operation,
            /// or null if not needed.
            /// </returns>
            public override object Finish()
            {
                base.Finish();

                // The list is kept in the cache and only its key goes into the URL, which keeps
                // the query string short.
                string objectsToPrintKey = this.SaveValueInCache(this.objectToPrintPaths);
                string[] visibleColumns = this.visibleColumnNames.ToArray();

                StringArrayConverter converter = new StringArrayConverter();

                NameValueCollection queryString = new NameValueCollection();

                queryString.Add("key", objectsToPrintKey);
                queryString.Add("visibleColumns", (string)converter.ConvertTo(visibleColumns, typeof(string)));

                // false: the response is not ended here, so the rest of the request still
                // completes.
                this.View.Context.Response.Redirect(UrlBuilder.BuildUrl("~/PrintObjects.aspx", queryString), false);
                return null;
            }
        }
    }
}
