/*
 * Internal status codes: S_OK is 0, and the two invalid search-preference codes are 1 and 2.
 */
namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
    internal enum ADS_STATUSENUM
    {
        ADS_STATUS_S_OK,
        ADS_STATUS_INVALID_SEARCHPREF,
        ADS_STATUS_INVALID_SEARCHPREFVALUE,
    };
}
