/*
 * Names two resource mailbox kinds numbered from one, leaving zero unnamed.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    public enum ResourceMailboxType
    {
        Room = 1,
        Equipment = 2,
    }
}
