/*
 * Immutable cache entry that pairs a key and UI settings with the moment they stop being valid.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    public class AuthenticatedUserUISettingsCacheItem : ITempItemHolder
    {
        private readonly DateTime expirationTime;
        private readonly string key;
        private readonly AuthenticatedUserUISettings settings;

        /// <summary>
        /// The key must be non-empty and settings non-null. The expiration time is stored as given.
        /// </summary>
        public AuthenticatedUserUISettingsCacheItem(DateTime expirationTime, string key, AuthenticatedUserUISettings settings)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(key, nameof(key));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            this.expirationTime = expirationTime;
            this.key = key;
            this.settings = settings;
        }

        /// <summary>
        /// True once the current local time is past expirationTime, so expirationTime must be in
        /// local time too.
        /// </summary>
        public bool IsExpired => expirationTime < DateTime.Now;
        public string Key => key;
        public AuthenticatedUserUISettings Settings => settings;
    }
}
