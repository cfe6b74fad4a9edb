/*
 * Lists mailbox kinds with explicit numbers, so reordering is harmless; None is 0 and therefore
 * the default value.
 */
using System.Diagnostics.CodeAnalysis;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
 [SuppressMessage("Microsoft.Naming", "CA1712:DoNotPrefixEnumValuesWithTypeName")]
 public enum ExchangeMailboxType
    {
        None = 0,
        User = 1,
        Shared = 2,
        Linked = 3,
        Room = 4,
        Equipment = 5,
        PublicFolder = 6,
        System = 7,
    }
}
