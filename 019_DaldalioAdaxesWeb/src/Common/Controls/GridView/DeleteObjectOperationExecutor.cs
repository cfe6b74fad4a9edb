/*
 * Deletes each selected directory object in a grid view, one row at a time, and records one
 * operation result per row. ProcessRow skips rows that are not directory objects and calls
 * DeleteObject. Subclasses reuse DeleteObject, which reports failures as error results instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    /// <summary>
    /// Represents the delete object operation executor.
    /// </summary>
    public class DeleteObjectOperationExecutor : GridViewSelectedRowOperationExecutor
    {
        #region ExecutorBase overrides

        public override bool ContinueIfOperationLeft
        {
            get { return true; }
        }

        public override string StatusMessage
        {
            get { return Strings.DeletingObjects; }
        }

        /// <summary>
        /// No extra grid fields are needed because DeleteObject works from the row's directory
        /// object path.
        /// </summary>
        public override ICollection<string> GetRequiredFieldNames()
        {
            return requiredFieldNames;
        }
        
        public override void ProcessRow(GridViewRowDataItem rowDataItem)
        {
            if (rowDataItem == null)
            {
                throw new ArgumentNullException("rowDataItem");
            }

            DirectoryGridViewRowDataItem objectDataItem = rowDataItem as DirectoryGridViewRowDataItem;
            if (objectDataItem == null)
            {
                return;
            }


            // Success and failure both produce a result, so each directory row adds exactly one
            // entry.
            OperationResult operationResult = DeleteObject(objectDataItem);
            OperationResults.Add(operationResult);
        }

        #endregion

        /// <summary>
        /// Deletes an object.
        /// </summary>
        /// <param name="dataItem">The object row data.</param>
        /// <returns>An operation result.</returns>
        protected OperationResult DeleteObject(DirectoryGridViewRowDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            IAdmTop directoryObject;
            AdsPath objectPath = dataItem.DirectoryObject.Path;
            try
            {
                // If binding fails, the error message is built from the object's full name,
                // because no operation info exists yet.
                directoryObject = AdmObjectFactory.GetObject<IAdmTop>(objectPath, View.Context, 0);
            }
            catch (COMException exception)
            {
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Resources.Strings.DeleteObjectTemplate,
                    AdsiHelper.GetObjectFullName(objectPath));
                OperationResult result = OperationResult.CreateErrorOperationResult(message,
                    exception, null);
                return result;
            }

            IAdmOperationInfo operationInfo = null;
            try
            {
                // Deleting with the subtree flag removes the object together with its children.
                // The success result carries the service's operation info for this deletion.
                IADsDeleteOps deleteSupport = (IADsDeleteOps)directoryObject;
                // The object is deleted with its children, as AdsiHelper.DeleteObject does.
                deleteSupport.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                OperationResult result = OperationResult.CreateSuccessOperationResult(
                    AdsiHelper.GetLastOperationInfo(directoryObject));
                return result;
            }
            catch (COMException exception)
            {
                // The error result includes the last operation info when the object was bound, so
                // it can show what the service reported.
                if (directoryObject != null)
                {
                    operationInfo = AdsiHelper.GetLastOperationInfo(directoryObject);
                }
                OperationResult result = OperationResult.CreateErrorOperationResult(exception,
                    operationInfo);
                return result;
            }
        }

        /// <summary>
        /// The list is empty because the row's directory object path is all that DeleteObject
        /// needs.
        /// </summary>
        private static readonly string[] requiredFieldNames = new string[0];
    }
}
