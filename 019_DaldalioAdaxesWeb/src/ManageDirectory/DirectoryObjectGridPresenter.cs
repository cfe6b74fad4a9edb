/*
 * Turns the rows selected in a directory object grid view into basket additions, deletions and
 * exports. Each action first fetches the selected rows from the view and returns silently when
 * there are none. The basket and delete actions gather OperationResult entries in a list and pass
 * the whole list to DisplayOperationsResult at the end, so a failure on one object does not stop
 * the rest. Export instead sends one file back through the view, or shows a single error result if
 * a COMException occurs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Provides a presenter for a directory object grid control.
    /// </summary>
    public class DirectoryObjectGridPresenter: GridControlPresenter<IDirectoryObjectGrid>
    {
        /// <summary>
        /// Object type that denotes an unavailable object.
        /// </summary>
        public const string UnavailableObjectType = "adm-UnavailableObject";

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectGridPresenter"/> class with the specified view.
        /// </summary>
        /// <param name="view">An <see cref="IDirectoryObjectGrid"/> instance.</param>
        public DirectoryObjectGridPresenter(IDirectoryObjectGrid view) : base(view)
        {
        }

        /// <summary>
        /// Adds a selected object to the basket.
        /// </summary>
        public virtual void AddObjectsToBasket()
        {
            ICollection<DirectoryObjectInfo> objectsToDelete = View.FetchSelectedObjects();
            if (objectsToDelete.Count == 0)
                return;

            // The current user's UI settings own the basket; items are added to it in memory and
            // only persisted by the single save call after the loop.
            UserInfo user = View.ExecutionContext.CurrentUser;

            int addedObjectsCount = 0;
            List<OperationResult> operationResults = new List<OperationResult>();
            foreach (DirectoryObjectInfo dor in objectsToDelete)
            {
                // Rows without a path are skipped and produce no result entry.
                if (dor.Path == null)
                    continue;

                // Rows marked with UnavailableObjectType are reported as errors, with the object's
                // full name in both the operation and the result text, instead of being added.
                if (StringComparer.OrdinalIgnoreCase.Equals(dor.Type, UnavailableObjectType))
                {
                    string operation = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.AddObjectToBasketTemplate, AdsiHelper.GetObjectFullName(dor.Path));
                    string result = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.ObjectUnavailable, AdsiHelper.GetObjectFullName(dor.Path));
                    OperationResult unavailableObjectResult = new OperationResult(operation, result, OperationResultType.Error);
                    operationResults.Add(unavailableObjectResult);
                    continue;
                }

                // The basket item is keyed by the raw objectGuid bytes; a row without that
                // property is skipped with no result entry.
                byte[] objGuid = (byte[])dor.GetSingleValueProperty("objectGuid");
                if (objGuid == null)
                    continue;

                BasketItem bki = new BasketItem(objGuid, dor.Name);
                user.UISettings.Basket.Items.Add(bki);
                ++addedObjectsCount;
            }

            // Saving happens only when at least one item was added, so a selection of only skipped
            // or unavailable rows never touches the stored settings.
            if (addedObjectsCount > 0)
            {
                OperationResult saveSettingsResult = user.SaveCurrentUserUISettings();
                // The operation name is replaced whether or not the save succeeded, while the
                // result text is replaced only on success, so a failed save keeps its own error
                // text.
                saveSettingsResult.OperationName = ManageDirectoryStrings.AddObjectsToBasket;
                if (saveSettingsResult.ResultType == OperationResultType.Success)
                {
                    // The message depends on the count: with one item the fixed singular text is
                    // used, and with, say, 4 items the plural template is formatted with 4.
                    if (addedObjectsCount == 1)
                        saveSettingsResult.Result = ManageDirectoryStrings.ObjectAddedToBasket;
                    else
                        saveSettingsResult.Result = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.ObjectsAddedToBasketTemplate, addedObjectsCount);
                }

                operationResults.Add(saveSettingsResult);
            }

            DisplayOperationsResult(operationResults);
        }

        /// <summary>
        /// Deletes the objects, which are selected in the <see cref="View"/>.
        /// </summary>
        public virtual void DeleteObjects()
        {
            ICollection<DirectoryObjectInfo> objectsToDelete = View.FetchSelectedObjects();
            if (objectsToDelete.Count == 0)
                return;

            // The list is sized to the selection because every selected row adds exactly one
            // result, whether it succeeded or failed.
            List<OperationResult> operationResults = new List<OperationResult>(objectsToDelete.Count);
            int deletedObjectsCount = 0;
            foreach (DirectoryObjectInfo dor in objectsToDelete)
            {
                OperationResult delResult = DeleteObject(dor);
                operationResults.Add(delResult);
                if (delResult.ResultType == OperationResultType.Success)
                    ++deletedObjectsCount;
            }
            // If every row on the current page was deleted, the page would be empty after reload,
            // so the view steps back one page; for example, 3 rows on page index 2 with all 3
            // deleted moves to page index 1. The first page is never decremented below 0.
            if (deletedObjectsCount == View.DataRowCount && View.PageIndex > 0)
                View.PageIndex--;
            DisplayOperationsResult(operationResults);
        }

        /// <summary>
        /// Exports the objects, which are selected in the <see cref="View"/>, to a specified format.
        /// </summary>
        /// <param name="provider">A provider that exports data to a desired format.</param>
        /// <param name="propertiesToExport">The attribute names that specify properties to export.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="provider"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="propertiesToExport"/> is <b>null</b>.</exception>
        public virtual void ExportObjects(IExportProvider provider, ICollection<string> propertiesToExport)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            if (propertiesToExport == null)
                throw new ArgumentNullException("propertiesToExport");

            ICollection<DirectoryObjectInfo> objectsToExport = View.FetchSelectedObjects();
            if (objectsToExport.Count == 0)
                return;

            try
            {
                // Rows without a path are left out of the export rather than failing it.
                List<string> objectPaths = new List<string>();
                foreach (DirectoryObjectInfo i in objectsToExport)
                {
                    if (i.Path == null)
                        continue;
                    objectPaths.Add(i.Path.ToString());
                }
                // A provider that declares its own required properties overrides the caller's
                // list; the caller's propertiesToExport is used only when that collection is
                // empty.
                byte[] exportedBytes = ExportUtils.Export(View.ExecutionContext, provider, objectPaths, provider.RequiredProperties.Count > 0 ? provider.RequiredProperties : propertiesToExport);
                string filename = ExportUtils.BuildExportFileName(ManageDirectoryStrings.Untitled, provider.Extension);
                View.SendFile(filename, provider.ContentType, exportedBytes);
            }
            catch (COMException e)
            {
                // Any ADSI failure during export is shown as a result and no file is sent.
                OperationResult result = new OperationResult(e, null);
                View.DisplayResult(result);
            }
        }

        /// <summary>
        /// Deletes an object from the directory.
        /// </summary>
        /// <param name="objToDelete">A <see cref="DirectoryObjectInfo"/> instance.</param>
        /// <returns>An <see cref="OperationResult"/> instance that provides information on the <paramref name="objToDelete"/> deletion.</returns>
        protected OperationResult DeleteObject(DirectoryObjectInfo objToDelete)
        {
            IAdmTop deletionHelper = null;
            try
            {
                // Binding uses the current user's credential, so the deletion runs with that
                // user's rights rather than the process identity.
                deletionHelper = AdmObjectFactory.GetObject<IAdmTop>(objToDelete.Path, View.ExecutionContext.CurrentUser.Identity.Credential, 0);
            }
            catch (COMException e)
            {
                string resultWithName = String.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.DeleteObjectTemplate, AdsiHelper.GetObjectFullName(objToDelete.Path));
                // A bind failure is reported with a name built from the path, because no bound
                // object exists to supply operation info.
                return new OperationResult(resultWithName, e, null);
            }
            try
            {
                ((IADsDeleteOps)deletionHelper).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECT_ADMINCONTEXT);
                return new OperationResult(null, AdsiHelper.GetLastOperationInfo(deletionHelper));
            }
            catch (COMException e)
            {
                // Operation info is read from the bound object when available so the result can
                // carry the service's details about the failed deletion.
                IAdmOperationInfo operationInfo = null;
                if (deletionHelper != null)
                    operationInfo = AdsiHelper.GetLastOperationInfo(deletionHelper);
                return new OperationResult(e, operationInfo);
            }
        }
    }
}
