/*
 * Decides whether a cached translation collection still matches the translations embedded in the
 * assemblies.
 */
using System;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public sealed class TranslationsCacheValidityChecker : ITranslationsCacheValidityChecker
    {
        private readonly IEmbeddedTranslationProvider embeddedTranslationProvider;

        public TranslationsCacheValidityChecker(
            IEmbeddedTranslationProvider embeddedTranslationProvider)
        {
            if (embeddedTranslationProvider == null)
                throw new ArgumentNullException(nameof(embeddedTranslationProvider));

            this.embeddedTranslationProvider = embeddedTranslationProvider;
        }

        /// <summary>
        /// Every embedded language must be present in the cache, and every embedded key in it must
        /// exist there with an equal default value. Extra languages or keys in the cache are
        /// ignored. For example, a cached default of "save" against an embedded "Save" returns
        /// false. With no embedded translations, the result is true.
        /// </summary>
        public bool IsUpToDate(TranslationCollection translations)
        {
            if (translations == null)
                throw new ArgumentNullException(nameof(translations));

            var embeddedTranslations = embeddedTranslationProvider.GetEmbeddedTranslations();

            foreach (var embeddedTranslation in embeddedTranslations)
            {
                var translation = translations[embeddedTranslation.Language];
                if (translation == null)
                    return false;

                foreach (var itemPair in embeddedTranslation.Items)
                {
                    ResourceItemDto item;
                    if (!translation.Items.TryGetValue(itemPair.Key, out item))
                        return false;

                    // The comparison is ordinal, so a change in case or in a single character
                    // counts as out of date.
                    if (!StringComparer.Ordinal.Equals(itemPair.Value.DefaultValue, item.DefaultValue))
                        return false;
                }
            }
            return true;
        }
    }
}
