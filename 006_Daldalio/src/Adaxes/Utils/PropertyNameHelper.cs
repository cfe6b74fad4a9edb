/*
 * Finds a readable display name for an attribute. It tries the friendly-name cache for the UI
 * language, then English, then the schema, and returns the name unchanged when nothing fits.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Utils {
    internal static class PropertyNameHelper {
        private const String DefaultLanguage = "eng";

        /// <summary>
        /// Null stays null. The UI culture's three-letter code picks the cache item, so French
        /// gives "fra", and when there is no item for it, "eng" is tried. Any exception returns the
        /// property name unchanged.
        /// </summary>
        public static String GetDisplayName(String propertyName, String objectClass) {
            if (propertyName == null) {
                return propertyName;
            }

            try {
                var culture = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
                var cacheItem = AttributeFriendlyNamesCache.Instance.GetItem(culture);
                if (cacheItem == null) {
                    cacheItem = AttributeFriendlyNamesCache.Instance.GetItem(DefaultLanguage);
                }
                if (cacheItem == null) {
                    return PropertyNameHelper.GetDisplayNameFromSchema(propertyName);
                }

                String displayName;
                if (cacheItem.TryGetFriendlyName(propertyName, objectClass, out displayName)) {
                    return displayName;
                } else {
                    return PropertyNameHelper.GetDisplayNameFromSchema(propertyName);
                }
            } catch (Exception) {
                return propertyName;
            }
        }

        /// <summary>
        /// Uses the schema's admin display name only when exactly one attribute type matches. Zero
        /// or several matches leave the name as given.
        /// </summary>
        private static String GetDisplayNameFromSchema(String propertyName) {
            ReadOnlyCollection<NtdsAttributeType> attributes =
                AdmServiceSchemaFactory.Schema.GetAttributeTypesByName(propertyName);
            if (attributes.Count != 1) {
                return propertyName;
            }
            return attributes[0].AdminDisplayName;
        }
    }
}
