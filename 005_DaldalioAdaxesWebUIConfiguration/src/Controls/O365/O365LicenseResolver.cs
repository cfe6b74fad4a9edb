/*
 * Keeps a static, case-insensitive map from Office 365 SKU part numbers to display names, filled
 * by TryInitCache from the service's registered SKUs and read by the lookups. Until TryInitCache
 * succeeds, the map is empty and the string lookup returns its input unchanged.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365 {
    internal class O365LicenseResolver {
        private static Dictionary<string, string> licensesCached = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static void TryInitCache(IAdmService admService) {
            try {
                // Cleared first so that a null service, a missing container or an empty SKU list
                // leaves an empty map rather than stale entries.
                O365LicenseResolver.licensesCached.Clear();

                if (admService == null) return;

                string licensesPath = admService.Backend.GetConfigurationContainerPath("CloudServicesO365");
                var licensesContainer = (IAdmTop)admService.OpenObject(licensesPath, null, null, 0);
                var licenses = licensesContainer as IAdmO365Container;
                if (licenses == null) return;

                var skus = licenses.GetRegisteredSkus(true);
                if (skus == null || skus.Length <= 0) return;

                foreach (var sku in skus) {
                    string name = sku.DisplayName;
                    string license = sku.SkuPartNumber;
                    // The indexer lets a later SKU whose part number matches an earlier one,
                    // ignoring case, overwrite its name instead of throwing.
                    O365LicenseResolver.licensesCached[license] = name;
                }
            }
            catch {
                // A failure part-way through drops any partial entries, so lookups fall back to
                // the raw part number.
                O365LicenseResolver.licensesCached.Clear();
            }
        }

        internal static string ResolveCached(string license) {
            if (O365LicenseResolver.licensesCached != null && O365LicenseResolver.licensesCached.ContainsKey(license))
                return O365LicenseResolver.licensesCached[license];
            else
                return license;
        }

        internal static Dictionary<string, string> ResolveCached(IEnumerable<string> licenses) {
            var comparer = StringComparer.OrdinalIgnoreCase;
            var result = new Dictionary<string, string>(comparer);
            if (licenses == null) return result;

            // "ABC" and "abc" give one key, the first spelling, mapped to its display name or to
            // itself if uncached.
            foreach (var license in licenses.Distinct(comparer)) {
                result[license] = O365LicenseResolver.ResolveCached(license);
            }

            return result;
        }

        internal static Dictionary<string, string> GetAllCached() {
            return licensesCached.GetCopy();
        }
    }
}
