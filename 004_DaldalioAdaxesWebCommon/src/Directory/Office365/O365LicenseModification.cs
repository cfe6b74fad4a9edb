/*
 * One requested license change: the SKU part number, whether the license should be assigned, and
 * per-service modifications that can be looked up by name, ignoring case.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    using System;
    using System.Collections.Generic;

    public class O365LicenseModification
    {
        private string skuPartNumber;
        private bool assigned;
        private List<O365ServiceModification> serviceModifications;

        public O365LicenseModification(string skuPartNumber, bool assigned, List<O365ServiceModification> serviceModifications)
        {
            this.skuPartNumber = skuPartNumber;
            this.assigned = assigned;
            // A null list is replaced with an empty one, so ServiceModifications is never null and
            // lookups return null rather than throw.
            this.serviceModifications = serviceModifications ?? new List<O365ServiceModification>();
        }

        public string SkuPartNumber { get { return this.skuPartNumber; } }
        public bool Assigned { get { return this.assigned; } }
        public IReadOnlyList<O365ServiceModification> ServiceModifications { get { return this.serviceModifications.AsReadOnly(); } }

        /// <summary>
        /// Linear scan for the first entry whose name matches ignoring case; returns null when no
        /// entry matches.
        /// </summary>
        public O365ServiceModification GetServiceModification(string serviceName)
        {
            O365ServiceModification result = null;
            foreach (O365ServiceModification m in ServiceModifications)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(m.ServiceName, serviceName))
                {
                    result = m;
                    break;
                }
            }

            return result;
        }
    }
}
