using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Resolves a country as a user or a directory gives it (the "co" display name in English,
    /// in the country's own language or in the current UI language, a three-letter ISO name or
    /// the two-letter ISO name itself) to the two-letter ISO name that the "c" attribute holds.
    /// Only countries that <see cref="CountryCodeMap"/> knows are resolved.
    /// </summary>
    public sealed class CountryNameResolver
    {
        private static readonly Lazy<CountryNameResolver> instance = new Lazy<CountryNameResolver>(() => new CountryNameResolver());

        private readonly Dictionary<string, string> namesToIsoNames;

        private volatile bool resourcesMissing;

        private CountryNameResolver()
        {
            namesToIsoNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string isoName in CountryCodeMap.Instance.IsoNames)
            {
                string upperIsoName = isoName.ToUpperInvariant();
                AddName(upperIsoName, upperIsoName);
                AddName(GetResourceName(upperIsoName, CultureInfo.InvariantCulture), upperIsoName);

                RegionInfo region;
                try
                {
                    region = new RegionInfo(upperIsoName);
                }
                catch (ArgumentException)
                {
                    // The platform knows no region of that name (or runs without culture data).
                    continue;
                }

                AddName(region.EnglishName, upperIsoName);
                AddName(region.NativeName, upperIsoName);
                AddName(region.DisplayName, upperIsoName);
                AddName(region.ThreeLetterISORegionName, upperIsoName);
            }
        }

        public static CountryNameResolver Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Gets the two-letter ISO name of the country; false, with a null name, when the value is
        /// null, empty or names no known country.
        /// </summary>
        public bool TryResolve(string countryName, out string isoName)
        {
            isoName = null;
            if (string.IsNullOrEmpty(countryName))
            {
                return false;
            }

            string name = countryName.Trim();
            if (namesToIsoNames.TryGetValue(name, out isoName))
            {
                return true;
            }

            // Names in the current UI language are looked up as they are asked for, since the
            // language can differ from one call to the next.
            if (!resourcesMissing)
            {
                foreach (string knownIsoName in CountryCodeMap.Instance.IsoNames)
                {
                    string upperIsoName = knownIsoName.ToUpperInvariant();
                    string displayName = GetResourceName(upperIsoName, CultureInfo.CurrentUICulture);
                    if (StringComparer.CurrentCultureIgnoreCase.Equals(displayName, name))
                    {
                        isoName = upperIsoName;
                        return true;
                    }
                }
            }

            isoName = null;
            return false;
        }

        private string GetResourceName(string isoName, CultureInfo culture)
        {
            if (resourcesMissing)
            {
                return null;
            }

            try
            {
                return Adsi.Resources.Countries.ResourceManager.GetString(isoName, culture);
            }
            catch (MissingManifestResourceException)
            {
                // The country names are not in the assembly: only the other sources are used.
                resourcesMissing = true;
                return null;
            }
        }

        private void AddName(string name, string isoName)
        {
            // The first country to claim a name keeps it.
            if (!string.IsNullOrEmpty(name) && !namesToIsoNames.ContainsKey(name))
            {
                namesToIsoNames.Add(name, isoName);
            }
        }
    }
}
