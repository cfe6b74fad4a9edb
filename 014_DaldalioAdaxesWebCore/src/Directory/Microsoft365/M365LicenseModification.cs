/*
 * A requested change to one Microsoft 365 license: assign or unassign a SKU, and switch named
 * services on or off. Service names compare case-insensitively, and unlisted services fall back to
 * a default that depends on whether any service was enabled.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365
{
    public class M365LicenseModification
    {
        private readonly string skuPartNumber;
        private readonly bool assigned;
        private readonly List<string> enabledServices;
        private readonly List<string> disabledServices;


        public M365LicenseModification(string skuPartNumber, bool assigned, List<string> enabledServices, List<string> disabledServices)
        {
            this.skuPartNumber = skuPartNumber;
            this.assigned = assigned;
            // Null lists become empty, so later lookups never see null.
            this.enabledServices = enabledServices ?? new List<string>();
            this.disabledServices = disabledServices ?? new List<string>();
        }


        public string SkuPartNumber => skuPartNumber;


        public bool Assigned => assigned;


        public IReadOnlyList<string> EnabledServices => enabledServices.AsReadOnly();


        public IReadOnlyList<string> DisabledServices => disabledServices.AsReadOnly();


        public bool? GetServiceAssignedModification(string serviceName)
        {
            // The enabled list is checked first, so a name in both lists yields true; null means
            // the request says nothing about that service.
            if (enabledServices.IsContains(serviceName, System.StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (disabledServices.IsContains(serviceName, System.StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }
            else
            {
                return null;
            }
        }


        public bool GetDefaultAssignedValue()
        {
            // Any explicitly enabled service turns the default off. Enabled ["A"] leaves unlisted
            // services false, while an empty enabled list with disabled ["B"] keeps unlisted ones
            // true.
            if (enabledServices.Count > 0)
            {
                return false;
            }

            return true;
        }
    }
}
