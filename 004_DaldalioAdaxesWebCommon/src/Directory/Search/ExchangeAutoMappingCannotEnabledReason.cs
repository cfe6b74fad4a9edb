/*
 * Lists reasons why Exchange auto-mapping cannot be enabled; None is 0 and so is the default.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public enum ExchangeAutoMappingCannotEnabledReason
    {
        None,
        GroupType,
        NotMailboxEnabled
    }
}
