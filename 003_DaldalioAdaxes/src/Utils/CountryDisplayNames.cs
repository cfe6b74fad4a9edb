/*
 * Returns a country's localized name from the Countries resources, or the two-letter code itself
 * when none exists.
 */
namespace Daldalio.Adaxes.Utils
{
    using System.Globalization;
    using Daldalio.Adaxes.Adsi;

	public static class CountryDisplayNames
	{
        public static string GetDisplayName(string twoLetterIsoName, CultureInfo cultureInfo)
        {
            return Adsi.Resources.Countries.ResourceManager.GetString(twoLetterIsoName, cultureInfo) ?? twoLetterIsoName;
        }
    }
}
