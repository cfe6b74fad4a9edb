using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    internal static class AllowedOperationsExtensions
    {
        /// <summary>
        /// Mailbox types with no Exchange operation return false instead of throwing, so callers
        /// get a plain deny.
        /// </summary>
        public static bool CanConvertMailbox(this IAggregateAllowedOperations instance, ConvertMailboxType mailboxType)
        {
            ADM_EXCHANGEOPS_ENUM? exchangeOperation = ToExchangeOperation(mailboxType);
            if (!exchangeOperation.HasValue)
            {
                return false;
            }

            return instance.CanExchangeOperationBeExecuted(exchangeOperation.Value);
        }

        /// <summary>
        /// Returns null for any mailbox type not listed here.
        /// </summary>
        public static ADM_EXCHANGEOPS_ENUM? ToExchangeOperation(ConvertMailboxType mailboxType)
        {
            switch (mailboxType)
            {
                case ConvertMailboxType.ShareHosted:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHOP_CONVTO_SHRHOSTED;
                case ConvertMailboxType.AdaptReady:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHOP_CONVTO_ADAPTREADY;
                case ConvertMailboxType.Linked:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHOP_CONVTO_LINKED;
                case ConvertMailboxType.Equipment:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHOP_CONVTO_EQUIPMENT;
                default:
                    return null;
            }
        }
    }
}
