/*
 * Describes Microsoft 365 license SKUs and the services each SKU contains. Values are set once
 * through the constructors and exposed only through getters. An M365SkuInfo keeps the list of
 * M365ServiceInfo items it was given and hands callers a read-only view of that list.
 */
using System.Collections.Generic;


namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365
{
    public class M365ServiceInfo
    {
        private readonly string serviceName;
        private readonly string serviceDisplayName;
        private readonly bool enabled;
        private readonly bool isAutoAssignable; 

        public M365ServiceInfo(string serviceName, string serviceDisplayName, bool enabled, bool isAutoAssignable)
        {
            this.serviceName = serviceName;
            this.serviceDisplayName = serviceDisplayName;
            this.enabled = enabled;
            this.isAutoAssignable = isAutoAssignable;
        }

        public string ServiceName
        {
            get { return serviceName; }
        }

        public string ServiceDisplayName
        {
            get { return serviceDisplayName; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public bool IsAutoAssignable
        {
            get { return isAutoAssignable; }
        }
    }

    /// <summary>
    /// Describes one license SKU and the services it bundles.
    /// </summary>
    public class M365SkuInfo
    {
        private readonly string skuPartNumber;
        private readonly string displayName;
        private readonly bool isUnavailable;
        private readonly List<M365ServiceInfo> services;

        public M365SkuInfo(string skuPartNumber, string displayName, bool isUnavailable,
            List<M365ServiceInfo> services)
        {
            this.skuPartNumber = skuPartNumber;
            this.displayName = displayName;
            this.isUnavailable = isUnavailable;
            // A null services list is replaced with an empty list, so Services never returns null.
            this.services = services ?? new List<M365ServiceInfo>();
        }

        public string SkuPartNumber
        {
            get { return skuPartNumber; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public bool IsUnavailable
        {
            get { return isUnavailable; }
        }

        public IReadOnlyList<M365ServiceInfo> Services
        {
            // Each call creates a new read-only wrapper around the stored list. Callers cannot add
            // or remove items through the wrapper, but it still shows later changes made to the
            // list that was passed to the constructor, because that list is stored without
            // copying.
            get { return services.AsReadOnly(); }
        }

    }

}
