using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Localization
{
    /// <summary>
    /// Provides ability to get client time zone info encapsulated in <see cref="TimeZoneInfo" /> class.
    /// </summary>
    [ServiceRegistration(typeof(IClientTimeZone))]
    public class ClientTimeZone : IClientTimeZone
    {
        private readonly HttpRequestState requestState;
        private readonly ITimeZoneInfoProvider timeZoneProvider;

        public ClientTimeZone(HttpRequestState requestState, ITimeZoneInfoProvider timeZoneProvider)
        {
            this.requestState = requestState;
            this.timeZoneProvider = timeZoneProvider;
        }

        /// <summary>
        /// Returns actual client time zone information represented as <see cref="TimeZoneInfo" />
        /// </summary>
        /// <returns>Client time zone information</returns>
        public TimeZoneInfo Get()
        {
            // No time zone in the request state gives null rather than a server default, so
            // callers must handle a missing zone.
            if (requestState.TimeZoneInfo == null)
            {
                return null;
            }

            return timeZoneProvider.GetTimeZoneInfo(requestState.TimeZoneInfo);
        }
    }
}
