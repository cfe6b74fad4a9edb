using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// A context for client-side localization (when communicating with the service over
    /// AdsiClient).
    ///
    /// In compare to LocalLocalizationContext, this one is a bit more complicated as uses
    /// localization and time zone settings of the current thread that are substantially different
    /// from those of the service as well as context settings (to read information configured in
    /// Adaxes clients GUI).
    ///
    /// The context is read-only.
    /// </summary>
    public class ClientLocalizationContext : LocalizationContext
    {
        private readonly ClientContext clientContext;

        public ClientLocalizationContext(ClientContext clientContext)
        {
            this.clientContext = clientContext;
        }

        /// <summary>
        /// Client culture info is the one of the current thread.
        /// </summary>
        public override CultureInfo CultureInfo => CultureInfo.CurrentCulture;

        /// <summary>
        /// Client time zone is the one set by Adaxes client for the current thread.
        /// </summary>
        public override TimeZoneInfo TimeZone => clientContext?.TimeZone ?? TimeZoneInfo.Local;

        /// <summary>
        /// Obtain the localized version of the resource using the client's culture info.
        /// </summary>
        public override string GetString(InjectableResourceId resourceId)
        {
            return GetStringDefault(resourceId, CultureInfo);
        }

        /// <summary>
        /// Convert UTC date to the client time zone.
        /// </summary>
        public override DateTime ConvertToLocalDateTime(DateTime utcValue)
        {
            // Without a client time zone the conversion falls back to the server's local time.
            if (clientContext?.TimeZone == null)
            {
                return utcValue.ToLocalTime();
            }
            if (utcValue.Kind == DateTimeKind.Local)
            {
                // Local values are made UTC first, since ConvertTimeFromUtc rejects a Local kind.
                utcValue = utcValue.ToUniversalTime();
            }
            return TimeZoneInfo.ConvertTimeFromUtc(utcValue, clientContext.TimeZone);
        }

        /// <summary>
        /// Convert to UTC from client time zone.
        /// </summary>
        public override DateTime ConverToUtcDateTime(DateTime localTime)
        {
            if (clientContext?.TimeZone == null)
            {
                return localTime.ToUniversalTime();
            }
            if (localTime.Kind == DateTimeKind.Utc)
            {
                // Values already in UTC are returned as they are.
                return localTime;
            }
            try
            {
                return TimeZoneInfo.ConvertTimeToUtc(localTime, clientContext.TimeZone);
            }
            catch (ArgumentException)
            {
                // ConvertTimeToUtc rejects a Local kind that does not fit the target zone;
                // retrying as Unspecified reads the clock time as client time, so 10:00 Local
                // becomes 10:00 in the client zone.
                localTime = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
                return TimeZoneInfo.ConvertTimeToUtc(localTime, clientContext.TimeZone);
            }
        }
    }
}
