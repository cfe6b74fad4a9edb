/*
 * Builds a localization context from a client's time zone, a culture and a resource provider, and
 * installs it through LocalizationContext.SetCustom. The nested context reads the initializer's
 * fields each time, so its culture, zone and strings are those fixed in the constructor. Date
 * conversion treats the resolved zone as the client's local time, and resource lookups prefix the
 * resource id with a fixed namespace.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public class LocalizationContextInitializer : ILocalizationContextInitializer
    {
        private TimeZoneInfo timeZoneInfo;

        private CultureInfo cultureInfo;

        private IResourceProvider resourceProvider;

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

            // The client time zone may be null and is passed to the provider unchecked; when the
            // provider returns null, conversions fall back to UTC.
            this.timeZoneInfo = timeZoneInfoProvider.GetTimeZoneInfo(timeZoneInfo) ?? TimeZoneInfo.Utc;
            this.cultureInfo = cultureInfo;
            this.resourceProvider = resourceProvider;
        }

        public IDisposable SetCustomContext()
        {
            return LocalizationContext.SetCustom(new CustomLocalizationContext(this));
        }

        private class CustomLocalizationContext : LocalizationContext
        {
            private LocalizationContextInitializer initializer;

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
                if (utcValue.Kind == DateTimeKind.Local)
                {
                    // Already a local time.
                    return utcValue;
                }

                // Utc and Unspecified values both go through ConvertTimeFromUtc, which treats
                // Unspecified as UTC.
                return TimeZoneInfo.ConvertTimeFromUtc(utcValue, TimeZone);
            }

            public override DateTime ConverToUtcDateTime(DateTime localTime)
            {
                if (localTime.Kind == DateTimeKind.Utc)
                {
                    // Already in UTC.
                    return localTime;
                }

                // Relabelling a Local value as Unspecified makes ConvertTimeToUtc read its clock
                // time as TimeZone's time rather than the server's.
                if (localTime.Kind == DateTimeKind.Local)
                {
                    // The ConvertTimeToUtc() method doesn't accept a local DateTime value.
                    localTime = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
                }

                return TimeZoneInfo.ConvertTimeToUtc(localTime, TimeZone);
            }

            public override string GetString(InjectableResourceId resourceId)
            {
                // Example: an id whose ToString() gives Foo is looked up as AdsiInjectable.Foo in
                // the initializer's culture.
                string key = "AdsiInjectable." + resourceId.ToString();
                return initializer.resourceProvider.GetString(key, initializer.cultureInfo);
            }
        }
    }
}
