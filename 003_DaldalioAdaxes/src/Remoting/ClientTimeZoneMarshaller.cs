/*
 * Holds a per-async-flow client time zone that the remoting sink attaches to outgoing calls when
 * set; SetClientTimeZone returns the previous value so callers can restore it.
 */
using System;
using System.Threading;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// Describes local client time zone.
    /// </summary>
    internal sealed class ClientTimeZoneMarshaller
    {
        public static TimeZoneInfo SetClientTimeZone(TimeZoneInfo value)
        {
            TimeZoneInfo prevValue = ClientTimeZoneMarshaller.valueHolder.Value;
            ClientTimeZoneMarshaller.valueHolder.Value = value;
            return prevValue;
        }

        public static TimeZoneInfo GetClientTimeZone()
        {
            return ClientTimeZoneMarshaller.valueHolder.Value;
        }

        private static readonly AsyncLocal<TimeZoneInfo> valueHolder = new AsyncLocal<TimeZoneInfo>();
    }
}
