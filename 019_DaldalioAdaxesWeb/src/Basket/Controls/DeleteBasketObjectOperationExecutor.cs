/*
 * Deletes the selected directory objects and removes them from the current user's basket, saving
 * the basket once at the end. Prepare loads the user's UI settings. Each ProcessRow call deletes a
 * row's object and drops its GUID from the in-memory basket. Finish writes the settings back only
 * if something changed. Rows for objects that are no longer available are only removed from the
 * basket.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Basket.Controls
{
    /// <summary>
    /// Represents the delete basket object operation executor.
    /// </summary>
    public class DeleteBasketObjectOperationExecutor : DeleteObjectOperationExecutor
    {
        private UserUISettings userUISettings;
        private bool saveUISettings;

        /// <summary>
        /// The objectGuid field is requested so that ProcessRow can find each deleted row's basket
        /// entry.
        /// </summary>
        public override ICollection<string> GetRequiredFieldNames()
        {
            return requiredFields;
        }

        public override void Prepare(IGridView gridView)
        {
            base.Prepare(gridView);
            // This must run before ProcessRow, which edits these settings in memory.
            this.userUISettings = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context)
                .LoadUserSettings(View.Context);
            this.saveUISettings = false;
        }

        public override void ProcessRow(GridViewRowDataItem rowDataItem)
        {
            if (rowDataItem == null)
            {
                throw new ArgumentNullException("rowDataItem");
            }

            DirectoryGridViewRowDataItem objectDataItem = rowDataItem as DirectoryGridViewRowDataItem;
            if (objectDataItem != null)
            {
                OperationResult operationResult = DeleteObject(objectDataItem);
                OperationResults.Add(operationResult);
                // A failed deletion leaves the object in the basket.
                if (operationResult.ResultType == OperationResultType.Error)
                {
                    return;
                }

                // Without an objectGuid value, the object is deleted but its basket entry stays.
                if (!objectDataItem.Values.ContainsKey("objectGuid"))
                {
                    return;
                }
                byte[] objectGuid = (byte[])objectDataItem.Values["objectGuid"];
                userUISettings.Basket.Items.Remove(objectGuid);
                this.saveUISettings = true;
            }
            else
            {
                UnavailableObjectGridViewRowDataItem unavailableObjectDataItem = rowDataItem as UnavailableObjectGridViewRowDataItem;
                if (unavailableObjectDataItem != null)
                {
                    // Unavailable objects are not deleted; only their basket entry is removed,
                    // keyed by the GUID's bytes as in the branch above.
                    byte[] objectGuid = unavailableObjectDataItem.ObjectGuid.ToByteArray();
                    userUISettings.Basket.Items.Remove(objectGuid);
                    this.saveUISettings = true;
                }
            }
        }

        public override object Finish()
        {
            // A save failure is added as an error result instead of propagating, so the results
            // already collected for the rows are still returned by base.Finish.
            if (saveUISettings)
            {
                try
                {
                    AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
                    userInfo.SaveUISettings(userUISettings, View.Context);
                }
                catch (COMException exception)
                {
                    OperationResult result = OperationResult.CreateErrorOperationResult(
                        Strings.UpdateBasket, exception, null);
                    OperationResults.Add(result);
                }
            }
            return base.Finish();
        }

        private static readonly string[] requiredFields = new string[] { "objectGuid" };
    }
}
