/*
 * Holds pending changes to calendar permissions, each pairing an ADSI property operation with its
 * own copy of a permission. Entries are keyed by the trustee's Identifier. So reading, changing
 * the operation of, and removing an entry match only on the trustee, and the argument's access
 * right plays no part in finding it. Every public member rejects a null permission or a permission
 * without a trustee before doing anything.
 */
using System;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal class AdmExchangeCalendarPermissionModificationCollection : MultiValuedParameterModificationCollection<AdmExchangeCalendarPermission>, IAdmExchangeCalendarPermissionModificationCollection
    {
        public void Add(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmExchangeCalendarPermission permissionArg)
        {
            if (permissionArg == null)
            {
                throw new ArgumentNullException("permissionArg");
            }

            if (permissionArg.Trustee == null)
            {
                throw new ArgumentException(AdsiStrings.TrusteeNotSpecifiedInPermission);
            }

            // The argument is wrapped in a new permission so later changes to the caller's object,
            // including its access right, do not alter the stored entry.
            AdmExchangeCalendarPermission permission = new AdmExchangeCalendarPermission(permissionArg);

            MultiValuedParameterModification<AdmExchangeCalendarPermission> mod =
                new MultiValuedParameterModification<AdmExchangeCalendarPermission>(operationArg, permission);

            Add(mod);
        }

        public IAdmExchangeCalendarPermission GetItem(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg)
        {
            MultiValuedParameterModification<AdmExchangeCalendarPermission> itemMod = this[indexArg];

            operationArg = itemMod.Operation;
            // A new permission is returned, so a caller changing its access right does not change
            // the stored entry.
            return new AdmExchangeCalendarPermission(itemMod.Value);
        }

        public ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmExchangeCalendarPermission permissionArg)
        {
            if (permissionArg == null)
            {
                throw new ArgumentNullException("permissionArg");
            }

            if (permissionArg.Trustee == null)
            {
                throw new ArgumentException(AdsiStrings.TrusteeNotSpecifiedInPermission);
            }

            // The key comes from the trustee alone. A permission with the same trustee but a
            // different right still finds the stored entry.
            string key = GetKeyForItem(permissionArg);
            return this[key].Operation;
        }

        public void SetOperation(IAdmExchangeCalendarPermission permissionArg, ADS_PROPERTY_OPERATION_ENUM operationArg)
        {
            if (permissionArg == null)
            {
                throw new ArgumentNullException("permissionArg");
            }

            if (permissionArg.Trustee == null)
            {
                throw new ArgumentException(AdsiStrings.TrusteeNotSpecifiedInPermission);
            }

            string key = GetKeyForItem(permissionArg);
            // The operation is changed in place on the stored modification, and its permission
            // value is left untouched.
            this[key].Operation = operationArg;
        }

        public void Remove(IAdmExchangeCalendarPermission permissionArg)
        {
            if (permissionArg == null)
            {
                throw new ArgumentNullException("permissionArg");
            }

            if (permissionArg.Trustee == null)
            {
                throw new ArgumentException(AdsiStrings.TrusteeNotSpecifiedInPermission);
            }

            string key = GetKeyForItem(permissionArg);
            base.Remove(key);
        }

        /// <summary>
        /// The base keyed collection calls this to derive each entry's key from the permission it
        /// holds.
        /// </summary>
        protected override string GetKeyForItem(MultiValuedParameterModification<AdmExchangeCalendarPermission> item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            return GetKeyForItem(item.Value);
        }

        /// <summary>
        /// This is the factory the base class uses for new collections; returning this type keeps
        /// them castable to AdmExchangeCalendarPermissionModificationCollection.
        /// </summary>
        protected override MultiValuedParameterModificationCollection<AdmExchangeCalendarPermission> CreateEmptyCollection()
        {
            return new AdmExchangeCalendarPermissionModificationCollection();
        }

        /// <summary>
        /// The trustee is assumed non-null because the public callers check it first; the key is
        /// the trustee's Identifier.
        /// </summary>
        private static string GetKeyForItem(IAdmExchangeCalendarPermission permission)
        {
            AdmObjectReference trustee = AdmObjectReference.ToAdmObjectReference(permission.Trustee);
            return trustee.Identifier;
        }
    }
}
