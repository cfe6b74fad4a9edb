namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents simple Exchange task operation executor.
    /// </summary>
    public abstract class SimpleExchangeTaskOperationExecutor : GridViewSelectedRowOperationExecutor
    {
        #region Constants and Fields

        /// <summary>
        /// Required object property names.
        /// </summary>
        private static readonly string[] requiredPropertyNames = new string[] { "objectClass" };

        /// <summary>
        /// Contains object classes supported by this executor.
        /// </summary>
        private static readonly HashSet<string> supportedObjectClasses =
            new HashSet<string>(
                new string[]
                {
                    "group",
                    "contact",
                    "user",
                    "inetOrgPerson"
                },
                StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets whether need to continue executing operation executor on next page,
        /// if there are the unprocessed objects.
        /// </summary>
        public override bool ContinueIfOperationLeft
        {
            // Objects left unprocessed on this page are picked up on the next page, so one run can
            // span several pages of results.
            get { return true; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Gets a collection of names of the fields that must be fetched
        /// in order to successfully complete the operation.
        /// </summary>
        /// <returns>Returns a collection of names of the fields.</returns>
        public override ICollection<string> GetRequiredFieldNames()
        {
            // Only objectClass is requested here; the class filter in TryBindToObject relies on
            // the row's object type.
            return requiredPropertyNames;
        }

        /// <summary>
        /// Performs the operation on the specified row.
        /// </summary>
        /// <param name="rowDataItem">The row data item.
        /// The data item allows to access the Active Directory object
        /// the row represents.</param>
        public override void ProcessRow(GridViewRowDataItem rowDataItem)
        {
            if (rowDataItem == null)
            {
                throw new ArgumentNullException("rowDataItem");
            }

            // Rows that do not carry a directory object are skipped silently and add no result, so
            // they count toward the "none supported" error in Finish.
            DirectoryGridViewRowDataItem directoryRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;
            if (directoryRowDataItem == null)
            {
                return;
            }

            IAdmExchangeMailOps exchangeObj;
            // Objects of an unsupported class, objects that cannot be bound and objects without
            // working mail operations are all skipped without a result.
            if (!TryBindToObject(directoryRowDataItem.DirectoryObject, out exchangeObj))
            {
                return;
            }

            OperationResult result = PerformExchangeTask(exchangeObj);
            OperationResults.Add(result);
        }

        /// <summary>
        /// Finishes processing the data items.
        /// </summary>
        /// <returns>The return value depends on the concrete implementation of this method.</returns>
        public override object Finish()
        {
            // No results means no row was eligible, so one error is recorded in place of an empty
            // outcome; this has to happen before base.Finish sees the results.
            if (OperationResults.Count == 0)
            {
                OperationResult error = new OperationResult(Strings.NoSelectedObjectSupportOperation, OperationResultType.Error);
                OperationResults.Add(error);
            }

            return base.Finish();
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Gets object classes that are supported by current executor.
        /// </summary>
        protected virtual HashSet<string> SupportedObjectClasses
        {
            // Derived executors override this to narrow the accepted classes; the comparison
            // ignores case.
            get { return supportedObjectClasses; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Performs Exchange task.
        /// </summary>
        /// <param name="exchangeObj">The instance of IAdmExchangeMailOps object.
        /// It corresponds to an object in current row.</param>
        /// <returns>Returns the result of execution of the operation.</returns>
        protected abstract OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj);

        /// <summary>
        /// Tries to bind to the object. Created object is derived from <see cref="IAdmExchangeMailOps"/>.
        /// Object classes and exception handling are performed.
        /// </summary>
        /// <param name="objectInfo">The directory object info.</param>
        /// <param name="exchangeObj">Created object.</param>
        /// <returns>true, if the object was bound successfully.</returns>
        protected virtual bool TryBindToObject(DirectoryObjectInfo objectInfo, out IAdmExchangeMailOps exchangeObj)
        {
            if (objectInfo == null)
            {
                throw new ArgumentNullException("objectInfo");
            }

            exchangeObj = null;

            // The class check runs before binding, so unsupported rows cost no directory round
            // trip.
            if (!SupportedObjectClasses.Contains(objectInfo.ObjectType))
            {
                return false;
            }

            IAdmTop admObj;
            try
            {
                // A COM failure while binding is treated as "not applicable" and is not reported
                // to the user.
                admObj = AdmObjectFactory.GetObject<IAdmTop>(objectInfo.Path, View.Context);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }

            // The bound object may not expose mail operations at all; the cast yields null in that
            // case.
            IAdmExchangeMailOps exchangeMailOpsObj = admObj as IAdmExchangeMailOps;
            if (exchangeMailOpsObj != null)
            {
                try
                {
                    // Ping checks that the interface actually works on this object; any exception
                    // from it means the object is treated as unsupported.
                    exchangeMailOpsObj.Ping();
                }
                catch (Exception)
                {
                    exchangeMailOpsObj = null;
                }
            }

            if (exchangeMailOpsObj == null)
            {
                return false;
            }

            exchangeObj = exchangeMailOpsObj;

            return true;
        }

        #endregion
    }
}
