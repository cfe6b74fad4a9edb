/*
 * Keeps each user's UI settings per application in an in-memory container, registered as a single
 * instance for the whole process. SetSettings wraps the settings in an item that expires one
 * minute after it is stored. GetSettings looks the item up by the same key and returns null when
 * none is found. The base container is given a timer factory and a four-minute cleanup period.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    [ServiceRegistration(typeof(IAuthenticatedUserUISettingsCache), ServiceRegistrationScope.SingleInstance)]
    public class AuthenticatedUserUISettingsCache : TempItemContainer<AuthenticatedUserUISettingsCacheItem>, IAuthenticatedUserUISettingsCache
    {
        private static readonly TimeSpan CleanupPeriod = TimeSpan.FromMinutes(4);
        private static readonly TimeSpan ItemValidityPeriod = TimeSpan.FromMinutes(1);

        public AuthenticatedUserUISettingsCache(ITimerFactory timerFactory) : base(timerFactory, CleanupPeriod)
        {
        }

        public AuthenticatedUserUISettings GetSettings(Sid userSid, string applicationName)
        {
            if (userSid == null)
                throw new ArgumentNullException(nameof(userSid));

            ExceptionHelper.ThrowIfNullOrEmpty(applicationName, nameof(applicationName));

            // The key is the SID's string form, a colon, then the application name, so one user
            // has a separate entry for each application.
            string key = BuildItemKey(userSid, applicationName);
            AuthenticatedUserUISettingsCacheItem item;
            if (TryGet(key, out item))
            {
                return item.Settings;
            }
            return null;
        }

        public void SetSettings(Sid userSid, string applicationName, AuthenticatedUserUISettings settings)
        {
            if (userSid == null)
                throw new ArgumentNullException(nameof(userSid));

            ExceptionHelper.ThrowIfNullOrEmpty(applicationName, nameof(applicationName));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            string key = BuildItemKey(userSid, applicationName);
            // The expiry uses local DateTime.Now, matching the check in the item's IsExpired.
            var item = new AuthenticatedUserUISettingsCacheItem(DateTime.Now.Add(ItemValidityPeriod), key, settings);
            Set(item);
        }

        private static string BuildItemKey(Sid userSid, string applicationName)
        {
            return userSid + ":" + applicationName;
        }
    }
}
