/*
 * Exposes mailbox operations on a wrapped directory object: creating and deleting a mailbox,
 * requesting a move, and converting the mailbox type. Each operation runs through ExecuteTaskSafe
 * together with a label built from nameof. Database keys become ADS path strings through
 * GetStoragePath. Operations that are not on IAdmExchangeMailboxOps first fetch another interface
 * of the same adaptee with GetAdapteeAs.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    [ServiceRegistration(typeof(IExchangeMailboxOps))]
    public class ExchangeMailboxOps : ExchangeRecipientOps<IAdmExchangeMailboxOps>, IExchangeMailboxOps
    {
        /// <summary>
        /// The properties factory is not used here and is only passed on to the base recipient
        /// adapter.
        /// </summary>
        public ExchangeMailboxOps(IAdmTop adaptee, AdmTopAdapterContext context,
            Func<IAdmExchangeMailParameters, CreateExchangePropertiesParams, IExchangeProperties> propertiesFactory)
            : base(adaptee, context, propertiesFactory)
        {
        }

        public Task<OperationResult> CreateMailbox(string alias, Models.DirectoryObjectKey storage)
        {
            // The path is resolved before and outside the delegate given to ExecuteTaskSafe.
            string storageDatabasePath = GetStoragePath(storage);
            // The label is the interface name, a dot and the method name, for example
            // IAdmExchangeMailboxOps.CreateMailbox.
            return ExecuteTaskSafe(() => { Adaptee.CreateMailbox(alias, storageDatabasePath); },
                nameof(IAdmExchangeMailboxOps) + '.' + nameof(IAdmExchangeMailboxOps.CreateMailbox));
        }

        public Task<OperationResult> DeleteMailbox()
        {
            return ExecuteTaskSafe(() => { Adaptee.DeleteMailbox(); }, nameof(IAdmExchangeMailboxOps) + '.' + nameof(IAdmExchangeMailboxOps.DeleteMailbox));
        }

        public Task<OperationResult> CreateMoveMailboxRequest(Models.DirectoryObjectKey primaryDB, Models.DirectoryObjectKey archiveDB,
            int badItemLimit, int largeItemLimit)
        {
            // GetAdapteeAs is called outside the delegate passed to ExecuteTaskSafe.
            IAdmMoveExchangeMailboxOps exchangeMoveMailboxOps = GetAdapteeAs<IAdmMoveExchangeMailboxOps>();
            // A null archiveDB or primaryDB is passed on as a null path rather than throwing.
            return ExecuteTaskSafe(() => { exchangeMoveMailboxOps.CreateMoveMailboxRequest(GetStoragePath(primaryDB),
                    GetStoragePath(archiveDB), badItemLimit, largeItemLimit); },
                nameof(IAdmMoveExchangeMailboxOps) + '.' + nameof(IAdmMoveExchangeMailboxOps.CreateMoveMailboxRequest));
        }

        public Task<OperationResult> ConvertMailbox(Models.Directory.Exchange.ConvertMailboxType mailboxType)
        {
            var exchangeMailboxOps3 = GetAdapteeAs<IAdmExchangeMailboxOps3>();
            // The cast maps the two enums by numeric value, so their members must keep matching
            // underlying values.
            return ExecuteTaskSafe(() => { exchangeMailboxOps3.ConvertMailboxTo((ADM_MAILBOXTYPEFORCONVERSION_ENUM)mailboxType); },
                nameof(IAdmMoveExchangeMailboxOps) + '.' + nameof(IAdmMoveExchangeMailboxOps.CreateMoveMailboxRequest));
        }

        private static string GetStoragePath(Models.DirectoryObjectKey storage)
        {
            // A null key returns null because of the null-conditional operator.
            return storage?.ToAdsPath().ToString();
        }

        private IAdmExchangeMailboxOps2 GetExchangeMailboxOps2()
        {
            return GetAdapteeAs<IAdmExchangeMailboxOps2>(x => x.PingIAdmExchangeMailboxOps2());
        }
    }
}
