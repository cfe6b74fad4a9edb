using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides exchange Remove Exchange Attributes operation but without any additional dialogs.
        /// </summary>
        public class RemoveExchangeAttributesOperationExecutor : SimpleExchangeTaskOperationExecutor
        {
            /// <summary>
            /// Progress text shown while Exchange attributes are removed.
            /// </summary>
            public override string StatusMessage
            {
                get
                {
                    return Strings.RemovingExchangeAttributes;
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
                // The new path returned by the helper is not used here.
                return AdsiHelper.RemoveExchangeAttributes(exchangeObj, out newPath);
            }
        }
    }
}
