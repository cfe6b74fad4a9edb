/*
 * Reasons automapping does not apply; values start at 1, so a default value of 0 matches no
 * member.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public enum ExchangeNoAutomappingReason
    {
        ObjectTypeGroup = 1,
        NotUserMailbox = 2,
    }
}
