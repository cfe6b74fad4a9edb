/*
 * Picks the client's locale and the matching localized client strings for initial-data responses.
 * GetLocaleResponse builds the locale info through CreateLocalInfo. When the client's hash equals
 * the current client resources hash, it also attaches a private, year-long, immutable cache
 * header. CreateLocalInfo tries the preferred language first, then the Accept-Language entries
 * ordered by quality, and returns the first culture whose language the resource provider has.
 * Failing that, it falls back to the first culture that parsed, or else to the current culture.
 * The three services are required init properties and must be set when the handler is created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Localization.Api;
using Daldalio.Adaxes.Web.Core.Localization.Dto;

namespace Daldalio.Adaxes.Web.Core.Common.Api
{
    public abstract class InitialDataRequestsHandlerBase
    {
        public required IResourceProvider Resources { get; init; }

        public required IEmbeddedTranslationProvider EmbeddedTranslations { get; init; }

        public required ICryptoManager CryptoManager { get; init; }


        protected CachedValueDto<ClientLocaleInfoDto> GetLocaleResponse(GetInitialDataLocaleRequest request, IReadOnlyList<UsedClientStringGroup> usedGroups)
        {
            ExceptionHelper.ThrowIfNull(request, "request");
            ExceptionHelper.ThrowIfNull(usedGroups, "usedGroups");

            var result = new CachedValueDto<ClientLocaleInfoDto>
            {
                Value = CreateLocalInfo(Resources, request.PreferredLanguage, request.AcceptLanguage, usedGroups),
            };

            // The cache header is added only when the client sent a hash and it equals the current
            // resources hash, so a client holding older strings never gets a response marked
            // immutable.
            if (!string.IsNullOrEmpty(request.Hash) &&
                request.Hash == HashToString(Resources.ClientResourcesHash))
            {
                result.CacheControl = CreateCacheControl();
            }

            return result;
        }

        /// <summary>
        /// Reinterprets the signed hash as unsigned so that negative values print without a minus
        /// sign; for example, -1 becomes 18446744073709551615.
        /// </summary>
        protected static string HashToString(long value)
        {
            return unchecked((ulong)value).ToString(CultureInfo.InvariantCulture);
        }

        protected static CacheControlHeaderValue CreateCacheControl()
        {
            return new CacheControlHeaderValue
            {
                Private = true,
                MaxAge = TimeSpan.FromDays(365),
                Extensions = { new NameValueHeaderValue("immutable") },
            };
        }

        /// <summary>
        /// The strings returned are limited to the groups in usedGroups, in the language code
        /// chosen by the generic overload.
        /// </summary>
        protected static ClientLocaleInfoDto CreateLocalInfo(IResourceProvider resources, string preferredLanguage, string acceptLanguage, IReadOnlyList<UsedClientStringGroup> usedGroups)
        {
            ExceptionHelper.ThrowIfNull(resources, "resources");
            ExceptionHelper.ThrowIfNull(usedGroups, "usedGroups");

            return CreateLocalInfo(resources, preferredLanguage, acceptLanguage,
                                   (culture, lang) => new ClientLocaleInfoDto(culture, resources.GetClientStrings(lang, usedGroups)));
        }

        protected static T CreateLocalInfo<T>(IResourceProvider resources, string preferredLanguage, string acceptLanguage, Func<CultureInfo, string, T> factory)
        {
            ExceptionHelper.ThrowIfNull(resources, "resources");

            // Holds the first culture that parsed, even if no resources exist for it, so the final
            // fallback can still follow the client's choice of culture.
            CultureInfo firstCulture = null;

            if (!string.IsNullOrEmpty(preferredLanguage))
            {
                try
                {
                    CultureInfo culture = CultureInfo.CreateSpecificCulture(preferredLanguage);
                    firstCulture = culture;
                    if (resources.IsLanguageForCultureAvailable(culture))
                    {
                        // The language code is the culture's two-letter name; for example, a
                        // preferred language of "de" becomes the specific culture de-DE and the
                        // code "de".
                        return factory(culture, culture.TwoLetterISOLanguageName);
                    }
                }
                catch (CultureNotFoundException)
                {
                    // Falling back to the default logic below
                }
            }

            if (!string.IsNullOrEmpty(acceptLanguage))
            {
                // The whole header value, such as "fr-CH, fr;q=0.9, en;q=0.8", is parsed into
                // entries; if it fails to parse, the header is ignored.
                if (StringWithQualityHeaderValue.TryParseList(new[] { acceptLanguage }, out IList<StringWithQualityHeaderValue> values))
                {
                    StringWithQualityHeaderValue[] enumValues = values.ToArray();
                    // Entries are ordered by quality, highest first, and an entry without q counts
                    // as 1.
                    Array.Sort(enumValues, CompareByQuality);

                    foreach (StringWithQualityHeaderValue value in enumValues)
                    {
                        try
                        {
                            CultureInfo culture = CultureInfo.CreateSpecificCulture(value.Value.Value);
                            if (firstCulture == null)
                            {
                                firstCulture = culture;
                            }

                            if (resources.IsLanguageForCultureAvailable(culture))
                            {
                                return factory(culture, culture.TwoLetterISOLanguageName);
                            }
                        }
                        catch (CultureNotFoundException)
                        {
                            // Falling back to the default logic below
                        }
                    }
                }
            }

            // With exactly one available language, strings always use that language whatever
            // culture is chosen; with several or none, the culture's own two-letter code is used.
            LanguageInfo[] availableLanguages = resources.GetAvailableLanguages();
            string defaultLanguage = null;
            if (availableLanguages.Length == 1)
            {
                defaultLanguage = availableLanguages[0].Name;
            }

            // The first parsed culture takes priority over the server's current culture, even
            // though no resources matched it.
            if (firstCulture != null)
            {
                return factory(firstCulture, defaultLanguage ?? firstCulture.TwoLetterISOLanguageName);
            }

            return factory(CultureInfo.CurrentCulture, defaultLanguage ?? CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Compares y against x so the sort runs in descending order: q=1 comes before q=0.5.
        /// </summary>
        private static int CompareByQuality(StringWithQualityHeaderValue x, StringWithQualityHeaderValue y)
        {
            double valueX = x.Quality ?? 1;
            double valueY = y.Quality ?? 1;

            return valueY.CompareTo(valueX);
        }
    }
}
