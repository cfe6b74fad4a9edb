/*
 * Calendar permission levels from None upward, taking implicit values 0 to 6, with Custom pinned
 * apart at 100.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public enum ExchangeCalendarRight
    {
        None,

        AvailabilityOnly,
        LimitedDetails,

        Reviewer,
        Editor,

        Delegate,
        DelegateAndPrivateEvents,

        Custom = 100
    }
}
