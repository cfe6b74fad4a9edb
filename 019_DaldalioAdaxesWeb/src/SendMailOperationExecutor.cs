/*
 * Collects e-mail addresses from the selected grid rows and then redirects the browser to the
 * send-mail page. Prepare creates two empty lists. ProcessRow puts each row either into the
 * address list or, when it has no "mail" value, into the list of names. Finish reports an error or
 * warning, calls the base Finish, stores the addresses in the cache and redirects. Prepare must
 * run before ProcessRow and Finish, because both use the lists it creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides "send mail" operation for directory objects.
        /// </summary>
        public class SendMailOperationExecutor : CacheEnabledOperationExecutor
        {
            /// <summary>
            /// "mail" is requested so that ProcessRow can read the address from each row's Values.
            /// </summary>
            private static readonly string[] requiredFieldNames = new string[] { "mail" };

            /// <summary>
            /// Display names of rows that lack a "mail" value; used only to build the warning in
            /// Finish.
            /// </summary>
            private List<string> objectNamesWithoutMail;
            private List<string> objectEmails;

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

            public override void Prepare(IGridView gridView)
            {
                base.Prepare(gridView);
                // New lists on each Prepare keep addresses and names from an earlier run from
                // carrying over.
                this.objectEmails = new List<string>();
                this.objectNamesWithoutMail = new List<string>();
            }

            public override void ProcessRow(GridViewRowDataItem rowDataItem)
            {
                if (rowDataItem == null)
                {
                    throw new ArgumentNullException("rowDataItem");
                }
                // A row whose Values has no "mail" key contributes its name to the warning and no
                // address.
                if (!rowDataItem.Values.ContainsKey("mail"))
                {
                    this.objectNamesWithoutMail.Add(rowDataItem.Name);
                    return;
                }
                this.objectEmails.Add((string)rowDataItem.Values["mail"]);
            }

            public override object Finish()
            {
                // An error is reported only when no row had an address. A warning is reported when
                // some rows had addresses and others did not. For example, with three rows and one
                // missing "mail", the result is a warning naming that row and a redirect carrying
                // two addresses.
                if (this.objectEmails.Count == 0)
                {
                    OperationResult allObjectsWithouEmailsResult =
                        new OperationResult(Strings.NoneSelectedObjectEmail, OperationResultType.Error);
                    this.OperationResults.Add(allObjectsWithouEmailsResult);
                }
                else if (this.objectNamesWithoutMail.Count != 0)
                {
                    OperationResult objectsWithoutMailExistsResult = this.GetObjectsWithoutEmailWarningOperationResult();
                    this.OperationResults.Add(objectsWithoutMailExistsResult);
                }

                base.Finish();

                // Redirecting with false does not end the current response. With no addresses
                // there is no redirect, and only the error result remains.
                if (this.objectEmails.Count > 0)
                {
                    // Only the cache key goes into the query string; SendMail.aspx gets the
                    // address array through that key.
                    string emailListKey = this.SaveValueInCache(this.objectEmails.ToArray());

                    NameValueCollection queryString = new NameValueCollection();

                    queryString.Add("key", emailListKey);
                    queryString.Add("ReturnUrl", this.View.Page.Url);

                    this.View.Context.Response.Redirect(UrlBuilder.BuildUrl("~/SendMail.aspx", queryString), false);
                }
                return null;
            }

            private OperationResult GetObjectsWithoutEmailWarningOperationResult()
            {
                OperationResult objectsWithoutMailExistsResult =
                    new OperationResult(Strings.EmailCanNotBeSent, OperationResultType.Warning);
                StringBuilder namesBuilder = new StringBuilder();
                int strCount;
                // Each name is wrapped in single quotes, with ", " placed only between names.
                // Names A and B give 'A', 'B'.
                for (strCount = 0; strCount < this.objectNamesWithoutMail.Count; strCount++)
                {
                    namesBuilder.Append("'");
                    namesBuilder.Append(this.objectNamesWithoutMail[strCount]);
                    namesBuilder.Append("'");
                    if (strCount < this.objectNamesWithoutMail.Count-1)
                    {
                        namesBuilder.Append(", ");
                    }
                }

                // The joined names are formatted into the template and attached as a warning inner
                // message of the result.
                string objectWithoutMailMessage = string.Format(CultureInfo.CurrentCulture, Strings.ObjectsNotHaveEmailTemplate, namesBuilder);
                objectsWithoutMailExistsResult.InnerMessages.Add(new Message(MessageType.Warning, objectWithoutMailMessage));
                return objectsWithoutMailExistsResult;
            }
        }
    } 
}
