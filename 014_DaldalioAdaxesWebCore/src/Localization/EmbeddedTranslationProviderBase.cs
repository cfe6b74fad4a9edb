/*
 * Builds a translation collection once, caches it, and hands out that same instance on every later
 * call. The virtual AddAssemblyResources collects the resource sources. For English and then each
 * language in OtherLanguages, BuildEmbeddedTranslation reads every matching .resources stream for
 * that culture and keys each entry as prefix, last name segment and entry key. English is always
 * kept and serves as the collection default. Any other language that yields no entries is left
 * out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Core.Localization;

/// <summary>
/// Базовый класс для провайдеров встроенных переводов.
/// </summary>
public abstract class EmbeddedTranslationProviderBase : IEmbeddedTranslationProvider
{
    /// <summary>
    /// Null until the first successful build. It is assigned only inside the lock.
    /// </summary>
    private TranslationCollection embeddedTranslation;
    protected const string ResourcesAssemblyName = "Daldalio.Adaxes.Web.Resources";
    private const string ResourcesSuffix = ".resources";
    private const string DefaultLanguage = "en";

    /// <summary>
    /// Список поддерживаемых, кроме английского, языков.
    /// </summary>
    protected abstract string[] OtherLanguages { get; }

    #region IEmbeddedTranslationProvider

    public TranslationCollection GetEmbeddedTranslations()
    {
        // Double-checked locking: once the cache is set, readers skip the lock; the second check
        // inside stops a competing thread from building again.
        if (embeddedTranslation == null)
        {
            lock (this)
            {
                if (embeddedTranslation == null)
                {
                    TranslationCollection embeddedTranslationLocal = BuildEmbeddedTranslations();

                    // Makes sure the fully built collection is visible to other threads before
                    // they can see the reference through the lock-free check above.
                    Thread.MemoryBarrier();
                    embeddedTranslation = embeddedTranslationLocal;

                }
            }
        }
        return embeddedTranslation;
    }

    #endregion

    /// <summary>
    /// Добавляет ресурсы встроенных решений.
    /// </summary>
    /// <param name="container">Коллекция, в которую добавлятся ресурсы встроенных решений.</param>
    protected virtual void AddAssemblyResources(IList<AssemblyResources> container)
    {
        if (container == null)
        {
            throw new ArgumentNullException(nameof(container));
        }

        // The key prefix is null, so keys from the default assembly start directly with the
        // resource's last name segment, because a null interpolates as an empty string.
        AssemblyResources aResources = new AssemblyResources(GetResourceAssembly(), ResourcesAssemblyName, null);
        container.Add(aResources);
    }

    protected static Assembly GetResourceAssembly()
    {
        // Loads the resource assembly by name on every call; a load failure throws out of the
        // first GetEmbeddedTranslations call, and the cache stays empty.
        return Assembly.Load(ResourcesAssemblyName);
    }

    private TranslationCollection BuildEmbeddedTranslations()
    {
        List<AssemblyResources> aResourcesList = new List<AssemblyResources>();
        AddAssemblyResources(aResourcesList);

        List<Translation> translations = new List<Translation>();
        // English is built first and added with no condition, so the collection always has its
        // default translation.
        Translation enTranslation = BuildEmbeddedTranslation(DefaultLanguage, aResourcesList);
        translations.Add(enTranslation);

        foreach (string lang in OtherLanguages)
        {
            Translation translation = BuildEmbeddedTranslation(lang, aResourcesList);
            // A language with no resources for its exact culture produces an empty translation,
            // which is skipped here.
            if (translation.Items.Count > 0)
            {
                translations.Add(translation);
            }
        }

        return new TranslationCollection(translations, enTranslation);
    }

    private static Translation BuildEmbeddedTranslation(string language, List<AssemblyResources> assemblyResources)
    {
        CultureInfo cultureInfo = CultureInfo.GetCultureInfo(language);
        // Parent fallback is allowed only for English. Any other culture finds only its own
        // satellite resources and never copies the neutral strings.
        bool isDefaultLang = language == DefaultLanguage;

        Dictionary<string, ResourceItemDto> items = new Dictionary<string, ResourceItemDto>(StringComparer.Ordinal);

        foreach (AssemblyResources aResources in assemblyResources)
        {
            foreach (string resourceName in aResources.ResourceNames)
            {
                if (resourceName.EndsWith(ResourcesSuffix, StringComparison.Ordinal))
                {
                    // For "Daldalio.Adaxes.Web.Resources.Common.resources" the base name is
                    // "Daldalio.Adaxes.Web.Resources.Common" and the suffix is "Common", so an
                    // entry "Ok" becomes the key "Common.Ok".
                    string baseName = resourceName.Substring(0, resourceName.Length - ResourcesSuffix.Length);

                    int idx = baseName.LastIndexOf('.');
                    string suffix;
                    if (idx < 0)
                    {
                        suffix = baseName;
                    }
                    else
                    {
                        suffix = baseName.Substring(idx + 1);
                    }

                    // With parent fallback off, a culture that has no satellite gives a null set,
                    // which the check below skips.
                    using (ResourceSet resSet = new ResourceManager(baseName, aResources.Assembly).GetResourceSet(cultureInfo, true, isDefaultLang))
                    {
                        if (resSet != null)
                        {
                            foreach (System.Collections.DictionaryEntry entry in resSet)
                            {
                                string fullKey = $"{aResources.KeyPrefix}{suffix}.{entry.Key}";
                                ResourceItemDto resItem = new ResourceItemDto(fullKey, null, (string)entry.Value);
                                // Uses the indexer rather than Add, so a later source with the
                                // same full key overwrites the earlier one instead of throwing.
                                items[fullKey] = resItem;
                            }
                        }
                    }
                }
            }
        }

        return new Translation(language, items.Values, true, true);
    }

    /// <summary>
    /// Класс для хранения информации ресурсах встроенного решения.
    /// </summary>
    protected class AssemblyResources
    {
        public AssemblyResources(Assembly assembly, string resourceNamePrefix, string keyPrefix)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            ExceptionHelper.ThrowIfNullOrEmpty(resourceNamePrefix, nameof(resourceNamePrefix));

            this.assembly = assembly;

            // Keeps the names that start with the prefix and end in ".resources", with at most one
            // dotted segment between them.
            string[] allNames = this.assembly.GetManifestResourceNames();
            List<string> resources = new List<string>();
            foreach (string name in allNames)
            {
                if (name.StartsWith(resourceNamePrefix, StringComparison.Ordinal))
                {
                    string ss = name.Substring(resourceNamePrefix.Length);
                    if (ss.EndsWith(ResourcesSuffix, StringComparison.Ordinal))
                    {
                        // The name is exactly the prefix plus ".resources", so nothing lies
                        // between them.
                        if (StringComparer.OrdinalIgnoreCase.Equals(ss, ResourcesSuffix))
                        {
                            resources.Add(name);
                        }
                        else
                        {
                            // Searches only the middle part for a dot. For ".Common.resources"
                            // (length 17) it scans 6 chars from index 1, finds "Common" with no
                            // dot, and keeps the name; ".A.B.resources" finds a dot and is
                            // dropped.
                            if (ss.IndexOf('.', 1, ss.Length - (ResourcesSuffix.Length + 1)) < 0)
                            {
                                resources.Add(name);
                            }
                        }
                    }
                }
            }
            this.resourceNames = resources.ToArray();

            this.keyPrefix = keyPrefix;
        }

        public Assembly Assembly { get { return this.assembly; } }

        public string[] ResourceNames { get { return this.resourceNames; } }

        public string KeyPrefix { get { return this.keyPrefix; } }

        private readonly Assembly assembly;
        private readonly string[] resourceNames;
        private readonly string keyPrefix;
    }
}
