/*
 * Deletes the directory objects behind selected grid rows, one row at a time, as a step of a batch
 * grid operation. ProcessRow skips rows that are not directory rows. DeleteObject binds to the
 * object's path with the current user's credential and asks for recursive deletion. Each outcome
 * is appended to the inherited OperationResults list, which the base class shows when Finish runs.
 * COM failures while binding or deleting become error results instead of exceptions, so such a
 * failure on one row does not end the loop over the remaining rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class DeleteObjectOperationExecutor : GridViewSelectedRowOperationExecutor
    {
        /// <summary>
        /// Empty on purpose: the fetch of selected rows then asks for no attributes, and the
        /// directory searcher falls back to loading "1.1".
        /// </summary>
        private static readonly string[] requiredFieldNames = { };

        /// <summary>
        /// True keeps deletions going after the user leaves the page, and makes the selected-row
        /// fetch run with CancelIfOperationLeft set to false.
        /// </summary>
        public override bool ContinueIfOperationLeft
        {
            get {return true;}
        }

        public override string StatusMessage
        {
            get
            {
                return Web.Resources.CommonStrings.DeletingObjects;
            }
        }

        public override ICollection<string> GetRequiredFieldNames()
        {
            return requiredFieldNames;
        }

        public override void ProcessRow(GridViewRowDataItem rowDataItem)
        {
            if (rowDataItem == null) {
                throw new ArgumentNullException("rowDataItem");
            }
            // Rows of any other kind are skipped silently and add no result, so the final report
            // can count fewer results than selected rows.
            DirectoryGridViewRowDataItem directoryRow = rowDataItem as DirectoryGridViewRowDataItem;
            if (directoryRow == null) {
                return;
            }
            OperationResult operationResult = DeleteObject(directoryRow);
            OperationResults.Add(operationResult);
        }

        protected OperationResult DeleteObject(DirectoryGridViewRowDataItem dataItem)
        {
            if (dataItem == null) {
                throw new ArgumentNullException("dataItem");
            }
            IAdmTop directoryObject;
            AdsPath objectPath = dataItem.DirectoryObject.Path;
            try {
                ADS_AUTHENTICATION_ENUM authentication = 0;
                directoryObject = AdmObjectFactory.GetObject<IAdmTop>(objectPath, View.Context.CurrentUser.Credential, authentication);
            }
            catch(COMException ex) {
                CultureInfo culture = CultureInfo.CurrentCulture;
                string message = String.Format(culture, Web.Resources.ManageDirectoryStrings.DeleteObjectTemplate, AdsiHelper.GetObjectFullName(objectPath));
                return OperationResult.CreateErrorOperationResult(message, ex, null);
            }

            try {
                ((IADsDeleteOps)directoryObject).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_RECURSIVE_DELETION);
                return OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(directoryObject));
            }
            catch(COMException ex) {
                IAdmOperationInfo operationInfo = null;
                // When operation info is available it is attached to the error, so the page can
                // show details from the directory side.
                if (directoryObject != null) {
                    operationInfo = AdsiHelper.GetLastOperationInfo(directoryObject);
                }
                return OperationResult.CreateErrorOperationResult(ex, operationInfo);
            }
        }
    }
}
