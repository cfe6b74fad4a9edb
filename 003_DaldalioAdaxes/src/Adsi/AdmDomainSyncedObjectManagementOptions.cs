using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Specifies which remote objects are managed by a local Adaxes instance.
    /// </summary>
    [Guid("D41CA364-7AFE-4513-92E1-9A6F09717F1A")]
    [ComVisible(true)]
    [Serializable]
    public class AdmDomainSyncedObjectManagementOptions : IAdmDomainSyncedObjectManagementOptions
    {
        /// <summary>
        /// Stored as the single property value that stands for managing objects of all synchronized
        /// domains.
        /// </summary>
        private const string manageAllObjectsFromSyncedDomains = "*";

        private ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM managementType;
        private string[] managedDomains;

        /// <summary>
        /// Creates an object and initializes all its propties with their default values.
        /// </summary>
        public AdmDomainSyncedObjectManagementOptions()
        {
        }

        /// <summary>
        /// Rebuilds the options from stored property values; this is the inverse of
        /// ConvertToPropertyValuesCore.
        /// </summary>
        internal AdmDomainSyncedObjectManagementOptions(string[] propertyValues)
        {
            // A missing or empty value list reads back as managing nothing, which matches the null
            // that ConvertToPropertyValuesCore writes for that type.
            if (propertyValues == null || propertyValues.Length == 0)
            {
                managementType = ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGENOTHING;
                managedDomains = null;
            }
            else if (propertyValues.Length == 1 && propertyValues[0] == manageAllObjectsFromSyncedDomains)
            {
                managementType = ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGEALLDOMAINS;
                managedDomains = null;
            }
            else
            {
                managementType = ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGESPECIFICDOMAINS;
                // Any other value list, including one that holds "*" alongside domain names, is
                // kept as a list of specific domains, so "*" only means all domains when it is the
                // sole value.
                managedDomains = propertyValues;
            }
        }

        /// <summary>
        /// Creates and initializes the object.
        /// </summary>
        /// <param name="managementType">One of the ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM values.</param>
        /// <param name="managedDomains">An array of DNS names of domains whose objects should be managed.</param>
        public AdmDomainSyncedObjectManagementOptions(
            ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM managementType,
            string[] managedDomains)
        {
            this.managementType = managementType;
            // The array is stored as given and is not checked against the management type.
            this.managedDomains = managedDomains;
        }

        /// <summary>
        /// Specifies remote objects that should be managed by this Adaxes service.
        /// </summary>
        public ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM ManagementType
        {
            get { return managementType; }
            set { managementType = value; }
        }

        /// <summary>
        /// Specifies DNS names of enterprise domains whose objects should be managed by this Adaxes instance.
        /// </summary>
        public string[] ManagedDomains
        {
            get { return managedDomains; }
            set { managedDomains = value; }
        }

        /// <summary>
        /// Accepts any implementation of the interface, not just this class.
        /// </summary>
        internal static string[] ConvertToPropertyValues(IAdmDomainSyncedObjectManagementOptions management)
        {
            return ConvertToPropertyValuesCore(management);
        }

        internal string[] ConvertToPropertyValues()
        {
            return ConvertToPropertyValues(this);
        }

        /// <summary>
        /// Maps the options to stored values: nothing gives null, all domains gives { "*" }, and
        /// any other type returns ManagedDomains unchanged, which may itself be null.
        /// </summary>
        private static string[] ConvertToPropertyValuesCore(IAdmDomainSyncedObjectManagementOptions management)
        {
            if (management.ManagementType == ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGENOTHING)
            {
                return null;
            }
            if (management.ManagementType == ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM.ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGEALLDOMAINS)
            {
                return new string[] { manageAllObjectsFromSyncedDomains };
            }

            return management.ManagedDomains;
        }
    }
}
