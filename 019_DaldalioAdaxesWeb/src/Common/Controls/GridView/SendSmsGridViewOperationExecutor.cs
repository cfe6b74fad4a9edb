/*
 * Sends an SMS text to the directory users, inetOrgPersons and contacts among the selected grid
 * rows, and records one OperationResult for each row it tries. ProcessRow is called once per row
 * and quietly skips rows that are not directory rows or are of another type. Finish runs after the
 * rows; it adds an error result when no row was tried and then hands over to the base Finish. The
 * SMS text is fixed at construction and shared by every row.
 */
#region

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

using CommonStrings = Daldalio.Adaxes.Web.Resources.Strings;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    public class SendSmsGridViewOperationExecutor : GridViewSelectedRowOperationExecutor
    {
        /// <summary>
        /// The one field requested for each row. This shared static array is the value
        /// GetRequiredFieldNames returns, and being an array it is fixed-size.
        /// </summary>
        private static readonly string[] requiredFieldNames = new string[] { "objectClass" };

        public SendSmsGridViewOperationExecutor(string smsText)
        {
            if (smsText == null)
                throw new ArgumentNullException("smsText");

            this.smsText = smsText;
        }

        public override bool ContinueIfOperationLeft
        {
            get { return true; }
        }

        string smsText;

        public override string StatusMessage
        {
            get { return CommonStrings.SendingSms; }
        }

        public override ICollection<string> GetRequiredFieldNames()
        {
            return requiredFieldNames;
        }

        public override void ProcessRow(GridViewRowDataItem rowDataItem)
        {
            if (rowDataItem == null)
                throw new ArgumentNullException("rowDataItem");

            DirectoryGridViewRowDataItem directoryRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;
            if (directoryRowDataItem == null)
                return;

            string objectType = directoryRowDataItem.DirectoryObject.ObjectType;
            // The type check ignores case, so "User" passes. A row of type "group" returns without
            // adding a result, so it does not count toward the check in Finish.
            if (!StringComparer.OrdinalIgnoreCase.Equals(objectType, "user")
                && !StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson")
                && !StringComparer.OrdinalIgnoreCase.Equals(objectType, "contact")
                )
                return;

            OperationResult sendSmsResult;
            AdsPath userPath = directoryRowDataItem.DirectoryObject.Path;
            try
            {
                Interop.Adsi.IAdmTop user = AdmObjectFactory.GetObject<Interop.Adsi.IAdmTop>(userPath, View.Context);
                string logonMessage;

                // The logon message from SendSms is discarded; only the OperationResult is kept.
                sendSmsResult = AdsiHelper.SendSms(user, smsText, View.Context, out logonMessage);
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                // Only a COMException becomes an error result for the row. Any other exception
                // leaves ProcessRow.
                sendSmsResult = OperationResult.CreateErrorOperationResult(comException, null);
            }

            OperationResults.Add(sendSmsResult);
        }

        public override object Finish()
        {
            // An empty result list means every row was skipped or none was given. A single error
            // result is added so the caller still gets an outcome.
            if (OperationResults.Count == 0)
            {
                OperationResult sendSmsResult = new OperationResult(CommonStrings.SendSmsNoneSelectedObjects, OperationResultType.Error);

                OperationResults.Add(sendSmsResult);
            }

            return base.Finish();
        }
    }
}
