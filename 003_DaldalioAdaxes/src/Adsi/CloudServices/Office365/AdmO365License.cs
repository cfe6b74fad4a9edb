/*
 * Holds one license's state: its SKU, whether it is assigned, whether that assignment is to be
 * applied, and an optional list of service assignments. Instances are built directly from a SKU
 * and services, or copied from any IAdmO365License, in which case services are copied only when
 * the source also implements IAdmO365License2. ToAdmLicense uses that copy constructor only for
 * foreign implementations. Equals and GetHashCode both cover every field, including the services
 * in list order.
 */
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    [Serializable]
    internal class AdmO365License : IAdmO365License2
    {
        private AdmO365SkuInfo sku;
        private bool assigned;
        private bool assignedModificationEnabled;

        /// <summary>
        /// Stays null until a non-empty array is passed in or AddService is called; Equals treats a
        /// null list and an empty list as different.
        /// </summary>
        private List<AdmO365ServiceAssignment> services;


        public AdmO365License()
        {
        }

        public AdmO365License(AdmO365SkuInfo sku, AdmO365ServiceAssignment[] services)
        {
            this.sku = sku;

            // An empty array leaves the list null, so licenses built from null and from an empty
            // array compare equal.
            if (services != null && services.Length > 0)
            {
                this.services = new List<AdmO365ServiceAssignment>(services.Length);
                this.services.AddRange(services);
            }
        }

        public AdmO365License(IAdmO365License prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            sku = new AdmO365SkuInfo(prototype.Sku);
            assigned = prototype.Assigned;
            assignedModificationEnabled = prototype.AssignedModificationEnabled;

            // Prototypes that only implement IAdmO365License yield a license with no services at
            // all.
            IAdmO365License2 prototype2 = prototype as IAdmO365License2;
            if (prototype2 != null)
            {
                IAdmO365ServiceAssignment[] serviceAssignments = prototype2.Services;
                if (serviceAssignments != null && serviceAssignments.Length > 0)
                {
                    services = new List<AdmO365ServiceAssignment>(serviceAssignments.Length);
                    foreach (IAdmO365ServiceAssignment serviceAssignment in serviceAssignments)
                    {
                        services.Add(new AdmO365ServiceAssignment(serviceAssignment));
                    }
                }
            }
        }


        #region IAdmO365License Members


        public IAdmO365SkuInfo Sku
        {
            get
            {
                return sku;
            }
        }

        public bool Assigned
        {
            get
            {
                return assigned;
            }
            set
            {
                // Changing the value also turns on the modification flag, e.g. false to true sets
                // it; assigning the same value leaves the flag as it was, so it can stay false.
                if (assigned != value)
                {
                    assigned = value;
                    assignedModificationEnabled = true;
                }
            }
        }

        public bool AssignedModificationEnabled
        {
            get
            {
                return assignedModificationEnabled;
            }
            set
            {
                assignedModificationEnabled = value;
            }
        }


        #endregion

        #region IAdmO365License2 Members


        public IAdmO365ServiceAssignment[] Services
        {
            get
            {
                // Returns an empty array rather than null, so callers can iterate without a null
                // check.
                if (services == null)
                {
                    return new IAdmO365ServiceAssignment[0];
                }

                // A new array is built on each call, so adding or removing entries in it never
                // changes this license's list.
                IAdmO365ServiceAssignment[] serviceAssignments = new IAdmO365ServiceAssignment[services.Count];
                for (int i = 0; i < services.Count; i++)
                {
                    serviceAssignments[i] = services[i];
                }

                return serviceAssignments;
            }
        }


        #endregion


        public override string ToString()
        {
            return Sku.SkuPartNumber;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            AdmO365License license = (obj as AdmO365License);
            if (ReferenceEquals(license, null))
            {
                return false;
            }

            // The SKU comparison relies on AdmO365SkuInfo's own Equals, not on reference identity.
            if (!Object.Equals(sku, license.sku) || assigned != license.assigned || assignedModificationEnabled != license.assignedModificationEnabled)
            {
                return false;
            }

            // The case when any of the lists is not initialized
            if ((services != null && license.services == null) || (services == null && license.services != null))
            {
                return false;
            }

            if (services != null && license.services != null)
            {
                // The comparison is order-sensitive: the same services in a different order make
                // the licenses unequal.
                if (!services.SequenceEqual(license.services))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the fields by multiplying by 397 and XOR-ing, folding in each service
                // in list order so that equal licenses get equal hashes.
                int result = (sku != null ? sku.GetHashCode() : 0);
                result = (result * 397) ^ assigned.GetHashCode();
                result = (result * 397) ^ assignedModificationEnabled.GetHashCode();

                if (services != null)
                {
                    foreach (AdmO365ServiceAssignment serviceAssignment in services)
                    {
                        result = (result * 397) ^ serviceAssignment.GetHashCode();
                    }
                }

                return result;
            }
        }


        /// <summary>
        /// A null service is ignored, and the list is created on first use.
        /// </summary>
        internal void AddService(AdmO365ServiceAssignment service)
        {
            if (service == null)
            {
                return;
            }

            if (services == null)
            {
                services = new List<AdmO365ServiceAssignment>();
            }

            services.Add(service);
        }


        internal static AdmO365License ToAdmLicense(IAdmO365License source)
        {
            if (source == null)
            {
                return null;
            }
            // An AdmO365License comes back as the same instance, not a copy, so later changes to
            // the result also reach the caller's object.
            AdmO365License result = source as AdmO365License;
            if (result != null)
            {
                return result;
            }
            return new AdmO365License(source);
        }
    }
}
