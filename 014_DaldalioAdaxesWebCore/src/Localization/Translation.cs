/*
 * Holds one language's resource items, looked up by key without regard to case, together with the
 * language's built-in and visibility flags. The constructor takes its own read-only copy of the
 * items, so a Translation does not change after it is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization;

public class Translation
{
    public Translation(string language, ICollection<ResourceItemDto> items, bool builtIn, bool visible)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(language, nameof(language));
        if (items == null)
        {
            throw new System.ArgumentNullException(nameof(items));
        }

        this.language = language;
        languageInfo = new LanguageInfo(language);
        // Keys compare case-insensitively and the first item wins. Given "Common.Ok" followed by
        // "common.ok", only the first is kept, where a plain Add would throw.
        Dictionary<string, ResourceItemDto> itemsCopy = new Dictionary<string, ResourceItemDto>(items.Count, System.StringComparer.OrdinalIgnoreCase);
        foreach (ResourceItemDto item in items)
        {
            if (!itemsCopy.ContainsKey(item.Key))
            {
                itemsCopy.Add(item.Key, item);
            }
        }

        // Because the wrapper holds the private copy, later changes to the caller's collection do
        // not reach Items.
        this.items = new ReadOnlyDictionary<string, ResourceItemDto>(itemsCopy);
        this.builtIn = builtIn;
        this.visible = visible;
    }

    public string Language
    {
        get { return language; }
    }

    /// <summary>
    /// LanguageInfo and Items are left out of JSON output, so a serialized Translation carries only
    /// Language, BuiltIn and Visible.
    /// </summary>
    [JsonIgnore]
    public LanguageInfo LanguageInfo
    {
        get { return languageInfo; }
    }

    [JsonIgnore]
    public IReadOnlyDictionary<string, ResourceItemDto> Items
    {
        get { return items; }
    }

    public bool BuiltIn
    {
        get { return builtIn; }
    }

    public bool Visible
    {
        get { return visible; }
    }

    private readonly string language;
    private readonly ReadOnlyDictionary<string, ResourceItemDto> items;
    private readonly bool builtIn;
    private readonly LanguageInfo languageInfo;
    private readonly bool visible;
}
