using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides Mail Disable (remove e-mail addresses) operation but without any additional dialogs.
        /// </summary>
        public class MailDisableOperationExecutor : SimpleExchangeTaskOperationExecutor
        {
            /// <summary>
            /// Progress text shown while e-mail addresses are removed from the selected objects.
            /// </summary>
            public override string StatusMessage
            {
                get
                {
                    return Strings.DeletingEmailAddresses;
                }
            }

            /// <summary>
            /// Performs the exchange task.
            /// </summary>
            /// <param name="exchangeObj">The exchange object.</param>
            /// <returns>
            /// The <see cref="OperationResult"/>object that is associated with the operation.
            /// </returns>
            protected override OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj)
            {
                if (exchangeObj == null)
                {
                    throw new ArgumentNullException("exchangeObj");
                }

                string newPath;
                // The new path returned by the helper is not needed by this grid action.
                return AdsiHelper.MailDisable(exchangeObj, out newPath);
            }
        }
    }
}
