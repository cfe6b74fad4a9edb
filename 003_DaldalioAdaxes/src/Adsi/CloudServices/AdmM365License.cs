/*
 * Represents one license in an account's license set: its SKU, whether it is assigned, whether
 * that assignment is marked as a modification, and the service assignments under it. Changing
 * Assigned through its setter also raises the modification flag. Copies are made shallowly from a
 * SKU and an array of service assignments, or deeply from any IAdmM365License, which clones the
 * SKU and each service. Equality and hashing cover every field, and service order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [Serializable]
    internal class AdmM365License : IAdmM365License
    {
        #region Construction/destruction

        public AdmM365License()
        {

        }

        public AdmM365License(AdmM365SkuInfo sku, AdmM365ServiceAssignment[] services)
        {
            this.sku = sku;
            // An absent or empty array leaves services null rather than an empty list, and the
            // Services getter turns null into an empty array; the assignment objects are shared
            // with the caller's array, not cloned.
            if (services != null && services.Length > 0)
            {
                this.services = new List<AdmM365ServiceAssignment>(services.Length);
                this.services.AddRange(services);
            }
        }

        public AdmM365License(IAdmM365License prototype)
        {
            if (null == prototype)
            {
                throw new ArgumentNullException("prototype");
            }
            this.sku = new AdmM365SkuInfo(prototype.Sku);
            // Both flags are copied into the fields directly, not through the Assigned setter, so
            // a copy keeps the prototype's modification flag instead of having it forced on.
            this.assigned = prototype.Assigned;
            this.assignedModificationEnabled = prototype.AssignedModificationEnabled;

            var servicesSource = prototype.Services;
            if (servicesSource != null && servicesSource.Length > 0)
            {
                this.services = new List<AdmM365ServiceAssignment>(servicesSource.Length);
                foreach (var s in servicesSource)
                {
                    this.services.Add(new AdmM365ServiceAssignment(s));
                }
            }
        }

        #endregion

        #region IAdmM365License Members

        public IAdmM365SkuInfo Sku => sku;

        public bool Assigned
        {
            get => assigned;
            set
            {
                // Setting the current value again does nothing, so only an actual change raises
                // the modification flag; the flag is never cleared here, only through
                // AssignedModificationEnabled.
                if (assigned != value)
                {
                    assigned = value;
                    assignedModificationEnabled = true;
                }
            }
        }

        public bool AssignedModificationEnabled
        {
            get => assignedModificationEnabled;
            set => assignedModificationEnabled = value;
        }

        public IAdmM365ServiceAssignment[] Services
        {
            get
            {
                if (services == null)
                {
                    return new IAdmM365ServiceAssignment[] {};
                }

                // A new array is built on each call, so callers cannot add or remove entries in
                // the internal list, though the assignment objects they receive are the live ones.
                var result = new IAdmM365ServiceAssignment[services.Count];
                for (var i = 0; i < services.Count; i++)
                {
                    result[i] = services[i];
                }
                return result;
            }
        }
        
        #endregion

        /// <inheritdoc />
        public override string ToString()
        {
            return Sku.SkuPartNumber;
        }

        #region Comparison and hashing

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var license = obj as AdmM365License;
            if (license == null)
            {
                return false;
            }

            if (!Equals(this.sku, license.sku) ||
                this.assigned != license.assigned ||
                this.assignedModificationEnabled != license.assignedModificationEnabled)
            {
                return false;
            }

            // This class only ever creates the list with at least one entry, so null on one side
            // and not the other means one license has services and the other has none.
            if (this.services != null && license.services != null)
            {
                if (!this.services.SequenceEqual(license.services))
                {
                    return false;
                }
            }
            else if (this.services != null || license.services != null)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var result = (this.sku != null ? this.sku.GetHashCode() : 0);
            // Each step multiplies by 397 and XORs in the next value; services are folded in list
            // order, which matches the order-sensitive SequenceEqual in Equals.
            result = (result * 397) ^ this.assigned.GetHashCode();
            result = (result * 397) ^ this.assignedModificationEnabled.GetHashCode();
            if (this.services != null)
            {
                foreach (var service in this.services)
                {
                    result = (result * 397) ^ service.GetHashCode();
                }
            }
            return result;
        }

        #endregion

        internal void AddService(AdmM365ServiceAssignment service)
        {
            // Null is ignored, and the list is created on first use.
            if (service == null) return;
            if (services == null)
            {
                services = new List<AdmM365ServiceAssignment>();
            }
            services.Add(service);
        }

        internal static AdmM365License ToAdmLicense(IAdmM365License source)
        {
            if (source == null)
            {
                return null;
            }

            // An instance of this class is returned as is, not copied, so edits to the result
            // affect the caller's object; other implementations are deep-copied.
            var result = source as AdmM365License;
            if (result != null)
            {
                return result;
            }

            return new AdmM365License(source);
        }

        #region Private data

        private AdmM365SkuInfo sku;
        private bool assigned;
        private bool assignedModificationEnabled;
        private List<AdmM365ServiceAssignment> services;

        #endregion
    }
}
