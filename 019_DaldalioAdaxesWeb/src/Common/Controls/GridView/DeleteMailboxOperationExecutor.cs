namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents Exchange delete mailbox operation executor.
    /// </summary>
    public class DeleteMailboxOperationExecutor : SimpleExchangeTaskOperationExecutor
    {
        #region Constants and Fields

        /// <summary>
        /// Contains object classes supported by this executor.
        /// </summary>
        private static readonly HashSet<string> supportedObjectClasses =
            new HashSet<string>(
                new string[]
                {
                    "user",
                    "inetOrgPerson"
                },
                StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a message that will be displayed on the progress page during processing the row data items.
        /// </summary>
        public override string StatusMessage
        {
            get { return Strings.DeletingMailboxes; }
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Gets object classes that are supported by current executor.
        /// </summary>
        protected override HashSet<string> SupportedObjectClasses
        {
            // Only user and inetOrgPerson rows are tried, so groups and contacts are skipped
            // before any bind is attempted.
            get { return supportedObjectClasses; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Performs Exchange delete mailbox task.
        /// </summary>
        /// <param name="exchangeObj">The instance of IAdmExchangeMailOps object.
        /// It corresponds to an object in current row.</param>
        /// <returns>Returns the result of execution of the operation.</returns>
        protected override OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj)
        {
            if (exchangeObj == null)
            {
                throw new ArgumentNullException("exchangeObj");
            }

            string errorMessage;
            // The cast cannot fail here, because TryBindToObject already rejected objects without
            // mailbox operations. The error message is discarded and only the returned result is
            // used.
            return AdsiHelper.DeleteMailbox((IAdmExchangeMailboxOps)exchangeObj, out errorMessage);
        }

        /// <summary>
        /// Tries to bind to the object. Created object is derived from <see cref="IAdmExchangeMailboxOps"/>.
        /// Object classes and exception handling are performed.
        /// </summary>
        /// <param name="objectInfo">The directory object info.</param>
        /// <param name="exchangeObj">Created object.</param>
        /// <returns>true, if the object was bound successfully.</returns>
        protected override bool TryBindToObject(DirectoryObjectInfo objectInfo, out IAdmExchangeMailOps exchangeObj)
        {
            // The base method filters by class and checks that mail operations respond; this
            // override also requires mailbox operations.
            bool boundSucceeded = base.TryBindToObject(objectInfo, out exchangeObj);
            if (!boundSucceeded)
            {
                return false;
            }

            if (!(exchangeObj is IAdmExchangeMailboxOps))
            {
                // The out value is cleared so that a rejected object never reaches
                // PerformExchangeTask.
                exchangeObj = null;
                return false;
            }

            return true;
        }

        #endregion
    }
}
