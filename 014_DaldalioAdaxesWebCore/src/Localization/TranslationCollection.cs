/*
 * Keeps one Translation per language, keyed case-insensitively, and a default translation whose
 * language always has an entry. Server lookups try the requested language, fall back to the
 * default, and end in an empty string; client bundles end in the key itself instead.
 * GetClientStrings turns the groups from UsedClientStrings into a per-language bundle.
 * ClientResourcesHash, computed once from every client-visible string, shows when that bundle
 * changes. ApplyOverrides returns this instance or a new collection and never mutates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Localization.Dto;

namespace Daldalio.Adaxes.Web.Core.Localization;

public class TranslationCollection : IReadOnlyCollection<Translation>, IResourceProvider
{
    /// <summary>
    /// Fixed leading order for the language list: only these exact Name values sort first, and they
    /// keep this order.
    /// </summary>
    private static readonly string[] predefinedLanguages = new string[] { "en", "de", "fr" };

    private readonly Translation defaultTranslation;
    private readonly Dictionary<string, Translation> translations;
    /// <summary>
    /// Fingerprint of all client-visible strings; it is fixed for this instance because the
    /// dictionary is only filled in the constructor.
    /// </summary>
    private readonly long clientResourcesHash;

    internal TranslationCollection(ICollection<Translation> translations, Translation defaultTranslation)
    {
        ExceptionHelper.ThrowIfNull(translations, nameof(translations));
        ExceptionHelper.ThrowIfNull(defaultTranslation, nameof(defaultTranslation));

        this.translations = new Dictionary<string, Translation>(translations.Count, StringComparer.OrdinalIgnoreCase);

        foreach (Translation translation in translations)
        {
            // The first translation per language wins under a case-insensitive comparison, so an
            // "EN" listed after "en" is dropped.
            if (!this.translations.ContainsKey(translation.Language))
            {
                this.translations.Add(translation.Language, translation);
            }
        }

        // The default is added only when no listed translation has its language; if one does,
        // lookups by that language return the listed one, while DefaultTranslation keeps the
        // passed object.
        if (!this.translations.ContainsKey(defaultTranslation.Language))
        {
            this.translations.Add(defaultTranslation.Language, defaultTranslation);
        }

        this.defaultTranslation = defaultTranslation;
        this.clientResourcesHash = CalculateClientResourcesHash(this.translations.Values, this.defaultTranslation.Language);
    }

    public LanguageInfo[] GetAvailableLanguages()
    {
        LanguageInfo[] result = this.translations.Values
            .Where(x => x.Visible)
            .Select(x => x.LanguageInfo)
            .ToArray();

        // Visible translations named exactly "en", "de" or "fr" come first in that order, and all
        // others follow sorted by three-letter ISO code ignoring case. For example, visible fr,
        // es, en and it sort to en, fr, then es and it ordered by their three-letter codes.
        Array.Sort(result, (translation1, translation2) =>
        {
            int index1 = Array.IndexOf(predefinedLanguages, translation1.Name);
            int index2 = Array.IndexOf(predefinedLanguages, translation2.Name);
            if (index1 != -1 && index2 != -1)
            {
                if (index1 >= index2)
                {
                    return 1;
                }

                return -1;
            }

            if (index1 == -1 && index2 == -1)
            {
                return StringComparer.OrdinalIgnoreCase.Compare(translation1.ThreeLetterISOCode, translation2.ThreeLetterISOCode);
            }

            if (index1 == -1)
            {
                return 1;
            }

            return -1;
        });

        return result;
    }

    public bool IsLanguageForCultureAvailable(CultureInfo cultureInfo)
    {
        if (cultureInfo == null)
        {
            throw new ArgumentNullException(nameof(cultureInfo));
        }

        // Only the two-letter language is looked up, so "de-CH" matches a "de" translation; a
        // hidden translation counts as unavailable.
        return this.translations.TryGetValue(cultureInfo.TwoLetterISOLanguageName, out var translation) && translation.Visible;
    }

    public string GetString(string resourceKey)
    {
        return GetString(resourceKey, CultureInfo.CurrentCulture);
    }

    public string GetString(string resourceKey, CultureInfo cultureInfo)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, nameof(resourceKey));

        if (cultureInfo == null)
        {
            throw new ArgumentNullException(nameof(cultureInfo));
        }

        string currentLang = cultureInfo.TwoLetterISOLanguageName;
        return GetString(resourceKey, currentLang);
    }

    public string GetString(string resourceKey, string lang)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, nameof(resourceKey));
        ExceptionHelper.ThrowIfNullOrEmpty(lang, nameof(lang));

        ResourceItemDto? item = null;

        // Falls back per key: a language that is unknown or lacks the key uses the default
        // translation's item, and a key missing from both yields an empty string rather than an
        // error.
        if (this.translations.TryGetValue(lang, out var translation))
        {
            translation.Items.TryGetValue(resourceKey, out item);
        }

        if (item == null)
        {
            this.defaultTranslation.Items.TryGetValue(resourceKey, out item);
        }

        if (item == null)
        {
            return string.Empty;
        }

        return item.GetMergedValue();
    }

    public TranslationCollection ApplyOverrides(TranslationOverridesDto[]? translationsOverrides, Func<string, bool>? filterItemPredicate = null)
    {
        // With no overrides and no filter nothing can change, so the same instance is returned.
        if ((translationsOverrides == null || translationsOverrides.Length == 0) && filterItemPredicate == null)
        {
            return this;
        }

        Translation? defaultTranslationOverride = null;
        var newTranslations = new List<Translation>();
        var handledLanguages = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        if (translationsOverrides != null)
        {
            foreach (TranslationOverridesDto translationOverride in translationsOverrides)
            {
                // Null entries and entries with no language are skipped, and only the first
                // override per language counts, compared case-insensitively. An override for a
                // language not in the collection gets a null original and becomes a new,
                // non-built-in translation.
                if (translationOverride != null && !string.IsNullOrEmpty(translationOverride.Language) && !handledLanguages.Contains(translationOverride.Language))
                {
                    var newTranslation = ApplyOverrides(this[translationOverride.Language], translationOverride, filterItemPredicate);
                    newTranslations.Add(newTranslation);
                    handledLanguages.Add(translationOverride.Language);

                    // An override of the default language also becomes the new default.
                    if (StringComparer.OrdinalIgnoreCase.Equals(this.DefaultTranslation.Language, translationOverride.Language))
                    {
                        defaultTranslationOverride = newTranslation;
                    }
                }
            }
        }

        // Otherwise the existing default, filtered, stays the default, and it is marked handled so
        // the loop below does not add it twice.
        if (defaultTranslationOverride == null)
        {
            defaultTranslationOverride = FilterTranslationItems(this.DefaultTranslation, filterItemPredicate);
            handledLanguages.Add(defaultTranslationOverride.Language);
            newTranslations.Add(defaultTranslationOverride);
        }

        // Every language without an override is carried over after filtering by the predicate.
        foreach (var translation in this)
        {
            if (!handledLanguages.Contains(translation.Language))
            {
                handledLanguages.Add(translation.Language);
                newTranslations.Add(FilterTranslationItems(translation, filterItemPredicate));
            }
        }

        return new TranslationCollection(newTranslations, defaultTranslationOverride);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<Translation> GetEnumerator()
    {
        return this.translations.Values.GetEnumerator();
    }

    public int Count => this.translations.Count;

    public Translation DefaultTranslation => this.defaultTranslation;

    public long ClientResourcesHash => this.clientResourcesHash;

    public Translation? this[string language]
    {
        get
        {
            if (!this.translations.TryGetValue(language, out var translation))
            {
                return null;
            }

            return translation;
        }
    }

    /// <summary>
    /// Builds the client bundle for one language: each used group becomes an array of values in key
    /// order, and a group is sent only if at least one key resolved. With keys A, B and C where
    /// only B is found, the group is sent as A, valueB, C; if none resolve, the group is omitted.
    /// </summary>
    public ClientLocaleResourcesDto GetClientStrings(string? language, IReadOnlyList<UsedClientStringGroup> usedGroups)
    {
        ExceptionHelper.ThrowIfNull(usedGroups, nameof(usedGroups));

        var selectedTranslation = GetTranslation(language);

        var groups = new List<ClientLocaleResourceGroupDto>(usedGroups.Count);
        foreach (var usedGroup in usedGroups)
        {
            var strings = new string[usedGroup.Keys.Length];
            var resourceFound = false;
            for (int i = 0; i < usedGroup.Keys.Length; i++)
            {
                strings[i] = GetClientStringValue(selectedTranslation, usedGroup.Keys[i], out bool localResourceFound);
                resourceFound |= localResourceFound;
            }

            if (resourceFound)
            {
                groups.Add(new ClientLocaleResourceGroupDto
                {
                    Name = usedGroup.Name,
                    StartIndex = usedGroup.StartIndex,
                    Strings = strings,
                });
            }
        }

        // Extra holds every default-translation key starting with "Configuration.", using the
        // selected language's value where there is one; keys that exist only in the selected
        // translation are not included.
        Dictionary<string, string> extra = new Dictionary<string, string>();
        foreach (var kvp in this.defaultTranslation.Items)
        {
            if (kvp.Key.StartsWith("Configuration.", StringComparison.OrdinalIgnoreCase))
            {
                if (selectedTranslation.Items.TryGetValue(kvp.Key, out var item))
                {
                    extra.Add(kvp.Key, item.GetMergedValue());
                }
                else
                {
                    // Add missing values in target language from the default translations
                    extra.Add(kvp.Key, kvp.Value.GetMergedValue());
                }
            }
        }

        var result = new ClientLocaleResourcesDto
        {
            Groups = groups.ToArray(),
            Extra = extra,
        };

        return result;
    }

    /// <summary>
    /// Keys ending in "_Srv" or starting with "AdsiInjectable." are withheld from clients and left
    /// out of the client hash.
    /// </summary>
    private static bool IsServerOnlyResource(ResourceItemDto item)
    {
        return item.Key.EndsWith("_Srv", StringComparison.OrdinalIgnoreCase) ||
            item.Key.StartsWith("AdsiInjectable.", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A null or empty language means the current culture's two-letter code. A given language is
    /// used as-is, so "de-DE" matches only a translation keyed "de-DE", and an unmatched language
    /// yields the default.
    /// </summary>
    private Translation GetTranslation(string? language)
    {
        string currentLang;
        if (string.IsNullOrEmpty(language))
        {
            currentLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }
        else
        {
            currentLang = language;
        }

        // default to default language if the selected one does not exist.
        if (!this.translations.TryGetValue(currentLang, out var selectedTranslation))
        {
            selectedTranslation = this.defaultTranslation;
        }

        return selectedTranslation;
    }

    private string GetClientStringValue(Translation selectedTranslation, string key, out bool resourceFound)
    {
        resourceFound = false;

        ResourceItemDto? item = null;

        // If an item is missing in a client language resource, try to get it from the default
        selectedTranslation.Items.TryGetValue(key, out item);
        // The default is searched only when it is a different object from the selected
        // translation.
        if (item == null && this.defaultTranslation != selectedTranslation)
        {
            this.defaultTranslation.Items.TryGetValue(key, out item);
        }

        // Server-only items are treated like missing ones, so the client receives the key and
        // resourceFound stays false.
        if (item == null || IsServerOnlyResource(item))
        {
            // Do not fail the client with an error in case when a resource key is missing, so just return the key as-is.
            // The key will be visible in the UI, so this will be an obvious indicator of the problem.
            return key;
        }

        resourceFound = true;
        return item.GetMergedValue();
    }

    /// <summary>
    /// Feeds the default language, then each translation sorted by language with its items sorted
    /// by key, into one Fnv64 instance, skipping server-only items. Sorting makes the result
    /// independent of dictionary order. Each item contributes its Value, or its DefaultValue when
    /// Value is null.
    /// </summary>
    private static long CalculateClientResourcesHash(IEnumerable<Translation> translations, string defaultLanguage)
    {
        Fnv64 hash = new Fnv64();

        // The default translation might be different based on COM settings, so we have to calculate the hash
        // so that the client gets a new default translation if it has changed.
        AddHashString(hash, defaultLanguage);

        foreach (var translation in translations.OrderBy(x => x.Language, StringComparer.OrdinalIgnoreCase))
        {
            AddHashString(hash, translation.Language);

            foreach (var item in translation.Items.Values.OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase))
            {
                if (!IsServerOnlyResource(item))
                {
                    AddHashString(hash, item.Key);
                    AddHashString(hash, item.Value ?? item.DefaultValue);
                }
            }
        }

        return hash.Hash;
    }

    /// <summary>
    /// Null and empty strings add nothing to the hash.
    /// </summary>
    private static void AddHashString(Fnv64 hash, string? value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            hash.ComputeHash(value);
        }
    }

    private static Translation ApplyOverrides(Translation? originalTranslation, TranslationOverridesDto translationOverrides, Func<string, bool>? filterItemPredicate)
    {
        // A null item list counts as empty; the capacity covers the larger of the override and
        // original item counts.
        ResourceItemDto[] items = translationOverrides.Items ?? Array.Empty<ResourceItemDto>();
        int capacity = items.Length;
        if (originalTranslation != null && originalTranslation.Items.Count > capacity)
        {
            capacity = originalTranslation.Items.Count;
        }

        var newItems = new List<ResourceItemDto>(capacity);
        var handledItems = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var item in items)
        {
            // Items with an empty key are skipped, only the first item per key counts (compared
            // case-insensitively), and keys the filter rejects are dropped.
            if (!string.IsNullOrEmpty(item.Key) && !handledItems.Contains(item.Key))
            {
                if (filterItemPredicate == null || filterItemPredicate(item.Key))
                {
                    handledItems.Add(item.Key);
                    string? defaultValue = null;
                    // The override supplies value and comment, while DefaultValue comes from the
                    // original item with the same key, so it survives the override; a key new to
                    // this language has no DefaultValue.
                    if (originalTranslation != null && originalTranslation.Items.TryGetValue(item.Key, out var defaultItem))
                    {
                        defaultValue = defaultItem.DefaultValue;
                    }

                    newItems.Add(new ResourceItemDto(item.Key, item.Value, item.Comment, defaultValue));
                }
            }
        }

        // Original items without an override are kept as the same objects, subject to the filter.
        if (originalTranslation != null)
        {
            // We need to add items that do not exist in overrides.
            foreach (var originalItem in originalTranslation.Items)
            {
                if (!handledItems.Contains(originalItem.Key))
                {
                    if (filterItemPredicate == null || filterItemPredicate(originalItem.Key))
                    {
                        newItems.Add(originalItem.Value);
                    }
                }
            }
        }

        // The new translation takes the override's language text, is built-in only when an
        // original existed, and is visible unless the override sets Visible to false.
        return new Translation(
            translationOverrides.Language,
            newItems,
            builtIn: originalTranslation != null,
            visible: translationOverrides.Visible.GetValueOrDefault(true));
    }

    /// <summary>
    /// Keeps the items the predicate accepts and returns the original instance when none was
    /// removed. Otherwise it builds a copy with the same language, BuiltIn and Visible flags, so 10
    /// items with 2 rejected give a new translation of 8.
    /// </summary>
    private static Translation FilterTranslationItems(Translation translation, Func<string, bool>? filterItemPredicate)
    {
        var items = new List<ResourceItemDto>(translation.Items.Count);
        foreach (var item in translation.Items)
        {
            if (filterItemPredicate == null || filterItemPredicate(item.Key))
            {
                items.Add(item.Value);
            }
        }

        if (items.Count == translation.Items.Count)
        {
            return translation;
        }
        else
        {
            return new Translation(translation.Language, items, translation.BuiltIn, translation.Visible);
        }
    }
}
