using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ExtendingObjects.Sync;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// An abstract base for decorators on a concrete <see cref="AdmObject"/>.
    /// </summary>
    internal abstract class AdmObjectDecorator
    {
        private readonly AdmObject admObject;
        /// <summary>
        /// Starts as the caller's instance, which may be null; it is fetched on first use and then
        /// kept, so later calls never fetch again.
        /// </summary>
        private IAdmObject extendingObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmObjectDecorator"/> class.
        /// </summary>
        /// <param name="admObject">The underlying <see cref="AdmObject"/> being decorated.</param>
        /// <param name="extendingObject">The object that should be initially used for fetching the extending object.</param>
        protected AdmObjectDecorator(AdmObject admObject, IAdmObject extendingObject)
        {
            this.admObject = admObject;
            this.extendingObject = extendingObject;
        }

        /// <summary>
        /// Gets the underlying <see cref="AdmObject"/> being decorated.
        /// </summary>
        protected AdmObject AdmObject
        {
            get { return this.admObject; }
        }

        /// <summary>
        /// Lazily gets the object that is used to store the extended attributes.
        /// </summary>
        /// <param name="createIfNotExist">Specifies whether a new extending object should be created if it does not already exist again the extended management object.</param>
        /// <returns>The object that is used to store the extended attributes; or <c>null</c> if it does not exist.</returns>
        protected IAdmObject GetExtendingObject(bool createIfNotExist)
        {
            // A null result from the fetch is not cached, so a later call can still create the
            // object when createIfNotExist is true.
            if (this.extendingObject == null)
            {
                this.extendingObject = this.admObject.FetchExtendingObject(GetExtendingObjectPreloadProperties(), createIfNotExist);
            }
            return this.extendingObject;
        }

        /// <summary>
        /// Gets the property names to preload on the extending object when it is automatically loaded during saving sync options.
        /// </summary>
        protected virtual string[] GetExtendingObjectPreloadProperties()
        {
            return null;
        }

        /// <summary>
        /// Saves the sync options on the extending object using the specified <see cref="AdsPropertyEntry"/>.
        /// </summary>
        /// <param name="mods">The <see cref="AdsPropertyEntry"/>[] with sync options to save.</param>
        protected void SaveSyncExtendingObjectModifications(AdsPropertyEntry[] mods)
        {
            IAdmObject extendingObject = GetExtendingObject(true);
            ExtendingObjectSyncPair pair =  ExtendingObjectSyncPair.Create(extendingObject);
            // A pair with no secondary gets one from the sync partner's extending object, created
            // if needed, so that both sides receive the same modifications.
            if (pair.Secondary == null)
            {
                AdmObject syncPartner = (AdmObject)this.AdmObject.GetSyncPartner(true);
                if (syncPartner != null)
                {
                    pair = new ExtendingObjectSyncPair(extendingObject, syncPartner.FetchExtendingObject(GetExtendingObjectPreloadProperties(), true));
                }
            }
            SaveSyncExtendingObjectModifications(pair, mods);
        }

        /// <summary>
        /// Saves the sync options on the specified <see cref="ExtendingObjectSyncPair"/> using the specified <see cref="AdsPropertyEntry"/>.
        /// </summary>
        /// <param name="pair">The <see cref="ExtendingObjectSyncPair"/> on which to save the sync options.</param>
        /// <param name="mods">The <see cref="AdsPropertyEntry"/>[] with sync options to save.</param>
        protected static void SaveSyncExtendingObjectModifications(ExtendingObjectSyncPair pair, AdsPropertyEntry[] mods)
        {
            pair.Primary.ModifyProperties(mods, pair.Secondary);
        }

        /// <summary>
        /// A helper class for constructing the required array of <see cref="AdsPropertyEntry"/> to use whenever setting sync options on an extended management object.
        /// </summary>
        protected class ModificationsBuilder
        {
            private readonly List<AdsPropertyEntry> modifications = new List<AdsPropertyEntry>();

            /// <summary>
            /// Adds the specified entry to the list of modifications.
            /// </summary>
            /// <param name="property">The property name.</param>
            /// <param name="value">The property value.</param>
            /// <returns>The current instance so that calls can be chained.</returns>
            public ModificationsBuilder Add(string property, object value)
            {
                // The single-value overload replaces the whole property value, using an update
                // operation.
                return Add(property, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, value);
            }

            /// <summary>
            /// Returns an array of <see cref="AdsPropertyEntry"/> constructed from the individual entries.
            /// </summary>
            /// <returns>The array of <see cref="AdsPropertyEntry"/> elements.</returns>
            public AdsPropertyEntry[] GetResult()
            {
                return this.modifications.ToArray();
            }

            /// <summary>
            /// Adds the specified entry to the list of modifications.
            /// </summary>
            /// <param name="property">The property name.</param>
            /// <param name="controlCode">The control code.</param>
            /// <param name="values">The property values.</param>
            /// <returns>The current instance so that calls can be chained.</returns>
            public ModificationsBuilder Add(string property, ADS_PROPERTY_OPERATION_ENUM controlCode, params object[] values)
            {
                AdsPropertyEntry e = AdsPropertyEntry.Create(property, controlCode, values);
                modifications.Add(e);
                return this;
            }
        }
    }
}
