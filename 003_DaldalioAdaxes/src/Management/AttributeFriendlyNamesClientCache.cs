using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
    using Daldalio.Adaxes.Adsi;

    /// <summary>
    /// Caches friendly names per three-letter language, reloading all languages when the service's
    /// change number moves.
    /// </summary>
    public class AttributeFriendlyNamesClientCache : IAttributeFriendlyNamesCache
    {
        private const string defaultLanguage = "eng";

        private readonly IAdaxesService adaxesService;
        private readonly TimeSpan cacheCheckMinInterval;

        private IAttributeFriendlyNamesProvider provider;

        private readonly object syncRoot = new object();
        /// <summary>
        /// Starts at 0, so the first check with any other value clears the cache.
        /// </summary>
        private long lastUsnChanged;
        private readonly Dictionary<string, Dictionary<string, AttributeInfo>> namesMap;
        private DateTime cacheLastCheckTime;

        /// <summary>
        /// Create a new instance of <see cref="AttributeFriendlyNamesClientCache"/> using Adaxes service
        /// to obtain attribute friendly names from.
        /// </summary>
        /// <param name="service">Instance of the Adaxes service to get the friendly names from.</param>
        public AttributeFriendlyNamesClientCache(IAdmService service, TimeSpan? cacheCheckMinInterval = null)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.adaxesService = (IAdaxesService)service;
            this.namesMap = new Dictionary<string, Dictionary<string, AttributeInfo>>(StringComparer.OrdinalIgnoreCase);
            // With the default 5 seconds, lookups within 5 seconds of the last check skip the
            // remote change-number query.
            this.cacheCheckMinInterval = cacheCheckMinInterval ?? TimeSpan.FromSeconds(5);
            // Starts the interval at construction, so the first lookup does not query the change
            // number immediately.
            this.cacheLastCheckTime = DateTime.Now;
        }

        /// <summary>
        /// Gets the USN of the attribute friendly names obtained at the last check.
        /// </summary>
        public long LastUsnChanged
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.lastUsnChanged;
                }
            }
        }

        /// <summary>
        /// Ensures that cached data are in sync with the current state of the attribute friendly names on the service.
        /// <para>If data are out of sync, cache is reset and the first attempt to get data for a certain language
        /// will inevitably cause reloading of data.</para>
        /// </summary>
        public void EnsureCacheIsUpToDate()
        {
            lock (this.syncRoot)
            {
                var usn = FetchUsnChangedUnsafe();
                if (this.lastUsnChanged != usn)
                {
                    this.namesMap.Clear();
                    this.lastUsnChanged = usn;
                }
            }
        }

        /// <summary>
        /// Gets an attribute friendly name for a given language.
        /// </summary>
        /// <param name="attrName">Attribute LDAP name.</param>
        /// <param name="objectType">Object type to apply an object class specific friendly name, if any.</param>
        /// <param name="cultureInfo">Culture info representing the language of the friendly name. If not specified,
        /// <see cref="CultureInfo.CurrentCulture">current culture</see> is used.</param>
        /// <returns>Attribute friendly name or null if it could not be found for the specified language.</returns>
        public string GetFriendlyName(string attrName, string objectType, CultureInfo cultureInfo = null)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(attrName, "attrName");

            // May return a map for the fallback language when the requested one has no names, or
            // null when neither has any.
            var map = GetLanguageMap(cultureInfo);
            AttributeInfo info;
            if (map != null && map.TryGetValue(attrName, out info))
            {
                return info.GetName(objectType);
            }

            return null;
        }

        /// <summary>
        /// Gets all object class specific names, if any, for the attribute in the given language.
        /// <para>Returned dictionary contains any number of object class names (that can include wild-cards)
        /// and corresponding specific attribute names. Note, returned dictionary is not ordered in any way.</para>
        /// </summary>
        /// <param name="attrName">Attribute LDAP name.</param>
        /// <param name="cultureInfo">Culture info that represents the language of the friendly name. If not specified, 
        /// <see cref="CultureInfo.CurrentCulture">current culture</see> is used.</param>
        /// <returns>Dictionary of <c>object class name/attribute name</c> pairs.</returns>
        public IReadOnlyDictionary<string, string> GetTypeSpecificFriendlyNames(string attrName, CultureInfo cultureInfo = null)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(attrName, "attrName");

            var map = GetLanguageMap(cultureInfo);
            AttributeInfo info;
            if (map != null && map.TryGetValue(attrName, out info))
            {
                return info.GetTypeSpecificNames();
            }

            return null;
        }

        private Dictionary<string, AttributeInfo> GetLanguageMap(CultureInfo cultureInfo)
        {
            // For example, German cultures give "deu"; the invariant culture gives "ivl".
            var language = (cultureInfo ?? CultureInfo.CurrentCulture).ThreeLetterISOLanguageName;

            return GetLanguageMap(language);
        }

        private Dictionary<string, AttributeInfo> GetLanguageMap(string language)
        {
            lock (this.syncRoot)
            {
                var now = DateTime.Now;
                Dictionary<string, AttributeInfo> map;

                // If the previous check was done long ago, we'll check usn
                if ((this.cacheLastCheckTime + this.cacheCheckMinInterval) < now)
                {
                    var usn = FetchUsnChangedUnsafe();
                    if (this.lastUsnChanged != usn)
                    {
                        this.lastUsnChanged = usn;
                        this.namesMap.Clear();
                    }

                    // Set after the query, so a slow remote call still delays the next check by
                    // the full interval.
                    this.cacheLastCheckTime = DateTime.Now;
                }

                // Now if required language is already loaded we return respective map
                if (!this.namesMap.TryGetValue(language, out map))
                {
                    // We didn't, so we'll load it with fallback to default language...
                    map = LoadLanguageMap(language);
                    // A null map is cached too, so an empty language is not reloaded until the
                    // change number moves.
                    this.namesMap.Add(language, map);
                }

                if (map != null)
                {
                    // ...and return the requested map if we have loaded it...
                    return map;
                }

                // ... othervise we check whether fallback language is loaded...
                if (!this.namesMap.TryGetValue(defaultLanguage, out map))
                {
                    // ...and if not, we load and cache it...
                    map = LoadLanguageMap(defaultLanguage);
                    this.namesMap.Add(defaultLanguage, map);
                }

                // ...and return this fall back map
                return map;
            }
        }

        private Dictionary<string, AttributeInfo> LoadLanguageMap(string language)
        {
            var dbValues = FetchFriendlyNamesUnsafe(language);
            // Null marks a language with no names, which sends callers to the fallback language.
            if (dbValues == null || dbValues.Length == 0)
            {
                return null;
            }

            var map = new Dictionary<string, AttributeInfo>(dbValues.Length, StringComparer.OrdinalIgnoreCase);

            foreach (var dbValue in dbValues)
            {
                // The first entry for an attribute wins, case-insensitively; later duplicates are
                // ignored.
                if (!map.ContainsKey(dbValue.AttributeName))
                {
                    var item = new AttributeInfo(dbValue);
                    map.Add(dbValue.AttributeName, item);
                }
            }

            return map;
        }

        /// <summary>
        /// Caller must hold syncRoot. One reconnect is tried when the remote object is gone; a
        /// second failure propagates.
        /// </summary>
        private long FetchUsnChangedUnsafe()
        {
            var provider = GetProviderUnsafe();

            try
            {
                return provider.GetUsnChanged();
            }
            catch (RemoteObjectUnavailableException)
            {
                // Clearing the provider forces a fresh remote object to be activated.
                this.provider = null;
                provider = GetProviderUnsafe();

                return provider.GetUsnChanged();
            }
        }

        private IAdmAttributeFriendlyNames[] FetchFriendlyNamesUnsafe(string language)
        {
            var provider = GetProviderUnsafe();

            try
            {
                return provider.GetFriendlyNames(language);
            }
            catch (RemoteObjectUnavailableException)
            {
                this.provider = null;
                provider = GetProviderUnsafe();

                return provider.GetFriendlyNames(language);
            }
        }

        /// <summary>
        /// Caller must hold syncRoot; the provider is created lazily and reused until a failed call
        /// clears it.
        /// </summary>
        private IAttributeFriendlyNamesProvider GetProviderUnsafe()
        {
            if (this.provider == null)
            {
                var poh = (IRemoteObjectProvider<IAttributeFriendlyNamesProvider>)this.adaxesService.ActivateRemoteObject(typeof(IRemoteObjectProvider<IAttributeFriendlyNamesProvider>), "AttributeFriendlyNamesProvider.rem");
                this.provider = poh.GetInstance();
            }

            return this.provider;
        }

        private readonly struct AttributeInfo
        {
            private readonly string defaultName;
            private readonly ReadOnlyDictionary<string, string> specificNames;

            public AttributeInfo(IAdmAttributeFriendlyNames source)
            {
                this.defaultName = source.GenericFriendlyName;
                var typeSpecific = source.TypeSpecificFriendlyNames;
                // Null or empty type-specific lists leave specificNames null, which
                // GetTypeSpecificNames passes on to callers.
                if (typeSpecific != null && typeSpecific.Length != 0)
                {
                    var dict = new Dictionary<string, string>(typeSpecific.Length, StringComparer.OrdinalIgnoreCase);
                    foreach (var item in typeSpecific)
                    {
                        // Object types match case-insensitively, and the first name for a type
                        // wins.
                        if (!dict.ContainsKey(item.ObjectType))
                        {
                            dict.Add(item.ObjectType, item.FriendlyName);
                        }
                    }

                    this.specificNames = new ReadOnlyDictionary<string, string>(dict);
                }
                else
                {
                    this.specificNames = null;
                }
            }

            public string GetName(string objectType)
            {
                string specificName;
                // An exact key match only; masks in object type keys are not expanded here.
                if (!string.IsNullOrEmpty(objectType) && this.specificNames != null && this.specificNames.TryGetValue(objectType, out specificName))
                {
                    return specificName;
                }

                return this.defaultName;
            }

            public IReadOnlyDictionary<string, string> GetTypeSpecificNames()
            {
                return this.specificNames;
            }
        }
    }
}
