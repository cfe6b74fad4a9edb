using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Prorides operation for moving the selected objects to the new container.
        /// </summary>
        public class MoveObjectOperationExecutor : GridViewSelectedRowOperationExecutor
        {
            /// <summary>
            /// Moving needs only the row path, so no extra fields are requested.
            /// </summary>
            private static readonly string[] requiredFieldNames = new string[] { };

            private string newDestinationPath;
            private IADsContainer newDestinationAdsObj;

            /// <summary>
            /// Initializes a new instance of the <see cref="MoveObjectOperationExecutor"/> class.
            /// </summary>
            /// <param name="newDestinationPath">The new destination path.</param>
            public MoveObjectOperationExecutor(string newDestinationPath)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(newDestinationPath, "newDestinationPath");

                this.newDestinationPath = newDestinationPath;
            }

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
                    // One locked or failing object does not stop the move of the rest.
                    return true;
                }
            }

            public override string StatusMessage
            {
                get
                {
                    return Strings.MovingObjects;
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
            /// Prepares the operation to be performed.
            /// </summary>
            /// <param name="gridView">
            /// The <see cref="GridViewBase"/> the operation will be performed under.
            /// </param>
            public override void Prepare(IGridView gridView)
            {
                base.Prepare(gridView);
                // The destination is bound once per run with delegation, then reused for every
                // row.
                this.newDestinationAdsObj = AdmObjectFactory.GetObject<IADsContainer>(newDestinationPath, this.View.Context,
                    ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION);
            }

            /// <summary>
            /// Performs the operation on the specified <paramref name="rowDataItem"/>.
            /// </summary>
            /// <param name="rowDataItem">The row data item, the action would be performed on.</param>
            public override void ProcessRow(GridViewRowDataItem rowDataItem)
            {
                if (rowDataItem == null)
                {
                    throw new ArgumentNullException("rowDataItem");
                }

                DirectoryGridViewRowDataItem obj = rowDataItem as DirectoryGridViewRowDataItem;
                if (obj == null)
                {
                    // Rows that are not directory objects are ignored.
                    return;
                }

                // Prepare must run before rows are processed, because it binds the destination.
                if (this.newDestinationAdsObj == null)
                {
                    throw new InvalidOperationException(Strings.ErrorPrepareWasNotCalled);
                }

                try
                {
                    IAdmTop sourceObject = AdmObjectFactory.GetObject<IAdmTop>(obj.DirectoryObject.Path, this.View.Context);
                    string objectNewPath;
                    OperationResult result = AdsiHelper.MoveObject(sourceObject,
                        this.newDestinationAdsObj, this.View.Context, out objectNewPath);
                    this.OperationResults.Add(result);
                }
                catch (COMException ex)
                {
                    OperationResult exResult = OperationResult.CreateErrorOperationResult(ex, null);
                    this.OperationResults.Add(exResult);
                }
            }
        }
    }
}
