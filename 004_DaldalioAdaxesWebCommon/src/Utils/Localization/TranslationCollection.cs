/*
 * Holds the available translations keyed by language, with a default translation that is always
 * included. It serves resource strings for a culture, falling back to the default when a key or
 * language is missing. It also picks a culture from Accept-Language entries and lists languages
 * with the predefined ones first. Enumeration and Count reflect the deduplicated dictionary, not
 * the list passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
	public class TranslationCollection : IReadOnlyCollection<Translation>, IResourceProvider
	{
		/// <summary>
		/// Languages that GetAvailableLanguages lists first, in this order.
		/// </summary>
		private static readonly string[] predefinedLanguages = new string[]
		{
			"en", // English
			"de", // German
			"fr"  // French
		};
		private Translation defaultTranslation;
		private Dictionary<string, Translation> translations;
		public const string DisplayNameResourceKey = "Configuration.WebUIDisplayName";

		public TranslationCollection(ICollection<Translation> translations, Translation defaultTranslation)
		{
			if (translations == null)
			{
				throw new ArgumentNullException("translations");
			}
			if (defaultTranslation == null)
			{
				throw new ArgumentNullException("defaultTranslation");
			}

			// The first translation for a language wins. The default is added only when no entry
			// has its language, so this[default.Language] may differ from DefaultTranslation.
			this.translations = new Dictionary<string, Translation>(translations.Count, StringComparer.OrdinalIgnoreCase);
			foreach (Translation translation in translations)
			{
				if (!this.translations.ContainsKey(translation.Language))
				{
					this.translations.Add(translation.Language, translation);
				}
			}
			if (!this.translations.ContainsKey(defaultTranslation.Language))
			{
				this.translations.Add(defaultTranslation.Language, defaultTranslation);
			}
			this.defaultTranslation = defaultTranslation;
		}

		public LanguageInfo[] GetAvailableLanguages()
		{
			LanguageInfo[] result = new LanguageInfo[this.translations.Count];
			int index = 0;
			foreach (KeyValuePair<string, Translation> pair in this.translations)
			{
				result[index] = pair.Value.LanguageInfo;
				index += 1;
			}

			// Predefined languages come first in array order, e.g. en before de. Others follow,
			// sorted by three-letter ISO code ignoring case.
			Array.Sort(result, (translation1, translation2) =>
			{
				int result1 = Array.IndexOf(predefinedLanguages, translation1.Name);
				int result2 = Array.IndexOf(predefinedLanguages, translation2.Name);
				if (result1 != -1 && result2 != -1)
				{
					return (result1 < result2) ? -1 : 1;
				}
				if (result1 == -1 && result2 == -1)
				{
					return StringComparer.OrdinalIgnoreCase.Compare(translation1.ThreeLetterISOCode, translation2.ThreeLetterISOCode);
				}
				return (result1 == -1) ? 1 : -1;
			});

			return result;
		}

		public bool IsLanguageForCultureAvailable(CultureInfo cultureInfo)
		{
			if (cultureInfo == null)
			{
				throw new ArgumentNullException("cultureInfo");
			}

			// Only the two-letter language name is matched, so a de-AT culture is served by "de".
			// Translations keyed by a longer tag never match here.
			return this.translations.ContainsKey(cultureInfo.TwoLetterISOLanguageName);
		}

		public CultureInfo DeterminePreferredCulture(string[] acceptLanguages)
		{
			if (acceptLanguages == null)
			{
				throw new ArgumentNullException("acceptLanguages");
			}

			var sortedLanguages = new List<AcceptLanguage>(acceptLanguages.Length);
			foreach (string str in acceptLanguages)
			{
				if (!string.IsNullOrEmpty(str))
				{
					try
					{
						AcceptLanguage language = new AcceptLanguage(str);
						sortedLanguages.Add(language);
					}
					catch (FormatException)
					{
					}
				}
			}
			// Sorting is ascending by weight, so the loop walks from the end to try the highest
			// weight first. For example, "fr;q=0.5" and "de" give 500 and 1000, and de is tried
			// first. List.Sort is unstable, so ties keep no order.
			sortedLanguages.Sort();

			for (int index = sortedLanguages.Count - 1; index >= 0; index--)
			{
				try
				{
					// Turns a neutral name such as "de" into a specific culture; names it cannot
					// resolve are skipped.
					CultureInfo clientCulture = CultureInfo.CreateSpecificCulture(sortedLanguages[index].Name);
					if (this.IsLanguageForCultureAvailable(clientCulture))
					{
						return clientCulture;
					}
				}
				catch (CultureNotFoundException)
				{
				}
			}
			return CultureInfo.CreateSpecificCulture(this.defaultTranslation.Language);
		}

		public string GetString(string resourceKey)
		{
			return GetString(resourceKey, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Tries the culture's two-letter language, then the default translation. It returns an
		/// empty string rather than null when neither has the key.
		/// </summary>
		public string GetString(string resourceKey, CultureInfo cultureInfo)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, "resourceKey");
			if (cultureInfo == null)
			{
				throw new ArgumentNullException("cultureInfo");
			}

			string language = cultureInfo.TwoLetterISOLanguageName;
			ResourceItem item = null;

			if (this.translations.TryGetValue(language, out Translation currentTranslation))
			{
				currentTranslation.Items.TryGetValue(resourceKey, out item);
			}

			if (item == null)
			{
				// resource was not found for the current language => try to get it from the default translation
				this.defaultTranslation.Items.TryGetValue(resourceKey, out item);
			}

			if (item == null)
			{
				return string.Empty;
			}
			return item.GetMergedValue();
		}

		/// <summary>
		/// Builds the client-side string set from the requested or current-culture language, using
		/// the default translation for an unknown language. Keys it lacks are then filled from the
		/// default. Items flagged IsServerOnlyResource are excluded in both passes.
		/// </summary>
		public IDictionary<string, string> GetClientStrings(string language)
		{
			string languageName = string.IsNullOrEmpty(language) ? CultureInfo.CurrentCulture.TwoLetterISOLanguageName : language;
			if (!this.translations.TryGetValue(languageName, out Translation translation))
			{
				// this language is not found - query from the default one
				translation = this.defaultTranslation;
			}

			Dictionary<string, string> result = new Dictionary<string, string>(Math.Max(translation.Items.Count, this.defaultTranslation.Items.Count), StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, ResourceItem> pair in translation.Items)
			{
				if (!pair.Value.IsServerOnlyResource)
				{
					result.Add(pair.Value.Key, pair.Value.GetMergedValue());
				}
			}

			// Skipped when the default was already used, as every key would already be present.
			if (!ReferenceEquals(this.defaultTranslation, translation))
			{
				foreach (KeyValuePair<string, ResourceItem> pair in this.defaultTranslation.Items)
				{
					if (!pair.Value.IsServerOnlyResource && !result.ContainsKey(pair.Value.Key))
					{
						result.Add(pair.Value.Key, pair.Value.GetMergedValue());
					}
				}
			}

			return result;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public IEnumerator<Translation> GetEnumerator()
		{
			return this.translations.Values.GetEnumerator();
		}

		public int Count
		{
			get { return this.translations.Count; }
		}

		public Translation DefaultTranslation
		{
			get { return this.defaultTranslation; }
		}

		public Translation this[string language]
		{
			get
			{
				if (!this.translations.TryGetValue(language, out Translation result))
				{
					return null;
				}
				return result;
			}
		}

		/// <summary>
		/// A configured display name resource wins. Otherwise the built-in name for one of the
		/// three known configuration ids is used, and null for any other id.
		/// </summary>
		public string GetWebUIConfigurationDefaultDisplayName(Guid configurationId)
		{
			string defaultName = GetString(DisplayNameResourceKey);
			if (!string.IsNullOrEmpty(defaultName))
			{
				return defaultName;
			}

			if (configurationId == WebUIConfigurationConstants.AdminConfigurationId)
			{
				return Strings.AdminDisplayName;
			}
			if (configurationId == WebUIConfigurationConstants.HelpDeskConfigurationId)
			{
				return Strings.HelpDeskDisplayName;
			}
			if (configurationId == WebUIConfigurationConstants.SelfServiceConfigurationId)
			{
				return Strings.SelfServiceDisplayName;
			}

			return null;
		}

		/// <summary>
		/// Parses one "name;q=value" entry. Without ";q=" the weight is 1000, and an empty or
		/// unparsable value gives 0. Otherwise q is multiplied by 1000 and truncated, e.g.
		/// "en;q=0.8" gives 800.
		/// </summary>
		private class AcceptLanguage : IComparable<AcceptLanguage>
		{
			private string name;
			private int weight;
			private const string separator = ";q=";

			public AcceptLanguage(string str)
			{
				var sepIndex = str.IndexOf(separator, StringComparison.OrdinalIgnoreCase);
				float q = 1.0f;
				if (sepIndex < 0)
				{
					this.name = str;
				}
				else
				{
					this.name = str.Substring(0, sepIndex);
					var floatString = str.Substring(sepIndex + separator.Length);
					if (string.IsNullOrEmpty(floatString))
					{
						q = 0.0f;
					}
					else if (!float.TryParse(floatString, NumberStyles.Float, CultureInfo.InvariantCulture, out q))
					{
						q = 0.0f;
					}
				}
				this.weight = (int)(q * 1000);
			}

			public int CompareTo(AcceptLanguage other)
			{
				if (other == null)
				{
					throw new ArgumentNullException("other");
				}
				return this.weight.CompareTo(other.Weight);
			}

			public string Name
			{
				get { return this.name; }
			}

			public int Weight
			{
				get { return this.weight; }
			}
		}
	}
}
