/*
 * Immutable SKU record: part number, display name, an unavailable flag and the SKU's services. The
 * service list is empty, not null, when the source supplied none. AdmO365ContainerWrapper builds
 * plain SKU-info entries and unavailable entries this way.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class O365SkuInfo
    {
        private string skuPartNumber;
        private string displayName;
        private bool isUnavailable;
        private List<O365ServiceInfo> services;
        public O365SkuInfo(string skuPartNumber, string displayName, bool isUnavailable, List<O365ServiceInfo> services)
        {
            this.skuPartNumber = skuPartNumber;
            this.displayName = displayName;
            this.isUnavailable = isUnavailable;
            this.services = services ?? new List<O365ServiceInfo>();
        }

        public string SkuPartNumber { get { return this.skuPartNumber; } }
        public string DisplayName { get { return this.displayName; } }
        public bool IsUnavailable { get { return this.isUnavailable; } }
        /// <summary>
        /// Each read returns a new read-only view of the stored list.
        /// </summary>
        public IReadOnlyList<O365ServiceInfo> Services { get { return this.services.AsReadOnly(); } }
    }
}
