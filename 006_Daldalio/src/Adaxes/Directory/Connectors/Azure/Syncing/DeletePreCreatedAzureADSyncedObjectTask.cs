/*
 * Background task, run on the thread pool, that deletes Azure AD users and groups pre-created from
 * on-premises objects whose source objects no longer exist. For each Azure AD domain it collects
 * the source GUIDs grouped by on-premises domain name, removes every GUID still found on-premises,
 * then deletes the Azure objects that point to the remaining GUIDs. When a lookup cannot be done,
 * that domain's GUIDs are dropped, so objects are kept rather than deleted.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

internal class DeletePreCreatedAzureADSyncedObjectTask : Task
{
    /// <summary>
    /// Null means every on-premises managed domain; the client passes an explicit list for runs
    /// limited to domains where deletions were reported.
    /// </summary>
    private readonly string[]? onPremisesDomains;

    public DeletePreCreatedAzureADSyncedObjectTask(string[]? onPremisesDomains)
    {
        this.onPremisesDomains = onPremisesDomains;
    }

    public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

    public override void Execute()
    {
        string[] domains;
        if (this.onPremisesDomains is null)
        {
            domains = ManagedDomainServices
                .GetManagedDomains(DirectoryType.OnPremise)
                .Select((domain) => domain.Name)
                .ToArray();
        }
        else
        {
            domains = this.onPremisesDomains;
        }

        IList<ManagedDomain> azureDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD);
        // Nothing to do without at least one Azure AD domain and one on-premises domain.
        if (azureDomains.Count == 0 || domains.Length == 0)
        {
            return;
        }

        // Permit delete nonexistent onprem objects only.
        CompoundCriteriaItem criteriaItem = new CompoundCriteriaItem
        {
            LogicalOperator = LogicalOperator.And,
            Items =
                {
                    SimpleCriteriaItem.CreateEmpty("adm-AzurePreCreatedFromGuid", false),
                    SimpleCriteriaItem.CreateEmpty("onPremisesSyncEnabled", true),
                    SimpleCriteriaItem.CombineWithOr("onPremisesDomainName", domains),
                }
        };

        Criteria azureObjectCriteria = new();
        // Users and groups get the same conditions; the clone keeps the two types from sharing one
        // item instance.
        azureObjectCriteria.AddType("user", criteriaItem.Clone());
        azureObjectCriteria.AddType("group", criteriaItem);

        foreach (ManagedDomain domain in azureDomains)
        {
            // The cast relies on every domain of the Azure AD type being an AzureADManagedDomain.
            ProcessAzureADDomain(azureObjectCriteria, (AzureADManagedDomain)domain);
        }
    }

    private static void ProcessAzureADDomain(Criteria azureObjectCriteria, AzureADManagedDomain domain)
    {
        // Keys compare case-insensitively, so differently cased spellings of one domain name share
        // a set.
        Dictionary<string, HashSet<Guid>> onPremiseGuidMap = new(StringComparer.OrdinalIgnoreCase);

        DirectorySearcher searcher = DirectorySearcherBuilder
            .Default(domain)
            .Criteria(azureObjectCriteria)
            .PropertiesToLoad(new[]
            {
                "onPremisesDomainName",
                "adm-AzurePreCreatedFromGuid",
            })
            .DoNotCacheResults()
            .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(domain))
            .Build();
        // Results lacking a domain name or a source GUID are skipped; the HashSet drops duplicate
        // GUIDs.
        foreach (AdmSearchResult searchResult in searcher)
        {
            var onPremiseDomainName = searchResult.GetValue<string>("onPremisesDomainName");
            if (string.IsNullOrEmpty(onPremiseDomainName))
            {
                continue;
            }

            Guid? onPremiseObjectId = searchResult.GetGuidValue("adm-AzurePreCreatedFromGuid");
            if (onPremiseObjectId == null)
            {
                continue;
            }

            if (!onPremiseGuidMap.TryGetValue(onPremiseDomainName, out HashSet<Guid>? onPremiseObjectIdSet))
            {
                onPremiseObjectIdSet = new();
                onPremiseGuidMap.Add(onPremiseDomainName, onPremiseObjectIdSet);
            }

            onPremiseObjectIdSet.Add(onPremiseObjectId.Value);
        }

        // Remove GUIDs of existing objects.
        RemoveExistentOnPremiseObjectGuids(onPremiseGuidMap);

        // Grouping by domain is only needed for the existence check; deletion searches by GUID
        // alone.
        var onPremiseGuids = new List<Guid>();
        foreach (KeyValuePair<string, HashSet<Guid>> kvp in onPremiseGuidMap)
        {
            onPremiseGuids.AddRange(kvp.Value);
        }

        DeleteAzureADObjects(onPremiseGuids, domain);
    }

    private static void RemoveExistentOnPremiseObjectGuids(Dictionary<string, HashSet<Guid>> onPremiseGuidMap)
    {
        foreach (KeyValuePair<string, HashSet<Guid>> groupInDomain in onPremiseGuidMap)
        {
            // An unknown or non-operating domain cannot be checked, so its GUIDs are cleared and
            // none of its objects are deleted.
            if (!ManagedDomainServices.TryGetManagedDomain(groupInDomain.Key, out ManagedDomain? managedDomain) ||
                !managedDomain!.Status.IsOperating)
            {
                groupInDomain.Value.Clear();
            }
            else
            {
                if (groupInDomain.Value.Count == 0)
                {
                    return;
                }

                try
                {
                    // GUIDs are searched in batches; for 2500 GUIDs, i takes 0, 1000 and 2000 and
                    // the batch lengths are 1000, 1000 and min(1000, 500) = 500.
                    const int batchSize = 1000;
                    var objectGuids = groupInDomain.Value.ToArray();
                    for (int i = 0; i < objectGuids.Length; i += batchSize)
                    {
                        int batchLength = Math.Min(batchSize, objectGuids.Length - i);

                        // One criteria item ORs all GUID values of the batch into a single search.
                        var criteriaItem = new SimpleCriteriaItem
                        {
                            Property = "objectGuid",
                            Operator = "eq",
                            ValueLogicalOperator = LogicalOperator.Or,
                        };

                        for (int j = 0; j < batchLength; j++)
                        {
                            criteriaItem.AddValue(objectGuids[i + j]);
                        }

                        DirectorySearcher searcher = DirectorySearcherBuilder
                            .Default(managedDomain)
                            .Criteria(new Criteria(criteriaItem, "*"))
                            .PropertiesToLoad(new[] { "objectGuid" })
                            .Build();
                        foreach (AdmSearchResult existentObjectInfo in searcher)
                        {
                            Guid? existentObjectId = existentObjectInfo.GetGuidValue("objectGuid");
                            if (existentObjectId != null)
                            {
                                // GUIDs found on-premises are removed; what remains are source
                                // objects that no longer exist.
                                groupInDomain.Value.Remove(existentObjectId.Value);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any search error clears the whole set, so that domain's objects are kept.
                    groupInDomain.Value.Clear();
                }
            }
        }
    }

    private static void DeleteAzureADObjects(List<Guid> onPremiseObjectGuids, AzureADManagedDomain domain)
    {
        if (onPremiseObjectGuids.Count == 0)
        {
            return;
        }

        // Finds the Azure objects whose pre-created-from GUID matches any remaining GUID.
        Criteria azureObjectCriteria = Criteria.Create(
            "adm-AzurePreCreatedFromGuid",
            onPremiseObjectGuids,
            "*");

        DirectorySearcher searcher = DirectorySearcherBuilder
            .Default(domain)
            .Criteria(azureObjectCriteria)
            .PropertiesToLoad(new[]
            {
                "objectGuid",
                "objectClass",
                "onPremisesDomainName",
                "onPremisesObjectGuid",
                "adm-AzureId",
                "whenCreated",
            })
            .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(domain))
            .Build();
        AzureADObjectBackendStore backendStore = new(domain);
        foreach (AdmSearchResult azureObject in searcher)
        {
            string? azureObjectId = azureObject.GetValue<string?>("adm-AzureId");
            // Without the Azure id the backend store cannot be updated, so the object is skipped.
            if (azureObjectId == null)
            {
                continue;
            }

            string? onPremiseDomainName = azureObject.GetValue<string?>("onPremisesDomainName");
            DateTime? createdAt = azureObject.GetValue<DateTime?>("whenCreated");
            // When the creation time is missing, the age check is skipped and the object goes on
            // to deletion.
            if (createdAt != null)
            {
                // Do not delete if object is not older 12h or in the recycle bin yet.
                var objectRevivePeriod = TimeSpan.FromHours(12);
                // For example, an object created 3 hours ago is younger than 12 hours and is
                // deleted only if its on-premises object is found in the tombstone; otherwise a
                // later run handles it.
                if (DateTime.UtcNow.Subtract(createdAt.Value) < objectRevivePeriod)
                {
                    // Check whether there is an object in the tombstone
                    Guid? onPremiseObjectGuid = azureObject.GetGuidValue("onPremisesObjectGuid");
                    if (!onPremiseObjectGuid.HasValue || !IsObjectInTombstone(onPremiseObjectGuid.Value, onPremiseDomainName))
                    {
                        continue;
                    }
                }
            }

            // Records whether onPremisesDomainName was cleared so the finally block restores it.
            bool setBackOnPremiseDomainValue = false;

            if (onPremiseDomainName is not null
                && domain.DomainsToHideSyncedObjectsFrom.Contains(onPremiseDomainName))
            {
                // Remove forbidden value before deletion.
                // Leave other mapped values in to detect if the orginal onprem object was recovered.
                backendStore.SaveProperties(
                    azureObjectId,
                    new[]
                    {
                        new PropertyModification(
                            "onPremisesDomainName",
                            Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_UNKNOWN,
                            Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR),
                    });

                setBackOnPremiseDomainValue = true;
            }

            try
            {
                DirectoryConnectorProvider.Instance.AzureADConnector.DeleteObject(
                    azureObject.AdsPath,
                    false,
                    new DirectoryConnectorOperationContext());
            }
            catch (Exception ex)
            {
                // The log message is chosen by object type; any type other than group is logged as
                // a user.
                bool isGroup = StringComparer.OrdinalIgnoreCase.Equals(azureObject.ObjectType, "group");
                Logger.Log(
                    isGroup ? Utils.SystemLog.LogMessagesService.ErrorDeleteSyncedGroup : Utils.SystemLog.LogMessagesService.ErrorDeleteSyncedUser,
                    new[]
                    {
                        ObjectNameHelper.GetObjectNameForErrorMessage(azureObject.AdsPath),
                        ex.Message,
                    },
                    new()
                    {
                        Exception = ex,
                    });
            }
            finally
            {
                // Runs whether or not deletion failed; onPremiseDomainName is non-null here
                // because the flag is set only after that check.
                if (setBackOnPremiseDomainValue)
                {
                    backendStore.SaveProperties(
                        azureObjectId,
                        new[]
                        {
                            new PropertyModification(
                                "onPremisesDomainName",
                                Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                                Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                                onPremiseDomainName!),
                        });
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the first tombstone search result is marked deleted; a domain name
    /// that is not managed, no result, or any exception gives false, so young objects are kept. An
    /// empty name searches everywhere.
    /// </summary>
    private static bool IsObjectInTombstone(Guid onPremObjectId, string? domainName)
    {
        try
        {
            ManagedDomain? managedDomain = null;
            if (!string.IsNullOrEmpty(domainName) && !ManagedDomainServices.TryGetManagedDomain(domainName, out managedDomain))
            {
                return false;
            }

            DirectorySearcherBuilder builder;
            if (managedDomain is null)
            {
                builder = DirectorySearcherBuilder.Everywhere();
            }
            else
            {
                builder = DirectorySearcherBuilder.Default(managedDomain);
            }

            // "1.1" requests no attributes, as in LDAP, since only the deleted flag is read.
            var searcher = builder
                .Criteria(Criteria.Create(onPremObjectId))
                .PropertiesToLoad(new[] { "1.1" })
                .Tombstone(true)
                .Build();
            foreach (AdmSearchResult searchResult in searcher)
            {
                return searchResult.IsDeleted;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
