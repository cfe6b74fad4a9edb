/*
 * Maps client-supplied time zone data to a TimeZoneInfo.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public interface ITimeZoneInfoProvider
    {
        TimeZoneInfo GetTimeZoneInfo(ClientTimeZoneInfo clientInfo);
    }
}
