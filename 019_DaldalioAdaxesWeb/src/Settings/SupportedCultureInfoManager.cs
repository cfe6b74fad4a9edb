/*
 * Builds, once per process, the list of UI cultures offered by the site. en-US is always included
 * and listed first; de-DE and fr-FR are added only when a satellite resource assembly exists for
 * them or for their parent culture. The list is built in the private constructor and exposed
 * through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Daldalio.Adaxes.Web.Settings
{
    /// <summary>
    /// Manages a list of supported cultures.
    /// </summary>
    internal class SupportedCultureInfoManager
    {
        private SupportedCultureInfoManager()
        {
            supportedSultures = LoadSupportedCultures();
        }

        private static SupportedCultureInfoManager instance;

        /// <summary>
        /// Gets the instance of a <see cref="SupportedCultureInfoManager"/>
        /// </summary>
        public static SupportedCultureInfoManager Instance
        {
            get
            {
                // If two threads race here, both may construct a manager and load cultures, but
                // CompareExchange stores only the first one. Every caller therefore gets the same
                // instance.
                if (instance == null)
                    Interlocked.CompareExchange(ref instance, new SupportedCultureInfoManager(), null);
                return instance;
            }
        }

        private ReadOnlyCollection<CultureInfo> supportedSultures;

        /// <summary>
        /// Gets the supported cultures.
        /// </summary>
        public ReadOnlyCollection<CultureInfo> SupportedSultures
        {
            get { return supportedSultures; }
        }

        private static ReadOnlyCollection<CultureInfo> LoadSupportedCultures()
        {
            List<CultureInfo> cultures = new List<CultureInfo>();

            cultures.Add(CultureInfo.CreateSpecificCulture("en-US"));

            CultureInfo german = CultureInfo.CreateSpecificCulture("de-DE");
            if (DoesCultureResourcesExist(german))
                cultures.Add(german);

            CultureInfo french = CultureInfo.CreateSpecificCulture("fr-FR");
            if (DoesCultureResourcesExist(french))
                cultures.Add(french);

            return cultures.AsReadOnly();
        }

        private static bool DoesCultureResourcesExist(CultureInfo cultureInfo)
        {
            // en-US needs no satellite lookup; it is accepted directly.
            if (cultureInfo.Name == "en-US")
                return true;

            // Only FileNotFoundException counts as "no resources". Any other load error propagates
            // to the caller of Instance.
            try
            {
                Assembly.GetExecutingAssembly().GetSatelliteAssembly(cultureInfo);
                return true;
            }
            catch (FileNotFoundException)
            {
            }

            // Falls back to the parent culture, e.g. "de" for de-DE. The empty parent name of the
            // invariant culture ends the search.
            if (!String.IsNullOrEmpty(cultureInfo.Parent.Name))
            {
                try
                {
                    Assembly.GetExecutingAssembly().GetSatelliteAssembly(cultureInfo.Parent);
                    return true;
                }
                catch (FileNotFoundException)
                {
                }
            }
            return false;
        }
    }
}
