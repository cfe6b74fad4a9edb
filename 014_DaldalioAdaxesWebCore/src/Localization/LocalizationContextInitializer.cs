/*
 * Holds a culture, a resolved TimeZoneInfo and a resource provider, and installs them as the
 * active localization context through SetCustomContext. The nested context reads every value
 * through its initializer. So the time zone is resolved once in the constructor and then shared by
 * every context that initializer creates. Date conversion treats Utc and Unspecified inputs as UTC
 * when converting to local time, and treats Unspecified and Local inputs as client wall-clock time
 * when converting to UTC.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization
{
    /// <summary>
    /// Класс, обеспечивает инициализацию настроек локализации <see cref="LocalizationContext"/>.
    /// </summary>
    public class LocalizationContextInitializer : ILocalizationContextInitializer
    {
        public LocalizationContextInitializer(
            ClientTimeZoneInfo timeZoneInfo, CultureInfo cultureInfo,
            ITimeZoneInfoProvider timeZoneInfoProvider, IResourceProvider resourceProvider)
        {
            if (cultureInfo == null)
            {
                throw new ArgumentNullException("cultureInfo");
            }
            if (timeZoneInfoProvider == null)
            {
                throw new ArgumentNullException("timeZoneInfoProvider");
            }
            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }

            // The client zone argument is not null-checked; it goes to the provider, and a null
            // result falls back to UTC.
            this.timeZoneInfo = timeZoneInfoProvider.GetTimeZoneInfo(timeZoneInfo) ?? TimeZoneInfo.Utc;
            this.cultureInfo = cultureInfo;
            this.resourceProvider = resourceProvider;
        }

        public IDisposable SetCustomContext()
        {
            // Returns whatever LocalizationContext.SetCustom returns for a new context bound to
            // this initializer's values.
            return LocalizationContext.SetCustom(new CustomLocalizationContext(this));
        }

        private class CustomLocalizationContext : LocalizationContext
        {
            public CustomLocalizationContext(LocalizationContextInitializer initializer)
            {
                this.initializer = initializer;
            }

            public override CultureInfo CultureInfo
            {
                get { return initializer.cultureInfo; }
            }

            public override TimeZoneInfo TimeZone
            {
                get { return initializer.timeZoneInfo; }
            }

            public override DateTime ConvertToLocalDateTime(DateTime utcValue)
            {
                // A Local value is assumed to be converted already; Utc and Unspecified values are
                // both treated as UTC.
                return utcValue.Kind == DateTimeKind.Local
                    ? utcValue
                    : TimeZoneInfo.ConvertTimeFromUtc(utcValue, TimeZone);
            }

            public override DateTime ConverToUtcDateTime(DateTime localTime)
            {
                if (localTime.Kind == DateTimeKind.Utc)
                {
                    return localTime;
                }

                if (localTime.Kind == DateTimeKind.Local)
                {
                    // TimeZoneInfo.ConvertTimeToUtc throws for a Local kind unless the zone is the
                    // machine's local zone. Relabelling keeps the wall-clock value, so 10:00 in a
                    // UTC+2 client zone becomes 08:00 UTC.
                    localTime = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
                }

                return TimeZoneInfo.ConvertTimeToUtc(localTime, TimeZone);
            }

            public override string GetString(InjectableResourceId resourceId)
            {
                const string injectableResourcesPrefix = "AdsiInjectable.";

                // The key is "AdsiInjectable." followed by the text form of resourceId, and it is
                // looked up in the initializer's culture.
                string resourceKey = injectableResourcesPrefix + resourceId.ToString();
                return initializer.resourceProvider.GetString(resourceKey, initializer.cultureInfo);
            }

            private readonly LocalizationContextInitializer initializer;
        }

        private readonly TimeZoneInfo timeZoneInfo;
        private readonly CultureInfo cultureInfo;
        private readonly IResourceProvider resourceProvider;
    }
}
