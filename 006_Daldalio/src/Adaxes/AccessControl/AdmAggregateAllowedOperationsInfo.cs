/*
 * Provides a COM-visible, marshal-by-reference base for objects that report which operations are
 * allowed across a set of objects, through the aggregate-info interfaces it implements. Derived
 * classes answer every permission query. The base keeps the object types given to its constructor
 * for internal callers and formats the extended-right GUIDs from GetGrantedExtendedRightsCore as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;



namespace Daldalio.Adaxes.AccessControl
{
    [ComVisible(true)]
    public abstract class AdmAggregateAllowedOperationsInfo : Remoting.AdmMarshalByRefObject,
        IAdmAggregateAllowedOperationsInfo4, IAdmAggregateExchangeAllowedOperationsInfo
    {
        public abstract bool CanAnyObjectBeMoved();

        public abstract bool CanAnyObjectBeRenamed();

        public abstract bool CanAnyObjectBeCreated();

        public abstract bool CanPropertyBeModified(string propertyNameArg);

        public abstract bool CanAnyObjectBeDeleted();

        public abstract bool CanAnyObjectBeAddedAsMember();

        public abstract bool CanAnyDeletedObjectBeRestored();

        public abstract bool CanPropertyOfObjectTypeBeModified(string objectTypeArg, string propertyNameArg);

        public abstract string[] GetObjectTypesAllowedToBeCreated();

        public abstract string[] GetObjectTypesAllowedToBeDeleted();

        public abstract string[] GetObjectTypesAllowedToBeRenamed();

        public abstract string[] GetObjectTypesAllowedToBeRestoredFromDeleted();

        public abstract string[] GetObjectTypesAllowedToBeMoved();

        public abstract void PindIAdmAggregateAllowedOperationsInfo4();

        public abstract Interop.Adsi.Exchange.ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations();

        /// <summary>
        /// Derived classes return the GUIDs of the granted extended rights;
        /// GetGrantedExtendedRights converts them into strings for COM callers.
        /// </summary>
        protected abstract ICollection<Guid> GetGrantedExtendedRightsCore();

        /// <summary>
        /// Kept exactly as passed to the constructor and exposed internally through ObjectTypes.
        /// </summary>
        private string[] objectTypes;


        protected AdmAggregateAllowedOperationsInfo(string[] objectTypes)
        {
            this.objectTypes = objectTypes;
        }

        /// <summary>
        /// Fills an array the same size as the collection, in the collection's enumeration order.
        /// The empty format string gives the same output as "D": 32 hex digits in hyphenated
        /// 8-4-4-4-12 groups.
        /// </summary>
        public string[] GetGrantedExtendedRights()
        {
            ICollection<Guid> ids = GetGrantedExtendedRightsCore();

            string[] result = new string[ids.Count];
            int i = 0;
            foreach (Guid id in ids)
            {
                result[i] = id.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);
                i++;
            }
            return result;
        }

        /// <summary>
        /// These ping members of the versioned interfaces have empty bodies and do nothing when
        /// called.
        /// </summary>
        public void PingIAdmAggregateAllowedOperationsInfo2()
        {
        }

        public void PingIAdmAggregateAllowedOperationsInfo3()
        {
        }

        public void PingIAdmAggregateExchangeAllowedOperationsInfo()
        {
        }

        internal string[] ObjectTypes
        {
            get { return objectTypes; }
        }
    }
}
