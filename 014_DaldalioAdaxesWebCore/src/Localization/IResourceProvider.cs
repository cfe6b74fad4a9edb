/*
 * Gives localized strings by key alone, with a CultureInfo, or with a language string; it also
 * lists available languages, checks whether a culture has one, and builds client string sets for
 * the used groups, with ClientResourcesHash as a long.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Daldalio.Adaxes.Web.Core.Localization.Dto;

namespace Daldalio.Adaxes.Web.Core.Localization
{
	public interface IResourceProvider
	{
		long ClientResourcesHash { get; }

		LanguageInfo[] GetAvailableLanguages();

		bool IsLanguageForCultureAvailable(CultureInfo cultureInfo);

		/// <summary>
		/// The Localizable(false) attributes mark keys and returned strings as text that
		/// localization tools should not translate.
		/// </summary>
		[return: Localizable(false)]
		string GetString([Localizable(false)] string resourceKey);

		[return: Localizable(false)]
		string GetString([Localizable(false)] string resourceKey, CultureInfo cultureInfo);

		[return: Localizable(false)]
		string GetString([Localizable(false)] string resourceKey, string lang);

		ClientLocaleResourcesDto GetClientStrings(string language, IReadOnlyList<UsedClientStringGroup> usedGroups);
	}
}
