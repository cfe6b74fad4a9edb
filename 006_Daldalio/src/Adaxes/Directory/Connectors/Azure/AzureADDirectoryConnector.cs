/*
 * Implements the generic directory connector for Entra ID by passing each write operation (create,
 * modify, delete, move, restore, compare, deletion protection) to a dedicated executor, and search
 * to an AzureADSearchResultSource backed by the managed domain's object store. Group membership
 * lookups (parent group GUIDs, token group SIDs) run criteria searches over the domain's default
 * naming context. For groups synced from an on-premises domain listed in
 * DomainsToHideSyncedObjectsFrom, they return the on-premises GUID or SID in place of the cloud
 * one. GetOnPremiseSyncSource follows an Entra object back to its on-premises source object. The
 * factory overrides create the operation helpers, each bound to this connector.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Directory.Configuration;
    using Daldalio.Adaxes.Directory.Connectors.Azure.Executors;
    using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
    using Daldalio.Adaxes.Directory.Criteria;
    using Daldalio.Adaxes.Directory.Schema;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents the directory connector for the Azure AD.
    /// </summary>
    internal class AzureADDirectoryConnector : DirectoryConnector<
        AzureADDirectoryConnectorQueries,
        AzureADGroupOperations,
        AzureADDomainManager,
        AzureADUserOperations,
        AzureADManagedByOperations,
        AzureADExchangeOperations>
    {
        /// <summary>
        /// Supplied at construction and never replaced; this class does not call it, but other code
        /// reaches it through ClientProvider.
        /// </summary>
        private readonly IGraphServiceClientProvider clientProvider;

        public AzureADDirectoryConnector(IGraphServiceClientProvider clientProvider)
        {
            this.clientProvider = clientProvider;
        }

        public override DirectoryType DirectoryType => DirectoryType.AzureAD;

        /// <summary>
        /// A new server info object is built on every call; nothing is cached.
        /// </summary>
        public override IDirectoryServerInfo GetServerInfo(string server)
        {
            return new AzureADServerInfo(server);
        }
        public override IDirectorySchema GetDirectorySchema(string forestName)
        {
            // forestName is ignored; every caller gets the same shared schema instance.
            return AzureADDirectorySchema.Instance;
        }

        /// <summary>
        /// Throws for any arguments, so callers must not ask this connector for a preferred domain
        /// controller.
        /// </summary>
        public override string GetGetPreferredDomainController(string server, bool doNotIncludePort)
        {
            throw new NotSupportedException();
        }

        public override CreateDirectoryObjectResult CreateObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> properties, DirectoryConnectorOperationContext context)
        {
            // The executor keeps state from the run in its Data property, which is read below, so
            // one instance is used per call.
            var createObjectExecutor = new CreateAzureADObjectExecutor();
            createObjectExecutor.Execute(objectPath, properties, this, context);

            // Check if object path was resolved after creation.
            // For example, Entra ID user UPN is unknown until mailbox is
            // provisioned by Exchange Online PS for mailbox-enabled user.
            objectPath = createObjectExecutor.Data.ObjectPath;

            // Trying to bind to the object path, found objectGuid and store it to CreateDirectoryObjectResult.
            Guid objectGuid = Guid.Empty;
            try
            {
                // Binds with only objectGuid loaded; when the value is absent, objectGuid stays
                // Guid.Empty and the result still carries the resolved path.
                Guid? objectGuidFromBind = AdmSearchResult.ExtractGuidValue(
                    this.GetObject(objectPath, new string[] { "objectGuid" }, false, context),
                    "objectGuid");

                if (objectGuidFromBind.HasValue)
                {
                    objectGuid = objectGuidFromBind.Value;
                }
            }
            catch (COMException)
            {
                // Suppress possible COMException in case of not actually created object
            }

            // objectGuid is Guid.Empty when the bind threw a COMException or returned no GUID.
            return new CreateDirectoryObjectResult(objectPath, objectGuid);
        }

        public override void ModifyObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> modifications, DirectoryConnectorOperationContext context)
        {
            // A new executor is created per call, just as in CreateObject.
            var modifyObjectExecutor = new ModifyAzureADObjectExecutor();
            modifyObjectExecutor.Execute(objectPath, modifications, this, context);
        }

        public override void DeleteObject(AdsPath objectPath, bool deleteAsSubtree, DirectoryConnectorOperationContext context)
        {
            // deleteAsSubtree is not passed on; the executor only receives the path.
            var deleteObjectExecutor = new DeleteAzureADObjectExecutor(this, context);
            deleteObjectExecutor.Execute(objectPath);
        }

        public override bool ComparePropertyValue(AdsPath objectPath, string propertyName, object value, DirectoryConnectorOperationContext context)
        {
            return CompareAzureADPropertyValueExecutor.Execute(objectPath, propertyName, value, this, context);
        }

        public override AdsPath MoveObject(AdsPath objectPath, AdsPath newContainerPath, string newRdn, DirectoryConnectorOperationContext context)
        {
            // The object is bound once before any change, so its GUID and original parent path are
            // taken from the object as it was before the rename or move.
            IAdmObject targetObject = AdmObjectBinder.BindToObject(objectPath, context.ClientContext, false, "name");

            // Move operation is able to either move and/or rename the object.
            if (!string.IsNullOrEmpty(newRdn))
            {
                // Only the value part of the RDN is compared with the current name, and the rename
                // is written as an update of the name property rather than as a separate rename
                // call.
                newRdn = Transform.RemoveNonReadableSuffixFromRdn(newRdn);
                string newName = new Rdn(newRdn).Value;

                // A missing name reads as an empty string, so any non-empty new name counts as
                // different.
                string oldName = AdsiHelper.GetAttributeValue<string>((IADsPropertyList)targetObject, "name", string.Empty);

                // Ordinal comparison is case-sensitive: renaming "Sales" to "sales" still sends an
                // update.
                if (!oldName.Equals(newName, StringComparison.Ordinal))
                {
                    var modifications = new PropertyModification[] {
                        new PropertyModification(
                            "name",
                            ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                            newName)
                        };

                    var modifyObjectExecutor = new ModifyAzureADObjectExecutor();
                    modifyObjectExecutor.Execute(objectPath, modifications, this, context);
                }
            }

            if (newContainerPath != null)
            {
                // Parent DNs are compared as DN objects, and the move executor runs only when the
                // target container differs from the current parent.
                DN oldParentDN = new DN(AdsiHelper.GetObjectParent(targetObject.ObjectInfo.Path).DN);
                DN newParentDN = new DN(newContainerPath.DN);

                if (!oldParentDN.Equals((object)newParentDN))
                {
                    MoveAzureADObjectExecutor.Execute(objectPath, newContainerPath, this, context);
                }
            }

            // The path can change after a rename or move, so the new path is found again by the
            // GUID taken from the earlier bind.
            return this.Queries.FindObject(targetObject.ObjectInfo.ObjectGuid).AdsPath;
        }

        public override AdsPath RestoreDeletedObject(AdsPath objectPath, AdsPath restoreContainerPath, string newRdn, DirectoryConnectorOperationContext context)
        {
            var restoreObjectExecutor = new RestoreDeletedAzureADObjectExecutor(this, context);
            return restoreObjectExecutor.Execute(objectPath, restoreContainerPath, newRdn);
        }

        public override ISearchResultSource CreateSearchResultSource(AdsPath baseObjectPath, DirectoryConnectorOperationContext context)
        {
            // A missing base object or a base path without a server is a caller error and throws;
            // an unknown domain is not.
            if (baseObjectPath == null)
            {
                throw new InvalidOperationException(AdsiStrings.ErrorSearchBaseObjectNotSpecified);
            }

            if (string.IsNullOrEmpty(baseObjectPath.Server))
            {
                throw new InvalidOperationException(AdsiStrings.ErrorSearchAdsPathServerless);
            }

            ManagedDomain domain;
            // A server that is not a managed domain, or that is a managed domain of another
            // directory type, yields an empty result source instead of an error.
            if (!ManagedDomainServices.TryGetManagedDomain(NtdsDirectoryIdentifier.GetServerWithoutPort(baseObjectPath.Server), out domain)
                || domain is not AzureADManagedDomain azureADDomain)
            {
                return new EmptySearchResultSource(context.ClientContext);
            }

            // Checked before the source is built, so a domain that is not operating fails here and
            // no search is started.
            azureADDomain.Status.EnsureOperating();

            try
            {
                // The backend store is bound to this specific domain, and the base path is set on
                // the source after construction.
                return new AzureADSearchResultSource(new AzureADObjectBackendStore(azureADDomain), this, context)
                {
                    BaseObjectPath = baseObjectPath
                };
            }
            catch (InvalidDomainException)
            {
                // It is possible that directory domain was removed while UPDM had not yet been updated.
                ManagedDomainServices.UpdateManagedDomainsAsync();
                // The managed-domain refresh is started without waiting for it, and the original
                // exception is rethrown with its stack intact.
                throw;
            }
        }

        public override bool GetProtectedFromDeletion(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            return ProtectFromDeletionAzureADExecutor.IsProtected(objectPath, this, context);
        }

        public override void SetProtectedFromDeletion(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context)
        {
            ProtectFromDeletionAzureADExecutor.Execute(objectPath, value, this, context);
        }

        public override Guid[] GetParentGroupGuids(AdsPath objectPath, bool directOnly, DirectoryConnectorOperationContext context)
        {
            // The cast throws if the object's domain is not an Entra ID managed domain, so this
            // method expects an Entra object path.
            var managedDomain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(objectPath, false);

            AdsPath baseObjectPath = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);

            Criteria criteria = new Criteria();
            // directOnly chooses between the direct and the transitive membership search
            // attribute; both are matched against the object's DN as given in objectPath.
            criteria.AddType(
                "group",
                new SimpleCriteriaItem()
                {
                    Property = directOnly ?
                        "adm-SearchAttrDirectMembers" :
                        "adm-SearchAttrMembers",
                    Operator = "eq",
                    Values = { objectPath.DN }
                });

            DirectorySearcher searcher = DirectorySearcherBuilder.Default(baseObjectPath)
                .Criteria(criteria)
                .AddPropertiesToLoad("objectGuid", "onPremisesObjectGuid", "onPremisesDomainName")
                .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(managedDomain))
                .Build();

            var parentGroupGuids = new List<Guid>();
            foreach (AdmSearchResult result in searcher)
            {
                Guid? objectGuid = result.GetObjectGuid();

                // Results without an objectGuid are skipped.
                if (objectGuid.HasValue)
                {
                    string onPremiseDomainName = result.GetValue<string>("onPremisesDomainName");
                    Guid? onPremiseObjectGuid = result.GetGuidValue("onPremisesObjectGuid");
                    // All three conditions are needed: for example, a group synced from domain
                    // "corp.example" that is in the hide list contributes its
                    // onPremisesObjectGuid; the same group with an empty domain name contributes
                    // its cloud GUID.
                    if (onPremiseObjectGuid.HasValue
                        && !string.IsNullOrEmpty(onPremiseDomainName)
                        && managedDomain.DomainsToHideSyncedObjectsFrom.Contains(onPremiseDomainName))
                    {
                        // The object is synced from a domain, which settings require to hide object synced.
                        parentGroupGuids.Add(onPremiseObjectGuid.Value);
                    }
                    else
                    {
                        parentGroupGuids.Add(objectGuid.Value);
                    }
                }
            }

            return parentGroupGuids.ToArray();
        }

        public override Sid[] GetTokenGroups(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            var managedDomain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(objectPath, false);

            // Unlike GetParentGroupGuids, the DN is resolved through GetObjectDN rather than read
            // from objectPath.DN.
            string objectDN = this.GetObjectDN(objectPath, context);

            Criteria criteria = new Criteria();
            // Both conditions must hold: the object is a transitive member, and the group is a
            // security group.
            criteria.AddType(
                "group",
                new CompoundCriteriaItem()
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new SimpleCriteriaItem()
                        {
                            Property = "adm-SearchAttrMembers",
                            Operator = "eq",
                            Values = { objectDN }
                        },
                        new SimpleCriteriaItem()
                        {
                            Property = "adm-SearchAttrGroupType",
                            Operator = "eq",
                            Values = { "security" }
                        },
                    }
                });

            DirectorySearcher searcher = this.BuildSearcher(context).BaseObjectPath(new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
                .PropertiesToLoad("objectSid", "onPremisesDomainName", "onPremisesSecurityIdentifier")
                .Criteria(criteria)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(managedDomain))
                .Build();

            // The list is created only on the first group with a SID, so the method allocates
            // nothing when there are no matches.
            List<Sid> groupSids = null;
            foreach (AdmSearchResult result in searcher)
            {
                byte[] objectSid = result.GetValue<byte[]>("objectSid");
                // Groups without objectSid are skipped entirely.
                if (objectSid != null)
                {
                    if (groupSids == null)
                    {
                        groupSids = new List<Sid>();
                    }

                    Sid onPremiseObjectSid = result.GetSidValue("onPremisesSecurityIdentifier");
                    string onPremiseDomainName = result.GetValue<string>("onPremisesDomainName");
                    // Same replacement rule as for GUIDs: synced groups from hidden domains
                    // contribute their on-premises SID.
                    if (onPremiseObjectSid != null
                        && !string.IsNullOrEmpty(onPremiseDomainName)
                        && managedDomain.DomainsToHideSyncedObjectsFrom.Contains(onPremiseDomainName))
                    {
                        // The object is synced from a domain, which settings require to hide object synced.
                        groupSids.Add(onPremiseObjectSid);
                    }
                    else
                    {
                        // The cloud SID is parsed from its binary form starting at offset 0.
                        groupSids.Add(new Sid(objectSid, 0));
                    }
                }
            }

            // No match yields an empty array, never null.
            return groupSids?.ToArray() ?? Array.Empty<Sid>();
        }

        public override Sid[] GetTokenGroupsGlobalAndUniversal(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            // Azure AD doesn't have Domain Local groups.
            // So, we can do the same operation as just GetTokenGroups.
            return this.GetTokenGroups(objectPath, context);
        }

        protected override AzureADDirectoryConnectorQueries CreateDirectoryQueries()
        {
            return new AzureADDirectoryConnectorQueries(this);
        }

        protected override AzureADGroupOperations CreateGroupOperations()
        {
            return new AzureADGroupOperations(this);
        }

        protected override AzureADUserOperations CreateUserOperations()
        {
            return new AzureADUserOperations(this);
        }

        protected override AzureADManagedByOperations CreateManagedByOperations()
        {
            return new AzureADManagedByOperations(this);
        }

        protected override AzureADExchangeOperations CreateExchangeOperations()
        {
            // Exchange operations share one singleton command executor factory for Exchange Online
            // PowerShell.
            return new AzureADExchangeOperations(this, ExchangeOnlinePowerShellCommandExecutorFactory.Singleton);
        }

        protected override AzureADDomainManager CreateDomainManager()
        {
            return new AzureADDomainManager(this);
        }

        public IGraphServiceClientProvider ClientProvider => this.clientProvider;

        /// <summary>
        /// Returns null when the object is not found, is not synced, comes from a managed domain
        /// that is not on-premises, or has no on-premises GUID, and also when no matching
        /// on-premises object is found. An unmanaged or non-operating source domain returns null or
        /// throws, depending on throwIfOnPremiseDomainNotManaged.
        /// </summary>
        public AdmSearchResult GetOnPremiseSyncSource(AdsPath objectPath, string[] requiredAttributes, bool throwIfOnPremiseDomainNotManaged, DirectoryConnectorOperationContext context)
        {
            AdmSearchResult result = GetObject(objectPath, new string[]
            {
                "onPremisesDomainName",
                "onPremisesObjectGuid",
                "isDeleted",
            }, true, context);

            // The object may be missing, and that case yields null rather than an exception.
            if (result == null)
            {
                return null;
            }

            string onPremiseDomainName = result.GetValue<string>("onPremisesDomainName");
            // With no onPremisesDomainName the object is treated as cloud-only.
            if (onPremiseDomainName == null)
            {
                return null;
            }

            if (!ManagedDomainServices.TryGetManagedDomain(onPremiseDomainName, out ManagedDomain domain)
                || !domain.Status.IsOperating)
            {
                if (throwIfOnPremiseDomainNotManaged)
                {
                    // When the domain is known but not operating, EnsureOperating may throw its
                    // own status error first; the generic "not managed" exception follows for an
                    // unknown domain.
                    if (domain != null)
                    {
                        domain.Status.EnsureOperating();
                    }
                    throw new InvalidDomainException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            DirectoryStrings.ErrorDomainIsNotManagedTemplate,
                            onPremiseDomainName));
                }
                else
                {
                    return null;
                }
            }

            if (domain.DirectoryType != DirectoryType.OnPremise)
            {
                return null;
            }

            Guid? onPremiseObjectGuid = result.GetGuidValue("onPremisesObjectGuid");
            if (!onPremiseObjectGuid.HasValue)
            {
                return null;
            }

            // The on-premises object is looked up by its GUID in the source domain, limited to one
            // result.
            DirectorySearcherBuilder searcherBuilder = DirectorySearcherBuilder.Default(domain)
                .Criteria(Criteria.Create(onPremiseObjectGuid.Value))
                .PropertiesToLoad(PrepareRequiredAttributes(requiredAttributes))
                .SizeLimit(1);

            // If the Entra object is deleted, the search also covers tombstoned on-premises
            // objects, so a deleted source can still be found.
            if (result.IsDeleted)
            {
                searcherBuilder.Tombstone(true);
            }

            // Returns the first result at once; an empty search falls through to null.
            foreach (AdmSearchResult onPremiseResult in searcherBuilder.Build())
            {
                return onPremiseResult;
            }

            return null;
        }
    }
}
