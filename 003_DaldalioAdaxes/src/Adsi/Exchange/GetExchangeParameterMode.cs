/*
 * COM-visible enum choosing which Exchange parameters a fetch loads: All (0), Initial (1), or one
 * single group from 2 to 7.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [ComVisible( true )]
    public enum GetExchangeParameterMode
    {
        All                      = 0,
        Initial                  = 1,
        SendAsOnly               = 2,
        MailboxUsageOnly         = 3,
        MailboxRightsOnly        = 4,
        CalendarSettingsOnly     = 5,
        AutoRelpyOnly            = 6,
        CalendarPermissionsOnly  = 7,
    }
}
