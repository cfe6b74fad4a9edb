/*
 * Which Exchange property an edit filter targets: general properties, or one of the trustee or
 * moderator lists.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters;

public enum EditExchangePropertyFilterType
{
    General,
    SendOnBehalfOfTrustees,
    GroupModerators,
    SendAsFullAccessTrustees,
    CalendarPermissionsTrustees
}
