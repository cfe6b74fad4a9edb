/*
 * Lists five filter kinds for editing Exchange properties; General is 0 and so is the type's
 * default value.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public enum EditExchangePropertyFilterType
    {
        General,
        SendOnBehalfOfTrustees,
        GroupModerators,
        SendAsFullAccessTrustees,
        CalendarPermissionsTrustees
    }
}
