/*
 * Works out Exchange recipient information for objects in on-premises Active Directory by
 * combining on-premises Exchange attributes with Exchange Online data cached on the object.
 * Directory reads go through Connector.GetObject. The cached Exchange Online values live in
 * M365StampingProperties, which are loaded from, reset on and saved back to the bound object.
 * ExchangeOnlinePropertiesStamper refreshes them from the object's associated tenant when they are
 * missing or stale. GetRecipientInfo tries, in order: a remote mailbox in Exchange Online, the
 * on-premises recipient type, a linked mailbox master account found by SID in trusting forests,
 * and the cached or restamped Exchange Online data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    /// <summary>
    /// Exchange operations for the on-premises connector; every directory read goes through the
    /// Connector handed to the base class.
    /// </summary>
    internal class OnPremiseExchangeOperations : DirectoryConnectorExchangeOperations<OnPremiseDirectoryConnector>
    {
        public OnPremiseExchangeOperations(OnPremiseDirectoryConnector connector)
            : base(connector)
        {
        }

        /// <summary>
        /// Returns the Exchange Online object id as a GUID string, or null, trying three sources in
        /// turn: the cached adm-O365ExchangeObjectId attribute, the Entra ID connector's lookup on
        /// the synchronized cloud object, and a fresh stamping against the associated tenant. Each
        /// later source is tried only when the earlier one gave nothing.
        /// </summary>
        public override string GetExchangeOnlineRecipientId(AdsPath objectPath,
            DirectoryConnectorOperationContext context)
        {
            Guid? exchangeObjectId = Connector.GetObject(objectPath, ["adm-O365ExchangeObjectId"], suppressNotFoundException: false, context).GetGuidValue("adm-O365ExchangeObjectId");
            if (exchangeObjectId.HasValue)
            {
                // An empty format string gives the default GUID form, 32 hex digits grouped by
                // hyphens, so every return path formats the id the same way.
                return exchangeObjectId.Value.ToString(string.Empty, CultureInfo.InvariantCulture);
            }

            // A callback is passed instead of a loaded object, so the Entra ID connector chooses
            // which attributes it reads from the object synchronized from this one.
            var recipientId =
                DirectoryConnectorProvider.Instance.AzureADConnector.ExchangeOperations.GetExchangeOnlineRecipientId(
                    requiredAttributes => Connector.GetAzureADSyncedObject(objectPath, requiredAttributes, true, context), context);
            if (recipientId != null)
            {
                return recipientId;
            }

            // Last resort: stamp Exchange Online properties from the associated tenant, passing
            // the ThrowException option to the stamper.
            IAdmObject recipient = BindToRecipient(objectPath, context);
            var tenant = M365TenantManager.Instance.GetAssociatedTenant(recipient);

            var propertyResolver = new ExchangeOnlinePropertiesStamper();
            propertyResolver.StampProperties(recipient, tenant, StampExchangeOnlinePropertiesOptions.ThrowException);

            // The stamping properties are built only after StampProperties has run, so
            // ExchangeObjectId holds the value just written.
            var stampingProperties = new M365StampingProperties(recipient);
            exchangeObjectId = stampingProperties.ExchangeObjectId;
            if (!exchangeObjectId.HasValue)
            {
                //this may happen if the recipient is a remote mailbox backed by on-premise AD,
                // its on-premise ObjectId doesn't match any object in the cloud
                return null;
            }

            return exchangeObjectId.Value.ToString(string.Empty, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns null when the object does not exist. Otherwise it prefers an Exchange Online
        /// mailbox for remote mailboxes, then a recognized on-premises type, then a linked mailbox
        /// master account, then Exchange Online data. If none match it returns a result whose type
        /// is None, or null when no result could be built at all.
        /// </summary>
        public override ExchangeRecipientInfo GetRecipientInfo(AdsPath objectPath,
            GetExchangeRecipientInfoOptions options, DirectoryConnectorOperationContext context)
        {
            // Covers every attribute the later helpers read: HasRemoteMailbox,
            // GetOnPremiseRecipientType with its fallback attributes,
            // GetOnPremiseRecipientVersion, and IsUser plus the objectSid used by the linked
            // mailbox search.
            var requiredAttributes = new[] { "objectClass", "objectGuid", "objectSid",
                                             "msExchRecipientTypeDetails", "msExchHomeServerName", "homeMDB", "mailNickname", "legacyExchangeDN", "msExchVersion" };
            AdmSearchResult searchResult = Connector.GetObject(objectPath, requiredAttributes, suppressNotFoundException: true, context);

            if (searchResult == null)
            {
                return null;
            }

            ExchangeRecipientInfo onlineRecipientInfo = null;
            ExchangeRecipientInfo onPremiseRecipientInfo = null;

            IDirectoryServerInfo serverInfo = Connector.GetServerInfo(objectPath.Server);
            // The on-premises checks run only when the forest of the object's server has an
            // on-premises Exchange organization. Otherwise control goes straight to the linked
            // mailbox and Exchange Online lookups.
            if (ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(serverInfo.ForestName,
                out OnPremiseExchangeOrganization exchangeOrganization))
            {
                if (HasRemoteMailbox(searchResult))
                {
                    // The first attempt may use cached values. If they do not show a mailbox, the
                    // second attempt resets the cache and forces a restamp, because the cached
                    // state can be out of date.
                    onlineRecipientInfo = GetM365RecipientInfo(searchResult, options, resetCache: false);
                    if (!onlineRecipientInfo.IsMailboxEnabled())
                    {
                        onlineRecipientInfo = GetM365RecipientInfo(searchResult, options, resetCache: true);
                    }

                    // If even the refreshed data shows no mailbox, classification continues
                    // on-premises. onlineRecipientInfo stays set, so the later Exchange Online
                    // lookup is not repeated.
                    if (onlineRecipientInfo.IsMailboxEnabled())
                    {
                        return onlineRecipientInfo;
                    }
                }

                // The version is worked out only for a recognized type; for None it stays at the
                // enum default.
                var recipientType = GetOnPremiseRecipientType(searchResult);
                ADM_EXCHANGE_VERSION exchangeVersion = default;

                if (recipientType != ExchangeRecipientType.None)
                {
                    exchangeVersion = GetOnPremiseRecipientVersion(searchResult, exchangeOrganization);
                }

                // The fourth argument, a linked mailbox path, is set only for linked mailbox
                // master accounts.
                onPremiseRecipientInfo = new ExchangeRecipientInfo(recipientType, exchangeVersion, exchangeOrganization, null);
                if (onPremiseRecipientInfo.RecipientType != ExchangeRecipientType.None)
                {
                    return onPremiseRecipientInfo;
                }
            }

            //if we get here, the recipient may be a contact/mail user/mail-enabled user from on-premise
            //or an on-prem linked mailbox master
            ExchangeRecipientInfo masterAccountInfo = TryGetLinkedMailboxMasterAccountInfo(searchResult);
            // A master account carries no Exchange attributes of its own. It is recognized only
            // through a linked mailbox in another forest whose master SID points back to it.
            if (masterAccountInfo != null)
            {
                return masterAccountInfo;
            }

            // Reached with onlineRecipientInfo still null when the object was not a remote mailbox
            // or the forest has no on-premises organization.
            if (onlineRecipientInfo == null)
            {
                onlineRecipientInfo = GetM365RecipientInfo(searchResult, options, resetCache: false);
                if (onlineRecipientInfo != null && onlineRecipientInfo.RecipientType != ExchangeRecipientType.None)
                {
                    return onlineRecipientInfo;
                }
            }

            // Fallback when nothing matched. The on-premises result exists whenever an on-premises
            // organization was found, and its type is None here. Without such an organization, the
            // Exchange Online result is returned, which may be null.
            return (onPremiseRecipientInfo ?? onlineRecipientInfo);
        }

        /// <summary>
        /// Clears the cached Exchange Online properties, but only if a recipient type was ever
        /// stamped, and keeps the external directory object id. The next GetRecipientInfo call
        /// therefore restamps.
        /// </summary>
        public override void UpdateRecipientInfoCache(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            IAdmObject recipient = BindToRecipient(objectPath, context);

            var stampingProperties = new M365StampingProperties(recipient);
            if (stampingProperties.RecipientType.HasValue)
            {
                stampingProperties.Reset(resetExternalDirectoryObjectId: false);
                stampingProperties.Save(recipient);
            }
        }

        /// <summary>
        /// homeMDB holds the distinguished name of the mailbox database; a missing or empty value
        /// means no database, so null is returned.
        /// </summary>
        public override ExchangeMailboxDatabase GetMailboxDatabase(AdsPath objectPath,
            DirectoryConnectorOperationContext context)
        {
            string databaseLink = Connector.GetPropertyValue<string>(objectPath, "homeMDB", context);
            if (string.IsNullOrEmpty(databaseLink))
            {
                return null;
            }

            return ExchangeConfiguration.Queries.GetDatabase(new DN(databaseLink));
        }

        /// <summary>
        /// Same as GetMailboxDatabase, but reads the archive database link from
        /// msExchArchiveDatabaseLink.
        /// </summary>
        public override ExchangeMailboxDatabase GetArchiveMailboxDatabase(AdsPath objectPath,
            DirectoryConnectorOperationContext context)
        {
            string databaseLink = Connector.GetPropertyValue<string>(objectPath, "msExchArchiveDatabaseLink", context);
            if (string.IsNullOrEmpty(databaseLink))
            {
                return null;
            }

            return ExchangeConfiguration.Queries.GetDatabase(new DN(databaseLink));
        }

        /// <summary>
        /// For the OnPremise location the organization depends only on the forest of the object's
        /// server. Any other location binds the object and resolves it through the Microsoft 365
        /// tenant associated with it.
        /// </summary>
        public override ExchangeOrganization GetRecipientOrganization(AdsPath objectPath, ExchangeLocation location,
            DirectoryConnectorOperationContext context)
        {
            if (location == ExchangeLocation.OnPremise)
            {
                string forestName = Connector.GetServerInfo(objectPath.Server).ForestName;
                if (ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(forestName,
                    out OnPremiseExchangeOrganization organization))
                {
                    return organization;
                }

                return null;
            }

            IAdmObject recipient = BindToRecipient(objectPath, context);
            if (recipient == null)
            {
                return null;
            }

            M365Tenant tenant = M365TenantManager.Instance.GetAssociatedTenant(recipient);
            var stampingProperties = new M365StampingProperties(recipient);

            if (tenant == null)
            {
                stampingProperties.Reset(resetExternalDirectoryObjectId: true);
                //set the recipient type at least, to let others know it's resolved
                stampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
                stampingProperties.Save(recipient);

                // Without a tenant, an organization can still be found through the managed domain
                // that owns the object's Entra ID counterpart, matched by that domain's GUID.
                AdmSearchResult searchResult = Connector.GetAzureADSyncedObject(objectPath, ["adm-AzureId"], true, context);
                if (searchResult == null)
                {
                    return null;
                }

                ManagedDomain owner = ManagedDomainServices.GetManagedDomainFor(searchResult.AdsPath);

                if (owner != null && ExchangeConfiguration.Queries.TryGetM365Organization(owner.Guid, out ExchangeOnlineOrganization guestOrg))
                {
                    return guestOrg;
                }

                return null;
            }

            //if this is false, the associated tenant might have changed since we cached it
            // and thus we should re-resolve properties
            if (stampingProperties.LastKnownAssociatedTenantId != tenant.Id)
            {
                stampingProperties.Reset(resetExternalDirectoryObjectId: true);
                stampingProperties.Save(recipient);
            }

            // If the tenant has no configured Exchange Online organization, a tenant with no
            // credential is reported as an error through DirectoryComException. A tenant with a
            // credential just yields null.
            if (!ExchangeConfiguration.Queries.TryGetM365Organization(tenant, out ExchangeOnlineOrganization organization2))
            {
                if (tenant.Credential == null)
                {
                    throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
                        Microsoft365Strings.ErrorNoCredentialForTenantTemplate, tenant.Name), ComHresult.FromWin32(8245));
                }

                return null;
            }

            return organization2;
        }

        /// <summary>
        /// Returns false without reading the object when the forest has no on-premises Exchange
        /// organization, since the remote mailbox check only applies there.
        /// </summary>
        public override bool HasRemoteMailbox(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            IDirectoryServerInfo serverInfo = Connector.GetServerInfo(objectPath.Server);
            if (!ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(serverInfo.ForestName,
                out OnPremiseExchangeOrganization _))
            {
                return false;
            }

            var requiredAttributes = new[] { "msExchRecipientTypeDetails" };
            AdmSearchResult searchResult = Connector.GetObject(objectPath, requiredAttributes, suppressNotFoundException: false, context);
            return HasRemoteMailbox(searchResult);
        }

        /// <summary>
        /// Loads only objectClass and objectSid, which is all the private overload needs for IsUser
        /// and the SID search. Returns null when the object is missing.
        /// </summary>
        public override AdmSearchResult FindLinkedMailbox(AdsPath objectPath, string[] propertiesToLoad,
            DirectoryConnectorOperationContext context)
        {
            AdmSearchResult masterAccount = Connector.GetObject(objectPath, ["objectClass", "objectSid"],
                suppressNotFoundException: true, context);
            if (masterAccount == null)
            {
                return null;
            }

            return FindLinkedMailbox(masterAccount, propertiesToLoad);
        }

        /// <summary>
        /// Only the "online mailbox converted" message is handled; any other name is ignored. Its
        /// Payload must be a boxed ADM_MAILBOXTYPEFORCONVERSION_ENUM, or the unboxing cast throws.
        /// </summary>
        public override void SendMessage(AdsPath objectPath, ExchangeRecipientMessage message,
            DirectoryConnectorOperationContext context)
        {
            if (message.Name == "online mailbox converted")
            {
                var newType = (ADM_MAILBOXTYPEFORCONVERSION_ENUM)message.Payload;
                OnOnlineMailboxConverted(objectPath, newType, context);
            }
        }

        /// <summary>
        /// After a move the cached recipient type is cleared, so the next lookup restamps it. A
        /// missing object is ignored.
        /// </summary>
        public void NotifyObjectIsMoved(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            var attributesToLoad = new[] { "objectClass", "objectGuid", "adm-O365ExchangeRecipientType" };
            AdmSearchResult searchResult = Connector.GetObject(objectPath, attributesToLoad,
                suppressNotFoundException: true, context);

            if (searchResult == null)
            {
                return;
            }

            // The raw attribute is read first, so the object is bound and saved only when a
            // recipient type is actually cached.
            int? recipientType = searchResult.GetValue<int?>("adm-O365ExchangeRecipientType");
            if (recipientType.HasValue)
            {
                IAdmObject recipient = AdmObjectBinder.BindToObject(searchResult);
                var stampingProperties = new M365StampingProperties(recipient)
                {
                    RecipientType = null
                };
                stampingProperties.Save(recipient);
            }
        }

        /// <summary>
        /// Sets only RecipientType and RecipientTypeDetails to null before saving, unlike Reset. A
        /// missing object is ignored.
        /// </summary>
        public void ResetRecipientTypeCache(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            IAdmObject recipient = BindToRecipient(objectPath, context);
            if (recipient == null)
            {
                return;
            }

            var stampingProperties = new M365StampingProperties(recipient)
            {
                RecipientType = null,
                RecipientTypeDetails = null,
            };

            stampingProperties.Save(recipient);
        }

        /// <summary>
        /// Collects the forests of domains that have an inbound trust with the given domain. It
        /// skips the domain's own forest, forests that are not managed and forests without
        /// Exchange. The case-insensitive dictionary keeps one entry per forest: two trusted
        /// domains in forest "x" and one in "X" give one forest.
        /// </summary>
        public static OnPremiseManagedForest[] GetForestsPossibleForLinkedMailboxes(
            OnPremiseManagedDomain domain)
        {
            var forests = new Dictionary<string, OnPremiseManagedForest>(StringComparer.OrdinalIgnoreCase);

            string domainForestName = domain.ForestName;
            IReadOnlyList<OnPremiseManagedDomain> trustedDomains =
                domain.GetTrustedDomains(TrustDirection.Inbound);

            foreach (OnPremiseManagedDomain trustedDomain in trustedDomains)
            {
                if (string.Equals(domainForestName, trustedDomain.ForestName, StringComparison.OrdinalIgnoreCase) ||
                    !ManagedDomainServices.TryGetManagedForest(trustedDomain.ForestName, out ManagedForest foundForest))
                {
                    continue;
                }

                // The forest of an on-premises trusted domain is cast to OnPremiseManagedForest to
                // read ExchangeInstalled.
                var forest = (OnPremiseManagedForest)foundForest;
                if (!forest.ExchangeInstalled || forests.ContainsKey(foundForest.Name))
                {
                    continue;
                }

                forests.Add(foundForest.Name, forest);
            }

            return forests.Values.ToArray();
        }

        /// <summary>
        /// Builds Exchange Online recipient info from the cached stamping properties. With
        /// FastResult it may return straight from the cache. Otherwise it resolves the tenant,
        /// resets the cache when asked or when no tenant exists, and restamps when
        /// DoesTargetObjectHaveToBeStamped says so. Remote mailboxes that cannot be resolved online
        /// get info built from their on-premises attributes instead.
        /// </summary>
        private ExchangeRecipientInfo GetM365RecipientInfo(AdmSearchResult recipient, GetExchangeRecipientInfoOptions options,
            bool resetCache)
        {
            IAdmObject adsiObject = AdmObjectBinder.BindToObject(recipient);
            string objectClass = AdsiHelper.GetObjectClassName(adsiObject);

            bool isRemoteMailbox = HasRemoteMailbox(recipient);
            bool throwIfNotReady = (options & GetExchangeRecipientInfoOptions.ThrowException) != 0;

            string forestName = Connector.GetServerInfo(recipient.AdsPath.Server).ForestName;
            // The return value is ignored. onPremOrganization stays null when the forest has no
            // organization, which only turns off the Active Directory sync source in
            // CreateRecipientInfo.
            ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(forestName, out OnPremiseExchangeOrganization onPremOrganization);

            var stampingProperties = new M365StampingProperties(adsiObject);
            // The fast path trusts the cache, so it is skipped when resetCache is set, because the
            // reset must be followed by a restamp.
            if (!resetCache && (options & GetExchangeRecipientInfoOptions.FastResult) != 0)
            {
                var quickRecipientInfo = CreateRecipientInfo(stampingProperties, objectClass, onPremOrganization,
                    throwIfMailboxNotReady: throwIfNotReady);
                if (quickRecipientInfo != null)
                {
                    return quickRecipientInfo;
                }
            }

            M365Tenant tenant = M365TenantManager.Instance.GetAssociatedTenant(adsiObject);
            if (tenant == null || resetCache)
            {
                // With no tenant the reset also clears the external directory object id. A forced
                // reset with a tenant keeps that id.
                stampingProperties.Reset(resetExternalDirectoryObjectId: tenant == null);
                stampingProperties.Save(adsiObject);
            }

            if (tenant == null)
            {
                // Without a tenant, a remote mailbox is still reported as a mailbox from its
                // on-premises attributes, unless the caller asked for an exception. Any other
                // object gets null.
                if (isRemoteMailbox)
                {
                    if (throwIfNotReady)
                    {
                        throw new M365Exception(Microsoft365Strings.ErrorNoTenantAssociatedWithObject, default(M365ErrorCode));
                    }

                    return CreateM365RecipientInfoForRemoteMailbox(recipient);
                }

                return null;
            }

            // With no tenant credential Exchange Online cannot be queried, so remote mailboxes
            // fall back the same way. Other objects go on with whatever is cached.
            if (tenant.Credential == null && isRemoteMailbox)
            {
                if (throwIfNotReady)
                {
                    throw new M365Exception(string.Format(CultureInfo.CurrentCulture,
                        Microsoft365Strings.ErrorNoCredentialForTenantTemplate, tenant.Name), default(M365ErrorCode));
                }

                return CreateM365RecipientInfoForRemoteMailbox(recipient);
            }

            if (DoesTargetObjectHaveToBeStamped(stampingProperties, tenant))
            {
                var propertyResolver = new ExchangeOnlinePropertiesStamper();
                StampExchangeOnlinePropertiesOptions stampOptions = StampExchangeOnlinePropertiesOptions.None;
                if (throwIfNotReady)
                {
                    stampOptions = StampExchangeOnlinePropertiesOptions.ThrowException;
                }

                propertyResolver.StampProperties(adsiObject, tenant, stampOptions);
                // The stamper writes to the object, so the properties are reloaded before
                // CreateRecipientInfo reads them.
                stampingProperties.Load(adsiObject);
            }

            var recipientInfo = CreateRecipientInfo(stampingProperties, objectClass, onPremOrganization,
                throwIfMailboxNotReady: throwIfNotReady);
            // Even after stamping the cache may be insufficient, and a remote mailbox then falls
            // back to its on-premises attributes.
            if (recipientInfo == null && isRemoteMailbox)
            {
                return CreateM365RecipientInfoForRemoteMailbox(recipient);
            }

            return recipientInfo;
        }

        /// <summary>
        /// Maps three msExchRecipientTypeDetails values to room, equipment and shared mailboxes;
        /// any other or missing value gives UserMailbox. GetOnPremiseRecipientType maps the same
        /// three values to the same types. The organization is created from an empty builder, not
        /// looked up in configuration.
        /// </summary>
        private static ExchangeRecipientInfo CreateM365RecipientInfoForRemoteMailbox(AdmSearchResult recipient)
        {
            var recipientType = ExchangeRecipientType.UserMailbox;
            long? recipientTypeDetails = recipient.GetValue<long?>("msExchRecipientTypeDetails");
            if (recipientTypeDetails == 8589934592)
            {
                recipientType = ExchangeRecipientType.RoomMailbox;
            }
            else if (recipientTypeDetails == 17179869184)
            {
                recipientType = ExchangeRecipientType.EquipmentMailbox;
            }
            else if (recipientTypeDetails == 34359738368)
            {
                recipientType = ExchangeRecipientType.SharedMailbox;
            }

            var organization = new ExchangeOnlineOrganization(new ExchangeOnlineOrganizationBuilder());
            return new ExchangeRecipientInfo(recipientType,
                ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE, organization, null);
        }

        /// <summary>
        /// Returns null to mean the cache is not enough. That is the case when there is no last
        /// known tenant id, no configured organization for that tenant, no recipient type, or
        /// MailboxEnabled without details. Example: MailEnabled with object class "contact" gives
        /// MailContact with the Exchange Online version. Any unmatched RecipientType value leaves
        /// the type None and the version at its default.
        /// </summary>
        private static ExchangeRecipientInfo CreateRecipientInfo(M365StampingProperties stampingProperties,
            string objectClass, OnPremiseExchangeOrganization onPremOrg, bool throwIfMailboxNotReady)
        {
            if (!stampingProperties.LastKnownAssociatedTenantId.HasValue)
            {
                return null;
            }

            if (!ExchangeConfiguration.Queries.TryGetM365Organization(
                stampingProperties.LastKnownAssociatedTenantId.Value, out ExchangeOnlineOrganization organization))
            {
                return null;
            }

            if (!stampingProperties.RecipientType.HasValue)
            {
                return null;
            }

            var recipientType = ExchangeRecipientType.None;

            switch (stampingProperties.RecipientType.Value)
            {
                case ExchangeOnlineRecipientType.MailEnabled:
                    recipientType = ToMailEnableRecipientType(objectClass);
                    break;
                // This guarded case comes first, so MailboxNotReady throws only when the caller
                // asked for it. Otherwise it falls into the next case and counts as a mailbox.
                case ExchangeOnlineRecipientType.MailboxNotReady when throwIfMailboxNotReady:
                    throw new NotReadyException(AdsiStrings.ErrorMailboxNotCreatedYet);
                case ExchangeOnlineRecipientType.MailboxEnabled or ExchangeOnlineRecipientType.MailboxNotReady:
                    // Only MailboxEnabled needs stamped details. MailboxNotReady with no details
                    // ends in the else branch as UserMailbox.
                    if (stampingProperties.RecipientType.Value == ExchangeOnlineRecipientType.MailboxEnabled &&
                        !stampingProperties.RecipientTypeDetails.HasValue)
                    {
                        return null;
                    }
                    if (stampingProperties.RecipientTypeDetails == ExchangeOnlineRecipientTypeDetails.SharedMailbox)
                    {
                        recipientType = ExchangeRecipientType.SharedMailbox;
                    }
                    else if (stampingProperties.RecipientTypeDetails == ExchangeOnlineRecipientTypeDetails.RoomMailbox)
                    {
                        recipientType = ExchangeRecipientType.RoomMailbox;
                    }
                    else if (stampingProperties.RecipientTypeDetails == ExchangeOnlineRecipientTypeDetails.EquipmentMailbox)
                    {
                        recipientType = ExchangeRecipientType.EquipmentMailbox;
                    }
                    else
                    {
                        recipientType = ExchangeRecipientType.UserMailbox;
                    }
                    break;
            }

            var onlineVersion = ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE;
            if (recipientType == ExchangeRecipientType.None)
            {
                onlineVersion = default;
            }

            // Entra ID is always a sync source. Active Directory is added only when the
            // on-premises organization has a hybrid configuration and the cached tenant has
            // directory synchronization enabled. A tenant missing from the cache makes the
            // null-conditional test false.
            ExchangeRecipientSyncSourceOptions syncSources =
                ExchangeRecipientSyncSourceOptions.EntraId;
            if (onPremOrg?.HasHybridConfiguration == true &&
                M365TenantManager.Instance.Cache.GetTenant(
                    stampingProperties.LastKnownAssociatedTenantId.Value)?.CompanyInfo.DirectorySynchronizationEnabled == true)
            {
                syncSources |= ExchangeRecipientSyncSourceOptions.ActiveDirectory;
            }

            var recipientInfo = new ExchangeRecipientInfo(recipientType, onlineVersion, organization, null)
            {
                SyncSourceOptions = syncSources
            };

            return recipientInfo;
        }

        /// <summary>
        /// A restamp is needed when the object id, recipient type or last known tenant id is
        /// missing, or when the tenant has changed. MailboxNotReady also forces it, so a mailbox
        /// still being provisioned is checked again on each call until it is ready.
        /// </summary>
        private static bool DoesTargetObjectHaveToBeStamped(M365StampingProperties stampingProperties,
            M365Tenant associatedTenant)
        {
            if (!stampingProperties.ExchangeObjectId.HasValue)
            {
                return true;
            }
            if (!stampingProperties.RecipientType.HasValue ||
                stampingProperties.RecipientType.Value == ExchangeOnlineRecipientType.MailboxNotReady)
            {
                return true;
            }
            if (!stampingProperties.LastKnownAssociatedTenantId.HasValue)
            {
                return true;
            }
            if (associatedTenant.Id != stampingProperties.LastKnownAssociatedTenantId.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Treats the object as a master account only when exactly one linked mailbox points at it,
        /// that mailbox has both homeMDB and msExchHomeServerName, and its forest has an
        /// on-premises organization. The version comes from the linked mailbox's msExchVersion, and
        /// its path is carried in the result.
        /// </summary>
        private ExchangeRecipientInfo TryGetLinkedMailboxMasterAccountInfo(AdmSearchResult masterAccount)
        {
            var requiredAttributes = new[] { "msExchHomeServerName", "homeMDB", "msExchVersion" };
            AdmSearchResult linkedMailbox = FindLinkedMailbox(masterAccount, requiredAttributes);
            if (linkedMailbox == null)
            {
                return null;
            }

            string homeMDB = (string)linkedMailbox.Properties["homeMDB"].Value;
            string homeServer = (string)linkedMailbox.Properties["msExchHomeServerName"].Value;
            if (string.IsNullOrEmpty(homeMDB) || string.IsNullOrEmpty(homeServer))
            {
                return null;
            }

            IDirectoryServerInfo serverInfo = Connector.GetServerInfo(linkedMailbox.AdsPath.Server);
            if (!ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(serverInfo.ForestName,
                out OnPremiseExchangeOrganization exchangeOrganization))
            {
                return null;
            }

            return new ExchangeRecipientInfo(ExchangeRecipientType.LinkedMailboxMasterAccount,
                GetOnPremiseRecipientVersion(linkedMailbox, exchangeOrganization), exchangeOrganization,
                linkedMailbox.AdsPath);
        }

        /// <summary>
        /// Only user objects, not computers, are considered. The forests that trust the account's
        /// domain are searched for an adm-LinkedMailbox whose msExchMasterAccountSid equals the
        /// account's objectSid.
        /// </summary>
        private AdmSearchResult FindLinkedMailbox(AdmSearchResult masterAccount, string[] propertiesToLoad)
        {
            if (!IsUser(masterAccount))
            {
                return null;
            }

            // The managed domain is derived from the master account's distinguished name and is
            // cast to OnPremiseManagedDomain to enumerate its trusts.
            ManagedDomain domain = ManagedDomainServices
                .GetManagedDomain(Transform.ExtractDomainNameFromDN(new DN(masterAccount.AdsPath.DN)));
            OnPremiseManagedForest[] forestsToLook = GetForestsPossibleForLinkedMailboxes(
                (OnPremiseManagedDomain)domain);
            if (forestsToLook.Length == 0)
            {
                return null;
            }

            var sidBytes = masterAccount.GetValue<byte[]>("objectSid");
            if (sidBytes == null)
            {
                return null;
            }

            var criteria = new Criteria.Criteria();
            criteria.AddType("adm-LinkedMailbox", new SimpleCriteriaItem
            {
                Property = "msExchMasterAccountSid",
                Operator = "eq",
                Values = { sidBytes }
            });

            IList<AdmSearchResult> searchResults = Connector.Queries.FindObjects(
                forestsToLook, criteria, null, propertiesToLoad, false);

            // Exactly one match is required; no match or several ambiguous matches both give null.
            if (searchResults.IsNullOrEmpty() || searchResults.Count != 1)
            {
                return null;
            }

            return searchResults[0];
        }

        /// <summary>
        /// Computer objects also list "user" in objectClass. Scanning from the most specific class,
        /// the last one, lets whichever of "computer" or "user" comes first decide. Example: top,
        /// person, organizationalPerson, user, computer gives false, and top, person,
        /// organizationalPerson, user, inetOrgPerson gives true.
        /// </summary>
        private static bool IsUser(AdmSearchResult obj)
        {
            var objectClasses = obj.GetValues<string>("objectClass");
            if (objectClasses == null)
            {
                return false;
            }

            for (int i = objectClasses.Length - 1; i >= 0; i--)
            {
                string objectClass = objectClasses[i];
                if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "computer"))
                {
                    return false;
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "user"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When msExchRecipientTypeDetails is present the switch alone decides, and unknown values
        /// give None with no fallback. When it is absent, a home server plus homeMDB means
        /// UserMailbox. A home server without homeMDB gives None. With no home server, a
        /// mailNickname plus legacyExchangeDN or msExchVersion is classified by object class.
        /// </summary>
        private static ExchangeRecipientType GetOnPremiseRecipientType(AdmSearchResult recipient)
        {
            long? recipientType = recipient.GetValue<long?>("msExchRecipientTypeDetails");
            if (recipientType is { } type)
            {
                switch (type)
                {
                    case 1:
                    case 8:
                    case 2147483648:
                        return ExchangeRecipientType.UserMailbox;
                    case 2:
                        return ExchangeRecipientType.LinkedMailbox;
                    case 4:
                    case 34359738368:
                        return ExchangeRecipientType.SharedMailbox;
                    case 16:
                    case 8589934592:
                        return ExchangeRecipientType.RoomMailbox;
                    case 32:
                    case 17179869184:
                        return ExchangeRecipientType.EquipmentMailbox;
                    case 64:
                    case 32768:
                        return ExchangeRecipientType.MailContact;
                    case 128:
                        return ExchangeRecipientType.MailUser;
                    case 256:
                    case 512:
                    case 1024:
                    case 1099511627776:
                    case 8796093022208:
                        return ExchangeRecipientType.MailGroup;
                    case 68719476736:
                        return ExchangeRecipientType.PublicFolderMailbox;
                    case 8192:
                    case 16384:
                    case 8388608:
                    case 536870912:
                    case 549755813888:
                    case 4398046511104:
                        return ExchangeRecipientType.SystemMailbox;
                    case 137438953472:
                    case 274877906944:
                        return ExchangeRecipientType.UserMailbox;
                    default:
                        return ExchangeRecipientType.None;
                }
            }

            // Because of the else-if, an object with msExchHomeServerName never reaches the
            // mailNickname check, even when homeMDB is missing.
            if (recipient.GetValue<string>("msExchHomeServerName") != null)
            {
                if (recipient.GetValue<string>("homeMDB") != null)
                {
                    return ExchangeRecipientType.UserMailbox;
                }
            }
            else if (recipient.GetValue<string>("mailNickname") != null)
            {
                //possible a mail user/contact/group
                if (recipient.GetValue<string>("legacyExchangeDN") != null ||
                    recipient.GetValue<long?>("msExchVersion").HasValue)
                {
                    return ToMailEnableRecipientType(recipient.ObjectType);
                }
            }

            return ExchangeRecipientType.None;
        }

        /// <summary>
        /// Case-insensitive mapping of an object class name. Both user and inetOrgPerson give
        /// MailUser; unknown classes give None.
        /// </summary>
        private static ExchangeRecipientType ToMailEnableRecipientType(string objectClass)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "user"))
            {
                return ExchangeRecipientType.MailUser;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "inetOrgPerson"))
            {
                return ExchangeRecipientType.MailUser;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "contact"))
            {
                return ExchangeRecipientType.MailContact;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "group"))
            {
                return ExchangeRecipientType.MailGroup;
            }

            return ExchangeRecipientType.None;
        }

        /// <summary>
        /// A missing msExchRecipientTypeDetails means no remote mailbox. Otherwise
        /// RecipientTypeDetails.IsRemoteMailbox decides.
        /// </summary>
        private static bool HasRemoteMailbox(AdmSearchResult recipient)
        {
            long? recipientType = recipient.GetValue<long?>("msExchRecipientTypeDetails");
            if (!recipientType.HasValue)
            {
                return false;
            }

            return RecipientTypeDetails.IsRemoteMailbox(recipientType.Value);
        }

        /// <summary>
        /// msExchVersion holds a build number. It is converted to a version and then combined with
        /// the organization by GetMaxPossibleExchangeVersion.
        /// </summary>
        private static ADM_EXCHANGE_VERSION GetOnPremiseRecipientVersion(AdmSearchResult recipient,
            OnPremiseExchangeOrganization organization)
        {
            var msExchVersion = ExchangeVersionHelper.ConvertBuildNumberToVersion(
                recipient.GetValue<long>("msExchVersion"));

            return ExchangeVersionHelper.GetMaxPossibleExchangeVersion(msExchVersion, organization);
        }

        /// <summary>
        /// Writes the new mailbox type straight into the cached details, so the next lookup can use
        /// the cache without a restamp. An unrecognized conversion type clears both type and
        /// details instead, and DoesTargetObjectHaveToBeStamped then forces a restamp because
        /// RecipientType is missing.
        /// </summary>
        private void OnOnlineMailboxConverted(AdsPath objectPath, ADM_MAILBOXTYPEFORCONVERSION_ENUM newType,
            DirectoryConnectorOperationContext context)
        {
            IAdmObject recipient = BindToRecipient(objectPath, context);
            if (recipient == null)
            {
                return;
            }

            var stampingProperties = new M365StampingProperties(recipient);

            if (newType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR)
            {
                stampingProperties.RecipientTypeDetails = ExchangeOnlineRecipientTypeDetails.UserMailbox;
            }
            else if (newType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED)
            {
                stampingProperties.RecipientTypeDetails = ExchangeOnlineRecipientTypeDetails.SharedMailbox;
            }
            else if (newType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM)
            {
                stampingProperties.RecipientTypeDetails = ExchangeOnlineRecipientTypeDetails.RoomMailbox;
            }
            else if (newType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT)
            {
                stampingProperties.RecipientTypeDetails = ExchangeOnlineRecipientTypeDetails.EquipmentMailbox;
            }
            else
            {
                stampingProperties.RecipientType = null;
                stampingProperties.RecipientTypeDetails = null;
            }

            stampingProperties.Save(recipient);
        }

        /// <summary>
        /// Loads just objectGuid and objectClass and binds an ADSI object for reading and saving
        /// stamping properties. Returns null when the object is not found, since not-found is
        /// suppressed.
        /// </summary>
        private IAdmObject BindToRecipient(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            var requiredAttributes = new[] { "objectGuid", "objectClass" };
            AdmSearchResult recipient = Connector.GetObject(objectPath, requiredAttributes, suppressNotFoundException: true, context);
            if (recipient == null)
            {
                return null;
            }

            return AdmObjectBinder.BindToObject(recipient);
        }
    }
}
