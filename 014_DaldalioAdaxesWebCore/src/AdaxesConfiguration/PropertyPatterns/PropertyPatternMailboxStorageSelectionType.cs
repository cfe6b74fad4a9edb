/*
 * Ways of choosing a mailbox storage database for a property pattern.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns
{
    public enum PropertyPatternMailboxStorageSelectionType
    {
        None,
        RoundRobin,
        LeastMailboxNumber
    }
}
