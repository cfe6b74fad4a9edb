/*
 * Checks attribute names case-insensitively against a fixed list and converts between two-letter
 * ISO region codes and English country names.
 */
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils;

internal static class CountryPropertyHelper
{
	private static readonly string[] properties = new[]
	{
		"c",
		"co",
	};

	public static bool IsCountrySpecificProperty(string name)
	{
        var comparer = System.StringComparer.OrdinalIgnoreCase;

        foreach (var attr in properties)
		{
			if (comparer.Equals(attr, name))
			{
				return true;
			}
		}

		return false;
	}

	public static string[] GetCountrySpecificProperties()
	{
		// Hands out the shared array itself, so writing into it also changes what
		// IsCountrySpecificProperty matches.
		return properties;
	}

	public static string TwoLetterIsoNameToEnglishName(string isoName)
	{
		// RegionInfo throws ArgumentException when the name is not a known region.
		var info = new RegionInfo(isoName);
		return info.EnglishName;
	}

    public static string? CountryNameToTwoLetterIsoName(string? countryName)
    {
        // Null or empty input returns null without calling the resolver.
        if (string.IsNullOrEmpty(countryName))
            return null;

		return CountryNameResolver.Instance.TryResolve(countryName!, out var isoName) 
            ? isoName 
            : null;
    }
}
