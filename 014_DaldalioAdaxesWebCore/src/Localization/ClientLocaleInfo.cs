/*
 * Chooses the culture and client string resources for a request from its Accept-Language header.
 * Create tries the header's languages in descending quality order and returns at the first culture
 * for which resources exist. It remembers the first culture it could create as a fallback. If no
 * culture has resources, it uses that fallback, or the server's current culture when nothing
 * parsed. In that case the strings come from the sole available language when exactly one exists.
 * The constructor converts the culture's short date and time patterns into a JavaScript-like
 * format once, so the properties only return stored values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization
{
    public class ClientLocaleInfo
    {
        private readonly string cultureName;
        private readonly string languageName;
        private readonly string shortDatePattern;
        private readonly string shortTimePattern;
        private readonly IDictionary<string, string> resources;

        public ClientLocaleInfo(CultureInfo cultureInfo, IDictionary<string, string> resources)
        {
            ExceptionHelper.ThrowIfNull(cultureInfo, nameof(cultureInfo));
            ExceptionHelper.ThrowIfNull(resources, nameof(resources));

            cultureName = cultureInfo.Name;
            languageName = cultureInfo.TwoLetterISOLanguageName;
            // The patterns are converted here, so ShortDatePattern and ShortTimePattern already
            // hold the JavaScript-like form.
            shortDatePattern = ConvertFormatToJSLike(cultureInfo.DateTimeFormat.ShortDatePattern);
            shortTimePattern = ConvertFormatToJSLike(cultureInfo.DateTimeFormat.ShortTimePattern);
            this.resources = resources;
        }

        public string CultureName
        {
            get { return cultureName; }
        }

        public string LanguageName
        {
            get { return languageName; }
        }

        public string ShortDatePattern
        {
            get { return shortDatePattern; }
        }
        public string ShortTimePattern
        {
            get { return shortTimePattern; }
        }

        public IDictionary<string, string> Resources
        {
            get { return resources; }
        }

        public static ClientLocaleInfo Create(HttpRequest request, IResourceProvider resourceProvider, Func<ResourceItemDto, bool> resourceFilter)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            ExceptionHelper.ThrowIfNull(resourceProvider, nameof(resourceProvider));

            var acceptLanguageHeader = request.GetTypedHeaders().AcceptLanguage;
            var acceptedLanguages = acceptLanguageHeader.ToArray();
            // Sorting puts the highest quality first. Array.Sort is not stable, so entries with
            // equal quality may not keep their header order.
            Array.Sort(acceptedLanguages, CompareByQuality);
            CultureInfo editorCulture = null;
            foreach (var acceptLanguage in acceptedLanguages)
            {
                try
                {
                    var languageValue = acceptLanguage.Value;
                    // CreateSpecificCulture turns a neutral tag such as en into a specific
                    // culture. An unknown tag throws CultureNotFoundException, which the empty
                    // catch below swallows, so that entry is simply skipped.
                    var culture = CultureInfo.CreateSpecificCulture(languageValue.Value);
                    // Only the first culture that parses becomes the fallback, even if no
                    // resources exist for it.
                    if (editorCulture is null)
                    {
                        editorCulture = culture;
                    }

                    if (resourceProvider.IsLanguageForCultureAvailable(culture))
                    {
                        var localeInfo = new ClientLocaleInfo(culture,
                            resourceProvider.GetClientStrings(culture.TwoLetterISOLanguageName, resourceFilter));

                        return localeInfo;
                    }
                }
                catch (CultureNotFoundException)
                {
                }
            }
            // This point is reached only when no accepted culture has resources. If exactly one
            // language is available, its name is used for the strings regardless of the culture
            // chosen.
            var availableLanguages = resourceProvider.GetAvailableLanguages();
            string language = null;
            if (availableLanguages.Length == 1)
            {
                language = availableLanguages[0].Name;
            }
            // The formatting culture comes from the header. The strings use the sole available
            // language, or else the culture's two-letter language.
            if (editorCulture != null)
            {
                return new ClientLocaleInfo(editorCulture,
                    resourceProvider.GetClientStrings(language ?? editorCulture.TwoLetterISOLanguageName, resourceFilter));
            }
            // No header entry produced a culture, which includes an empty header, so the server's
            // current culture is used for both formatting and the string lookup.
            return new ClientLocaleInfo(CultureInfo.CurrentCulture, 
                resourceProvider.GetClientStrings(language ?? CultureInfo.CurrentCulture.TwoLetterISOLanguageName, resourceFilter));
        }

        /// <summary>
        /// All keys not specified in the dictionary will remain unchanged
        /// </summary>
        static readonly Dictionary<string, string> NetToJSFormatMapping = new Dictionary<string, string>(StringComparer.Ordinal)
                                                                   {
                                                                       { "dddd", "EEEE" },
                                                                       { "ddd", "EEE" },
                                                                       { "fff", "sss" },
                                                                       { "gg", "GG" },
                                                                       { "g", "G" },
                                                                       { "tt", "a" },
                                                                   };

        /// <summary>
        /// Compares y against x, so higher quality sorts first. A missing quality counts as 1.0.
        /// For example, "de;q=0.8, en" puts en (1.0) before de (0.8).
        /// </summary>
        private static int CompareByQuality(Microsoft.Net.Http.Headers.StringWithQualityHeaderValue x, Microsoft.Net.Http.Headers.StringWithQualityHeaderValue y)
        {
            var yq = y.Quality ?? 1.0;
            return yq.CompareTo(x.Quality ?? 1.0);
        }

        /// <summary>
        /// Splits the pattern into runs of one repeated character and looks up each whole run in
        /// NetToJSFormatMapping, copying unmapped runs unchanged. For example, "dddd h:mm tt"
        /// splits into dddd, space, h, colon, mm, space and tt, and becomes "EEEE h:mm a". Quoted
        /// literals get no special handling. netFormat must not be null.
        /// </summary>
        private static string ConvertFormatToJSLike(string netFormat)
        {
            var sb = new StringBuilder(netFormat.Length + 1);
            for (int i = 0; i < netFormat.Length; i++)
            {
                var ch = netFormat[i];
                // The lookup uses the whole run. So dd stays dd, ddd becomes EEE, and a run of
                // five d's matches nothing and is copied as it is.
                var formatSym = new StringBuilder(4);
                formatSym.Append(ch);

                // Stopping one index before the end keeps i + 1 in range. Each repeated character
                // advances i, and the for loop's i++ then moves to the next run.
                while (i < netFormat.Length - 1)
                {
                    var ch1 = netFormat[i + 1];
                    if (ch1 != ch)
                        break;
                    formatSym.Append(ch1);
                    i++;
                }

                string converted;
                var sym = formatSym.ToString();
                if (NetToJSFormatMapping.TryGetValue(sym, out converted))
                    sb.Append(converted);
                else
                    sb.Append(sym);
            }

            return sb.ToString();
        }
    }
}
