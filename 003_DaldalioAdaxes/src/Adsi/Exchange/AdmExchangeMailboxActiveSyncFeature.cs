/*
 * Models the ActiveSync mailbox feature, which the base class ties to adm-MsExchActiveSyncEnabled.
 * It holds one Policy parameter and a mobile device collection that loads on first use. Device
 * state lives in a MobileDevicesHolder wrapped in a one-item Tuple. When that field is null,
 * DevicesHolderNotNull throws an unsupported-feature error, and most members return or skip
 * instead. MobileDevices serves cached devices, rethrows a cached failure, or fetches through the
 * loader that AcceptExchangeParametersLoader stored. LoadFromPropertyList fills the cache from
 * adm-MsExchMobileDevices or from additional data. SaveToPropertyList writes the devices back as
 * XML or passes a failure on through additional data.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Utils.ValueReferences;

    [Serializable]
    internal class AdmExchangeMailboxActiveSyncFeature :
        AdmExchangeMailboxFeature,
        IAdmExchangeMailboxActiveSyncFeature2
    {
        private const string PolicyName = "Policy";

        /// <summary>
        /// The Tuple starts with a null item, which means supported but nothing cached yet.
        /// DevicesHolder replaces the whole Tuple because Tuple items are read-only.
        /// </summary>
        private Tuple<object> devicesHolder = new Tuple<object>(null);

        public AdmExchangeMailboxActiveSyncFeature()
            : base("adm-MsExchActiveSyncEnabled")
        {
            // The Policy parameter maps to msExchMobileMailboxPolicyLink and is typed as an
            // ActiveSync mailbox policy reference.
            this.Parameters.Add(
                PolicyName,
                new AdmExchangeConfigurationObjectReferenceValueParameter(
                    "msExchMobileMailboxPolicyLink",
                    ExchangeConfigurationObjectReferenceType.ActiveSyncMailboxPolicy));
        }

        public IAdmObjectReference Policy
        {
            get
            {
                return ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).Value;
            }

            set
            {
                ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).Value = value;
            }
        }

        public bool PolicyModificationEnabled
        {
            get
            {
                return this.Parameters[PolicyName].ModificationEnabled;
            }

            set
            {
                this.Parameters[PolicyName].ModificationEnabled = value;
            }
        }

        public IAdmExchangeMobileDeviceCollection MobileDevices
        {
            get
            {
                // Throws the unsupported-feature error when the holder field is null.
                MobileDevicesHolder holder = this.DevicesHolderNotNull;

                // A cached failure is rethrown before anything else, so a failed fetch is not
                // retried until Reset, CopyFrom or an internal setter clears it.
                if (holder.Exception != null)
                {
                    throw holder.Exception;
                }

                if (holder.MobileDevices != null)
                {
                    return holder.MobileDevices;
                }

                IExchangeMailboxParametersLoader loader = holder.Loader;
                // Without a mailbox loader, the result is an empty collection, which is then
                // cached like a fetched one.
                if (loader == null)
                {
                    holder.MobileDevices = new AdmExchangeMobileDeviceCollection();
                    return holder.MobileDevices;
                }
                else
                {
                    try
                    {
                        // Locking on the loader makes concurrent fetches through the same loader
                        // object run one at a time.
                        lock (loader)
                        {
                            holder.MobileDevices = loader.FetchMobileDevices();
                        }

                        return holder.MobileDevices;
                    }
                    catch (Exception comEx)
                    {
                        // The failure is stored so that later reads rethrow it instead of fetching
                        // again.
                        holder.Exception = comEx;
                        throw;
                    }
                }
            }
        }

        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get
            {
                return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC;
            }
        }

        /// <summary>
        /// Stores the loader only if it also implements IExchangeMailboxParametersLoader, otherwise
        /// it stores null. A null loader makes MobileDevices return an empty collection. On an
        /// unsupported feature, the DirectoryComException is swallowed and only the base class
        /// keeps the loader.
        /// </summary>
        internal override void AcceptExchangeParametersLoader(IExchangeParametersLoader loader)
        {
            base.AcceptExchangeParametersLoader(loader);

            MobileDevicesHolder holder;
            try
            {
                holder = this.DevicesHolderNotNull;
            }
            catch (DirectoryComException)
            {
                return;
            }

            holder.Loader = loader as IExchangeMailboxParametersLoader;
        }

        internal override void ResolveValueReferences(
            ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);

            this.Parameters[PolicyName].ResolveContainedValueReferences(
                context,
                ExchangeParameterNames.ActiveSyncFeaturePolicy,
                warnings);
        }

        internal override ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
        {
            return new ExchangeMailboxActiveSyncFeatureAdditionalData();
        }

        /// <summary>
        /// Leaves the device cache alone on an unsupported feature. Otherwise it reads the devices'
        /// XML from the first value of adm-MsExchMobileDevices.
        /// </summary>
        internal override void LoadFromPropertyList(
            PropertyListSerializationContext context,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            base.LoadFromPropertyList(context, additionalData);

            if (this.devicesHolder == null)
            {
                return;
            }

            MobileDevicesHolder holder = this.DevicesHolderNotNull;

            IADsPropertyEntry entry;
            try
            {
                entry = (IADsPropertyEntry)context.PropertyList.Item("adm-MsExchMobileDevices");
            }
            catch (COMException ex)
            {
                // A missing property is treated as "no devices sent", while any other COM error
                // propagates.
                if (ex.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }

                entry = null;
            }

            if (entry != null)
            {
                string[] rawList = AdsPropertyEntry.ExtractRawValues<string>(entry);
                if (rawList.Length != 0)
                {
                    holder.MobileDevices = AdmExchangeMobileDeviceCollection.FromXml(rawList[0]);
                }
            }

            // When no devices arrived, a fetch failure carried in the additional data is cached,
            // so MobileDevices rethrows it.
            if (holder.MobileDevices == null && additionalData != null)
            {
                ExchangeMailboxActiveSyncFeatureAdditionalData featureData
                    = additionalData as ExchangeMailboxActiveSyncFeatureAdditionalData;

                if (featureData != null && featureData.MobileDevicesException != null)
                {
                    holder.Exception = featureData.MobileDevicesException;
                }
            }
        }

        internal override void SaveToPropertyList(
            PropertyListSerializationContext context,
            bool saveModificationsOnly,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

            this.SaveMobileDevicesToPropertyList(context, saveModificationsOnly, additionalData);
        }

        /// <summary>
        /// Clears both the cached devices and the cached failure but keeps the loader, so the next
        /// MobileDevices read fetches again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            var holder = this.DevicesHolder;
            if (holder != null)
            {
                holder.Exception = null;
                holder.MobileDevices = null;
            }
        }

        /// <summary>
        /// Any device reporting HasModifications counts as a modification. Devices that were never
        /// loaded count as unmodified.
        /// </summary>
        protected override bool ContainsModificationsCore
        {
            get
            {
                if (base.ContainsModificationsCore)
                {
                    return true;
                }

                MobileDevicesHolder holder = this.DevicesHolder;
                if (holder != null && holder.MobileDevices != null)
                {
                    foreach (AdmExchangeMobileDevice device in holder.MobileDevices)
                    {
                        if (device.HasModifications())
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Takes the source's cached devices and failure by reference, so both features then share
        /// one collection object. The loader is not copied. A source without a holder clears this
        /// feature's cache. On an unsupported feature, device state is skipped.
        /// </summary>
        protected override void CopyFrom(ExchangeParametersContainer source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            base.CopyFrom(source);

            AdmExchangeMailboxActiveSyncFeature anotherActiveSyncFeature = source as AdmExchangeMailboxActiveSyncFeature;
            if (anotherActiveSyncFeature == null)
            {
                return;
            }

            if (this.devicesHolder != null)
            {
                MobileDevicesHolder anotherHolder = anotherActiveSyncFeature.DevicesHolder;
                MobileDevicesHolder thisHolder = this.DevicesHolderNotNull;
                if (anotherHolder != null)
                {
                    thisHolder.MobileDevices = anotherHolder.MobileDevices;
                    thisHolder.Exception = anotherHolder.Exception;
                }
                else
                {
                    thisHolder.MobileDevices = null;
                    thisHolder.Exception = null;
                }
            }
        }

        internal AdmObjectReference PolicyInternal
        {
            get
            {
                return ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).ValueInternal;
            }

            set
            {
                ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).ValueInternal = value;
            }
        }

        /// <summary>
        /// The getter returns null on an unsupported feature. The setter goes through
        /// DevicesHolder, so it creates the holder, and the Tuple too when the field is null, and
        /// clears any cached failure.
        /// </summary>
        internal AdmExchangeMobileDeviceCollection MobileDevicesInternal
        {
            get
            {
                return this.devicesHolder != null ? this.DevicesHolderNotNull.MobileDevices : null;
            }

            set
            {
                var holder = this.DevicesHolder;
                if (holder == null)
                {
                    holder = new MobileDevicesHolder();
                    this.DevicesHolder = holder;
                }

                holder.MobileDevices = value;
                holder.Exception = null;
            }
        }

        /// <summary>
        /// Setting a failure clears the cached devices, just as setting devices clears the failure,
        /// so the holder keeps at most one of the two.
        /// </summary>
        internal Exception MobileDevicesException
        {
            get
            {
                return this.devicesHolder != null ? this.DevicesHolderNotNull.Exception : null;
            }

            set
            {
                var holder = this.DevicesHolder;
                if (holder == null)
                {
                    holder = new MobileDevicesHolder();
                    this.DevicesHolder = holder;
                }

                holder.Exception = value;
                holder.MobileDevices = null;
            }
        }

        /// <summary>
        /// Creates an empty holder on demand when supported, so callers always get one to fill.
        /// </summary>
        private MobileDevicesHolder DevicesHolderNotNull
        {
            get
            {
                if (this.devicesHolder == null)
                {
                    throw new DirectoryComException(
                        Strings.AdaxesServiceNotSupportFeature,
                        Interop.ComHresult.E_ADS_PROPERTY_NOT_SUPPORTED);
                }

                var holder = this.DevicesHolder;
                if (holder == null)
                {
                    holder = new MobileDevicesHolder();
                    this.DevicesHolder = holder;
                }

                return holder;
            }
        }

        private MobileDevicesHolder DevicesHolder
        {
            get
            {
                return this.devicesHolder != null
                    ? (MobileDevicesHolder)this.devicesHolder.Item1
                    : null;
            }

            set
            {
                this.devicesHolder = new Tuple<object>(value);
            }
        }

        /// <summary>
        /// Does nothing without a holder, or when only modifications are saved while parameter
        /// modifications are disabled. If devices are cached, they are written as XML to
        /// adm-MsExchMobileDevices. Otherwise a cached failure goes into additionalData, which must
        /// be the ExchangeMailboxActiveSyncFeatureAdditionalData that CreateEmptyAdditionalData
        /// makes.
        /// </summary>
        private void SaveMobileDevicesToPropertyList(
            PropertyListSerializationContext context,
            bool saveModificationsOnly,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            var holder = this.DevicesHolder;
            if (holder == null)
            {
                return;
            }

            if (!this.ParametersModificationsEnabled && saveModificationsOnly)
            {
                return;
            }

            if (holder.MobileDevices != null)
            {
                AdmExchangeMobileDeviceCollection collection = null;
                ADS_PROPERTY_OPERATION_ENUM operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;

                // Save only modified devices.
                if (saveModificationsOnly)
                {
                    // Collects only the modified devices and writes them with ADS_PROPERTY_UPDATE.
                    // If none are modified, nothing is written.
                    foreach (AdmExchangeMobileDevice mobileDevice in holder.MobileDevices)
                    {
                        if (mobileDevice.HasModifications())
                        {
                            if (collection == null)
                            {
                                collection = new AdmExchangeMobileDeviceCollection();
                            }

                            collection.Add(mobileDevice);
                        }
                    }

                    if (collection != null)
                    {
                        operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                    }
                }
                else
                {
                    // A full save writes every device. The operation is ADS_PROPERTY_UPDATE if any
                    // device is modified, and ADS_PROPERTY_NONE otherwise.
                    collection = holder.MobileDevices;
                    foreach (AdmExchangeMobileDevice mobileDevice in collection)
                    {
                        if (mobileDevice.HasModifications())
                        {
                            operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                            break;
                        }
                    }
                }

                if (collection != null)
                {
                    string xml = AdmExchangeMobileDeviceCollection.ToXml(collection);
                    AdsPropertyEntry entry = new AdsPropertyEntry(
                        "adm-MsExchMobileDevices",
                        ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                        operation,
                        new object[] { xml });

                    context.PropertyList.PutPropertyItem(entry);
                }
            }
            else if (holder.Exception != null)
            {
                ((ExchangeMailboxActiveSyncFeatureAdditionalData)additionalData)
                    .MobileDevicesException = holder.Exception;
            }
        }

        /// <summary>
        /// Holds the cached device collection, the cached fetch failure and the mailbox loader. The
        /// outer members keep the collection and the failure mutually exclusive.
        /// </summary>
        [Serializable]
        private class MobileDevicesHolder
        {
            private AdmExchangeMobileDeviceCollection mobileDevices;
            private Exception exception;
            private IExchangeMailboxParametersLoader loader;

            public AdmExchangeMobileDeviceCollection MobileDevices
            {
                get
                {
                    return this.mobileDevices;
                }

                set
                {
                    this.mobileDevices = value;
                }
            }

            public Exception Exception
            {
                get
                {
                    return this.exception;
                }

                set
                {
                    this.exception = value;
                }
            }

            public IExchangeMailboxParametersLoader Loader
            {
                get
                {
                    return this.loader;
                }

                set
                {
                    this.loader = value;
                }
            }
        }
    }
}
