using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    /// <summary>
    /// Supplies languages and localized strings, and picks a culture from the Accept-Language
    /// header.
    /// </summary>
    public interface IResourceProvider
    {
        /// <summary>
        /// Gets available languages. The IsSelected property is always false.
        /// </summary>
        /// <returns>Available languages</returns>
        LanguageInfo[] GetAvailableLanguages();

        /// <summary>
        /// Determines whether language for specified culture is available.
        /// </summary>
        /// <param name="cultureInfo">Culture unfo.</param>
        /// <returns>
        /// true if language for specified culture info is available;
        /// otherwise false.
        /// </returns>
        bool IsLanguageForCultureAvailable(CultureInfo cultureInfo);

        /// <summary>
        /// Determines preferred culture for specified languages which described
        /// in http accept-language header. If there are no culture in languages
        /// that matches any available culture, then default culture is returned.
        /// </summary>
        /// <param name="acceptLanguages">The languages which specified by http query.</param>
        /// <returns>Preferred culture info</returns>
        CultureInfo DeterminePreferredCulture(string[] acceptLanguages);

        /// <summary>
        /// Gets the localized string for specified resource key
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>Localized string for current culture</returns>
        /// <exception cref="System.ArgumentNullException">resourceKey</exception>
        string GetString(string resourceKey);

        /// <summary>
        /// Gets the localized string for specified resource key.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns>Localized string for specified culture</returns>
        /// <exception cref="System.ArgumentNullException">
        /// resourceKey;
        /// or
        /// cultureInfo
        /// </exception>
        string GetString(string resourceKey, CultureInfo cultureInfo);

        /// <summary>
        /// Gets the client strings.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        IDictionary<string, string> GetClientStrings(string language);
    }
}
