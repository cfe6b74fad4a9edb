using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization.Formatters;
using System.Linq;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Exchange mailbox features collection implementation.
    /// </summary>
    [Serializable]
    class AdmExchangeMailboxFeatureCollection : AdmExchangeParametersContainer, 
        IAdmExchangeMailboxFeatureCollection
    {
        #region AdmExchangeMailboxFeatureCollection members

        // allows to store feature objects without associated destination
        private List<AdmExchangeMailboxFeature> features =
            new List<AdmExchangeMailboxFeature>();

        /// <summary>
        /// Fixed order in which SynchronizeFeaturesWithExchangeVersions rebuilds the collection, so
        /// after a sync the index order follows this list, not the order features were added. A
        /// type missing here is dropped by every sync, even when the version rules expect it.
        /// </summary>
        private static readonly ReadOnlyCollection<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM> AllFeatureTypes = new ReadOnlyCollection<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM>(new[]
        {
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS,
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN
        });
        #endregion


        #region Default constructor

        public AdmExchangeMailboxFeatureCollection() {}

        #endregion


        #region IAdmExchangeMailboxFeatureCollection Members

          /// <summary>
        /// Gets the count of features in the collection.
        /// </summary>
        /// <returns>
        /// The count of features in the collection.
        /// </returns>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        public int Count
        {
            get { return features.Count; }
        }


        /// <summary>
        /// Adds the new feature to the Exchange object.
        /// </summary>
        /// <param name="featureArg">A feature.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="featureArg"/> is null.
        /// </exception>
        /// <exception cref="Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException">
        /// The feature of this type is already in the collection.
        /// HRESULT : 0x80005008.
        /// </exception>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        void IAdmExchangeMailboxFeatureCollection.Add(
            IAdmExchangeMailboxFeature featureArg)
        {
            // Only AdmExchangeMailboxFeature instances can be stored; any other implementation of
            // the interface is refused with the same HRESULT used for a duplicate type.
            if (featureArg == null)
            {
                throw new ArgumentNullException("featureArg");
            }

            var feature = featureArg as AdmExchangeMailboxFeature;
            if (feature == null)
            {
                throw new ComExceptionBuilder(
                    unchecked((int)0x80005008), null).CreateException();
            }

            Add(feature);
        }


        /// <summary>
        /// Creates a new mailbox feature instance that supports passed <paramref name="featureTypeArg"/>.
        /// This method doesn't add the created feature to the collection.
        /// </summary>
        /// <param name="featureTypeArg">The type of the feature to create.</param>
        /// <returns>
        /// The created feature.
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The passed <paramref name="featureTypeArg"/> is invalid.
        /// </exception>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        /// <seealso cref="ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM"/>
        IAdmExchangeMailboxFeature IAdmExchangeMailboxFeatureCollection.Create(
            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg)
        {
            return Create(featureTypeArg);
        }


        /// <summary>
        /// Empties the collection.
        /// </summary>
        public void Clear()
        {
            // Both stores must be cleared together; the keyed containers and the features list are
            // kept in step by Add and Remove.
            ParameterContainers.Clear();
            features.Clear();
        }


        /// <summary>
        /// Gets the feature by type.
        /// </summary>
        /// <param name="featureTypeArg">The feature type.</param>
        /// <returns>
        /// The feature of specified type from the collection.
        /// If the requested feature does not exist in the collection, null will be returned.
        /// </returns>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        /// <seealso cref="ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM"/>
        public IAdmExchangeMailboxFeature GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg)
        {
            return this[featureTypeArg];
        }


        /// <summary>
        /// Gets the feature by the index.
        /// </summary>
        /// <param name="indexArg">The index of the feature in the collection.</param>
        /// <returns>
        /// The feature with passed <paramref name="indexArg"/> in the collection.
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="indexArg"/> is less than zero.-or-<paramref name="indexArg"/> is equal to or greater than <see cref="P:Adaxes.Exchange.MailboxFeatureCollection.Count"/>.
        /// </exception>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        public IAdmExchangeMailboxFeature GetItemByIndex(int indexArg)
        {
            return this[indexArg];
        }


        /// <summary>
        /// Removes the feature from the collection.
        /// </summary>
        /// <param name="featureTypeArg">The feature type.</param>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        /// <seealso cref="ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM"/>
        public void Remove(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg)
        {
            var name = ConvertFeatureTypeToName(featureTypeArg);
            // Removing a type that is not present does nothing instead of throwing.
            if (!ParameterContainers.ContainsKey(name))
            {
                return;
            }

            var feature = (AdmExchangeMailboxFeature)ParameterContainers[name];
            ParameterContainers.Remove(name);
            features.Remove(feature);
        }


        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An <see cref="System.Collections.IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return features.GetEnumerator();
        }

        #endregion


        #region AdmExchangeParametersContainer overrides

        protected override bool IsModificationEnabledDefaultValue
        {
            get { return true; }
        }


        /// <summary>
        /// Loads the collection from Property List.
        /// </summary>
        /// <param name="context">The Property List deserialization context.</param>
        /// <param name="additionalData">Additional data used for deserialization.</param>
        internal override void LoadFromPropertyList(PropertyListSerializationContext context,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            // Features are created and added before the base load, so the base loader finds a
            // container under each saved type key to fill. Without additional data no features are
            // created.
            if (additionalData != null)
            {
                var featureTypes =
                    ((AdmExchangeFeatureCollectionAdditionalData)additionalData).FeatureTypes;
                foreach (var featureType in featureTypes)
                {
                    var feature = Create(featureType);
                    Add(feature);
                }
            }

            base.LoadFromPropertyList(context, additionalData);
        }


        /// <summary>
        /// Saves the collection to Property List.
        /// </summary>
        /// <param name="context">The Property List serialization context.</param>
        /// <param name="saveModificationsOnly">If true, saves only modified parameters.</param>
        /// <param name="additionalData">Additional data used for serialization.</param>
        internal override void SaveToPropertyList(PropertyListSerializationContext context,
            bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
        {
            // The cast assumes additionalData came from CreateEmptyAdditionalData; any other type
            // throws InvalidCastException, and null throws when the types are added.
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

            var data = (AdmExchangeFeatureCollectionAdditionalData)additionalData;
            foreach (var feature in features)
            {
                // Types are written in list order, and LoadFromPropertyList rebuilds the features
                // from this list.
                data.FeatureTypes.Add(feature.FeatureType);
            }
        }


        internal override ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
        {
            return new AdmExchangeFeatureCollectionAdditionalData();
        }


        /// <summary>
        /// Only parameter modification is switched on for each feature; nothing else about the
        /// feature changes.
        /// </summary>
        internal override void EnableChildContainerModifications()
        {
            foreach (var feature in features)
            {
                feature.ParametersModificationsEnabled = true;
            }
        }

        #endregion


        #region Public helpers

        /// <summary>
        /// Gets the <see cref="AdmExchangeMailboxFeature"/> with the specified feature type.
        /// </summary>
        /// <value>
        /// The feature with the specified type.
        /// </value>
        public AdmExchangeMailboxFeature this[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType]
        {
            get
            {
                var featureName = ConvertFeatureTypeToName(featureType);
                // Unlike GetItemByType's doc, this indexer hands a missing type straight to the
                // ParameterContainers lookup, so what comes back for an absent type depends on
                // that container.
                return (AdmExchangeMailboxFeature)ParameterContainers[featureName];
            }
        }


        /// <summary>
        /// Gets the <see cref="AdmExchangeMailboxFeature"/> with the specified index.
        /// </summary>
        /// <value>
        /// The feature with the specified index.
        /// </value>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Invalid <paramref name="index"/>.
        /// </exception>
        public AdmExchangeMailboxFeature this[int index]
        {
            get
            {
                return features[index];
            }
        }

        #endregion


        #region Internal methods

        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="featureArg"/> is null.
        /// </exception>
        /// <exception cref="Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException">
        /// The feature of this type is already in the collection.
        /// HRESULT : 0x80005008.
        /// </exception>

        public void Add(AdmExchangeMailboxFeature featureArg)
        {
            if (featureArg == null)
            {
                throw new ArgumentNullException("featureArg");
            }

            // Keys are the feature type's integer value as invariant-culture text, so each type
            // occupies one slot and a second feature of the same type is refused.
            var key = ConvertFeatureTypeToName(featureArg.FeatureType);
            if (ParameterContainers.ContainsKey(key))
            {
                throw new DirectoryComException(
                    AdsiStrings.ErrorCollectionContainsFeature,
                    unchecked((int)0x80005008));
            }

            // The keyed container is written first and the list second, so list order is insertion
            // order.
            ParameterContainers.Add(key, featureArg);
            features.Add(featureArg);
        }


        /// <summary>
        /// Determines whether the collection contains an item with the type specified
        /// </summary>
        /// <param name="featureTypeArg">The feature type.</param>
        /// <returns>
        /// True if the collection contains an item with the specified type.
        /// </returns>
        /// <seealso cref="IAdmExchangeMailboxFeature"/>
        /// <seealso cref="ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM"/>
        public bool Contains(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg)
        {
            var key = ConvertFeatureTypeToName(featureTypeArg);
            return ParameterContainers.ContainsKey(key);
        }


        /// <summary>
        /// Creates a new mailbox feature instance that supports passed <paramref name="featureTypeArg"/>.
        /// This method doesn't add the created feature to the collection.
        /// </summary>
        /// <param name="featureTypeArg">The type of the feature to create.</param>
        /// <returns>
        /// The created feature.
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The passed <paramref name="featureTypeArg"/> is invalid.
        /// </exception>
        public AdmExchangeMailboxFeature Create(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg)
        {
            switch (featureTypeArg)
            {
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                    return new AdmExchangeMailboxOwaFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
                    return new AdmExchangeMailboxActiveSyncFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                    return new AdmExchangeMailboxUnifiedMessagingFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI:
                    return new AdmExchangeMailboxMapiFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                    return new AdmExchangeMailboxPop3Feature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                    return new AdmExchangeMailboxImapFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                    return new AdmExchangeMailboxArchiveFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA:
                    return new AdmExchangeMailboxOmaFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS:
                    return new AdmExchangeMailboxUisFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN:
                    return new AdmExchangeMailboxUdnFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                    return new AdmExchangeMailboxRetentionHoldFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                    return new AdmExchangeMailboxLitigationHoldFeature();
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP:
                    return new AdmExchangeMailboxOutlookAppFeature();
                // Any value without a case, including undefined casts to the enum, throws instead
                // of returning null.
                default:
                    throw new ArgumentOutOfRangeException("featureTypeArg");
            }
        }


        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="managedServerVersionsArg"/> is null.
        /// </exception>
        public void SynchronizeFeaturesWithExchangeVersions(
            ADM_EXCHANGE_VERSION[] managedServerVersionsArg, out bool newModificationsAddedArg,
            out bool unsupportedModificationsRemovedArg)
        {
            if (managedServerVersionsArg == null)
            {
                throw new ArgumentNullException("managedServerVersionsArg");
            }

            newModificationsAddedArg = false;
            unsupportedModificationsRemovedArg = false;

            if (managedServerVersionsArg.Length == 0)
            {
                // With no managed versions nothing is supported, so any enabled feature holding
                // modifications counts as removed before the collection is emptied. Features with
                // modifications disabled never raise the flag.
                if (features.Any(x => x.IsModificationEnabled && x.ContainsModifications))
                {
                    unsupportedModificationsRemovedArg = true;
                }

                Clear();
                return;
            }

            // OWA, POP3 and IMAP are expected for every version set that is not empty; the loop
            // below only adds to this base.
            var expectedFeatureTypes = new HashSet<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM>();
            expectedFeatureTypes.UnionWith(new[]
                {
                    ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA,
                    ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3,
                    ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP
                });

            foreach (var exchangeVersion in managedServerVersionsArg)
            {
                // ADM_EXCHANGE_ANY expects every type, since no single version limits the set.
                if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
                {
                    expectedFeatureTypes.UnionWith(new[]
                        {
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP
                        });
                }
                else if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003)
                {
                    expectedFeatureTypes.UnionWith(new[]
                        {
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN
                        });
                }
                else
                {
                    expectedFeatureTypes.UnionWith(new[]
                        {
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC,
                            ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD,
                        });

                    // These checks rely on the enum values rising with the version. For example, a
                    // 2013 value passes the 2010 and 2013 checks and, being at most 2016, also
                    // gets unified messaging; a version above 2016 gets OUTLOOKAPP but not unified
                    // messaging.
                    if (exchangeVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                    {
                        expectedFeatureTypes.Add(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE);
                        expectedFeatureTypes.Add(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD);
                    }

                    if (exchangeVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
                    {
                        expectedFeatureTypes.Add(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP);
                    }

                    if (exchangeVersion <= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016)
                    {
                        expectedFeatureTypes.Add(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING);
                    }
                }
            }

            // The old features are kept aside so that Clear below does not lose the modifications
            // they hold; kept types are added back as the same instances.
            var existingFeatures = new Dictionary<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM, AdmExchangeMailboxFeature>();

            foreach (var feature in features)
            {
                // Dictionary.Add would throw on a duplicate type, but Add keys the collection by
                // type, so features never holds two of one type.
                existingFeatures.Add(feature.FeatureType, feature);
            }

            // Clearing and re-adding in AllFeatureTypes order brings the list and the keyed
            // containers into that same order.
            Clear();

            for (var i = 0; i < AllFeatureTypes.Count; i++)
            {
                var featureType = AllFeatureTypes[i];

                if (expectedFeatureTypes.Contains(featureType) && existingFeatures.ContainsKey(featureType))
                {
                    Add(existingFeatures[featureType]);
                }
                else if (expectedFeatureTypes.Contains(featureType) && !existingFeatures.ContainsKey(featureType))
                {
                    // create missing features with empty modifications
                    var feature = Create(featureType);
                    Add(feature);
                }
                else if (!expectedFeatureTypes.Contains(featureType) && existingFeatures.ContainsKey(featureType))
                {
                    // feature is not supported for the selected Exchange version,
                    // so remove it from the collection and add relevant flags

                    var feature = existingFeatures[featureType];

                    // A dropped feature counts as lost modifications only if modification is
                    // enabled and either its enabled state was being changed or it holds parameter
                    // changes that were enabled.
                    if (feature.IsModificationEnabled)
                    {
                        if (feature.EnabledModificationEnabled ||
                            (feature.ParametersModificationsEnabled && feature.ContainsModifications))
                        {
                            unsupportedModificationsRemovedArg = true;
                        }
                    }
                }
            }

            // Runs only over features kept or created above, so dropped features are not
            // synchronized; results from features with modification disabled are ignored.
            foreach (var feature in features)
            {
                bool newModificationsAdded, unsupportedRemoved;

                feature.SynchronizeWithExchangeVersions(managedServerVersionsArg,
                    out newModificationsAdded, out unsupportedRemoved);

                if (feature.IsModificationEnabled)
                {
                    newModificationsAddedArg |= newModificationsAdded;
                    unsupportedModificationsRemovedArg |= unsupportedRemoved;
                }
            }
        }

        #endregion


        #region Private helpers

        private static string ConvertFeatureTypeToName(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType)
        {
            // Invariant culture keeps the key the same on every thread culture, so saved and
            // loaded keys match.
            return ((int)featureType).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
