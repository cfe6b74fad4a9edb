/*
 * Maps a mailbox conversion target to the matching Exchange operation value and asks an aggregate
 * of allowed operations whether that operation may run. CanConvertMailbox calls
 * ToExchangeOperation first and only queries the aggregate when a mapping exists.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    internal static class AllowedOperationsExtensions
    {
        public static bool CanConvertMailbox(this IAggregateAllowedOperations instance, ConvertMailboxType mailboxType)
        {
            ADM_EXCHANGEOPS_ENUM? exchangeOperation = ToExchangeOperation(mailboxType);
            // A target outside the four mapped cases gets the answer "not allowed" instead of an
            // exception.
            if (!exchangeOperation.HasValue)
            {
                return false;
            }

            return instance.CanExchangeOperationBeExecuted(exchangeOperation.Value);
        }

        public static ADM_EXCHANGEOPS_ENUM? ToExchangeOperation(ConvertMailboxType mailboxType)
        {
            switch (mailboxType)
            {
                case ConvertMailboxType.Regular:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX;
                case ConvertMailboxType.Shared:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX;
                case ConvertMailboxType.Room:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX;
                case ConvertMailboxType.Equipment:
                    return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX;
                default:
                    // Null signals "no Exchange operation for this target", which
                    // CanConvertMailbox turns into false.
                    return null;
            }
        }
    }
}
