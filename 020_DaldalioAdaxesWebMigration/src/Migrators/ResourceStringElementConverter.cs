using System;
using System.Text;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Resources;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    /// <summary>
    /// Converter for <see cref="ResourceStringElement"/>.
    /// </summary>
    static class ResourceStringElementConverter
    {
        /// <summary>
        /// Convert to new string.
        /// </summary>
        /// <param name="resourceStringElement"></param>
        /// <returns><see cref="String"/>.</returns>
        public static string ConvertToNewString(ResourceStringElement resourceStringElement)
        {
            string result = null;

            // Literal text takes precedence over the resource key. Precedence is: literal string,
            // then empty or null key returned as is, then localized lookup.
            if (!String.IsNullOrEmpty(resourceStringElement.String))
            {
                result = resourceStringElement.String;
            }
            else if (String.IsNullOrEmpty(resourceStringElement.ResourceKey))
            {
                // This branch returns the key unchanged, so the result is null or empty.
                result = resourceStringElement.ResourceKey;
            }
            else
            {
                //
                // Normalize resource key and get the localized resource
                //
                string normalizedResourceKey = NormalizeOldResourceKey(resourceStringElement.ResourceKey);
                // Looks up the key in the map of new strings first; a miss falls back to the old
                // strings table.
                string localizedResourceString = OldConfigurationStringsMap.ResourceManager.GetString(normalizedResourceKey);

                //
                // Try to find the resource keys string and set the new value
                //
                if (!String.IsNullOrEmpty(localizedResourceString))
                {
                    result = localizedResourceString;
                }
                else
                {
                    // Fallback chain: if the key is not in the new map, the old strings table is
                    // tried, and then the raw key is used. For example, a key found in neither
                    // table is returned unchanged.
                    result = ConvertToOldString(resourceStringElement);
                }
            }

            return result;
        }

        /// <summary>
        /// Convert back to an old string
        /// </summary>
        /// <param name="resourceStringElement"></param>
        /// <returns><see cref="String"/></returns>
        public static string ConvertToOldString(ResourceStringElement resourceStringElement)
        {
            string result = null;

            if (!String.IsNullOrEmpty(resourceStringElement.String))
            {
                result = resourceStringElement.String;
            }
            else if (String.IsNullOrEmpty(resourceStringElement.ResourceKey))
            {
                result = resourceStringElement.ResourceKey;
            }
            else
            {
                //
                // Normalize resource key and get the localized resource
                //
                string normalizedResourceKey = NormalizeOldResourceKey(resourceStringElement.ResourceKey);
                // Keys are normalized the same way as in ConvertToNewString, so both tables are
                // indexed by the same normalized form.
                string localizedResourceString = OldConfigurationStrings.ResourceManager.GetString(normalizedResourceKey);

                //
                // Try to find the resource keys string and set the new value
                //
                if (!String.IsNullOrEmpty(localizedResourceString))
                {
                    result = localizedResourceString;
                }
                else
                {
                    // The original, non-normalized key is returned here, not the normalized one.
                    result = resourceStringElement.ResourceKey;
                }
            }

            return result;
        }

        /// <summary>
        /// Normalize resource key.
        /// <para>
        /// This method replaces the ',' character by '_' and removes white spaces because
        /// .NET Resoruce Compiler doesn't accept ',' characters and white spaces in the resource key.
        /// </para>
        /// <para>
        /// This means that for migration we need to always comply with the way resource keys are being referenced.
        /// </para>
        /// </summary>
        /// <param name="resourceKey"></param>
        /// <returns><see cref="String"/> normalized resource key.</returns>
        private static string NormalizeOldResourceKey(string resourceKey)
        {
            // Only commas and space characters are handled; tabs and other whitespace stay in the
            // key. For example, "A, B" becomes "A_B".
            return resourceKey.Replace(",", "_").Replace(" ", "");
        }
    }
}
