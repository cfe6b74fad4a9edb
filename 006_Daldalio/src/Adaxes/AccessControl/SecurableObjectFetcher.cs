/*
 * Resolves a set of DNs into SecurableObject instances by searching the directory, possibly across
 * several servers. The constructor seeds workMap with every distinct DN mapped to null; each
 * search replaces a null with the object built from its result, and FetchObjects returns only the
 * non-null values. FetchObjectsImpl first searches the main server for all DNs. It then groups the
 * DNs that are still null by the server that holds them and retries them on the backend server or
 * on operating managed domains. Within one server, DNs are bucketed by naming context, and
 * deleted-object DNs are searched separately with tombstone search on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// An instance keeps its results in workMap, and each FetchObjects call runs every search again
    /// over all keys.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Acl", Justification = "To conform naming of SecurableObject.AddAce().")]
    internal class SecurableObjectFetcher
    {
        readonly IDirectoryServerInfo mainServerInfo;
        /// <summary>
        /// Keys are the requested DNs, plus any differently formed DN a search returns; a null
        /// value means the object has not been found yet.
        /// </summary>
        readonly Dictionary<DN, SecurableObject> workMap;
        readonly SecurableObjectRequiredData requiredData;


        public SecurableObjectFetcher(
            IDirectoryServerInfo mainServerInfo, ICollection<DN> objectDNs,
            SecurableObjectRequiredData requiredData
        )
        {
            this.mainServerInfo = mainServerInfo;

            // An input DN equal to one already present is kept once; capacity is taken from the
            // input count.
            workMap = new Dictionary<DN, SecurableObject>(objectDNs.Count);

            foreach (var dn in objectDNs)
            {
                if (!workMap.ContainsKey(dn))
                {
                    workMap.Add(dn, null);
                }
            }


            this.requiredData = requiredData;
        }


        public List<SecurableObject> FetchObjects()
        {
            FetchObjectsImpl();


            // DNs not found on any server stay null and are left out, so the list can be shorter
            // than the input.
            var resultList = new List<SecurableObject>(workMap.Count);

            foreach (var objectEntry in workMap)
            {
                if (objectEntry.Value != null)
                {
                    resultList.Add(objectEntry.Value);
                }
            }

            return resultList;
        }


        void FetchObjectsImpl()
        {
            // Bucketing enumerates these keys completely before any search writes back into
            // workMap.
            FetchObjects(mainServerInfo, workMap.Keys);

            // Only DNs still mapped to null after the main-server pass are retried elsewhere.
            var unrecognizedObjectDNs = GetUnrecognizedObjects();
            if (unrecognizedObjectDNs.Count == 0)
            {
                return;
            }


            var groupedByServer = GroupObjectsByServer(unrecognizedObjectDNs);
            foreach (var groupedEntry in groupedByServer)
            {
                string serverName = groupedEntry.Key;
                var groupedObjectDNs = groupedEntry.Value;


                if (serverName.Length == 0)
                {
                    // object is from our partition, and.. 
                    // .. unable to locate it on Adaxes backend server logged by the client,
                    // .. possibly the object has been moved to some other non-replica partition.

                    continue;
                }


                // The match against the backend server name ignores case. A managed domain is
                // searched only while its status is operating, and a group matching neither
                // condition is skipped, so its DNs stay null.
                if (StringComparer.OrdinalIgnoreCase.Equals(BackendInfo.Instance.Server, serverName))
                {
                    // the main server certainly can't have non-replica partition "foreign" objects,

                    // object was logged by replica and is probably in this replica partition (DP or GC or config?)
                    FetchObjects(ServerInfoFactory.GetServerInfo(serverName), groupedObjectDNs);
                }
                else if (ManagedDomainServices.IsManagedDomain(serverName) &&
                    ManagedDomainServices.GetManagedDomain(serverName).Status.IsOperating)
                {
                    // object was logged by managed domain and we are working with it now

                    FetchObjects(ServerInfoFactory.GetServerInfo(serverName), groupedObjectDNs);
                }
            }
        }

        /// <summary>
        /// Builds a separate list so workMap can be written during the later searches without
        /// disturbing an enumeration of it.
        /// </summary>
        List<DN> GetUnrecognizedObjects()
        {
            var resultList = new List<DN>();

            foreach (var objectEntry in workMap)
            {
                if (objectEntry.Value == null)
                {
                    resultList.Add(objectEntry.Key);
                }
            }

            return resultList;
        }


        void FetchObjects(IDirectoryServerInfo serverInfo, ICollection<DN> objectDNs)
        {
            // Each naming context listed in the server's RootDSE becomes one bucket.
            var servers = new List<ServerPartitionInfo>(serverInfo.RootDse.NamingContexts.Count);

            foreach (string namingContext in serverInfo.RootDse.NamingContexts)
            {
                var serverInfoEntry = new ServerPartitionInfo(namingContext);
                servers.Add(serverInfoEntry);
            }


            foreach (var objectDN in objectDNs)
            {
                string objectDNAsString = objectDN.ToString();

                ServerPartitionInfo partition = null;

                // A DN goes to the longest naming context it ends with. For example,
                // 'CN=U,CN=Configuration,DC=x,DC=y' ends with both 'DC=x,DC=y' and
                // 'CN=Configuration,DC=x,DC=y' and goes to the latter.
                foreach (var server in servers)
                {
                    if (objectDNAsString.EndsWith(server.PartitionDN,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        if (partition == null ||
                            server.PartitionDN.Length > partition.PartitionDN.Length)
                        {
                            partition = server;
                        }
                    }
                }


                // A DN ending with no naming context of this server is not searched here and stays
                // null.
                if (partition != null)
                {
                    partition.AddObjectDN(objectDNAsString);
                }
            }


            // Each partition leads to at most two searches: one for live DNs, then one with
            // tombstone search on for DNs under its Deleted Objects container.
            foreach (var partition in servers)
            {
                var objectDNsInPartition = partition.GetObjectDNs();
                if (!objectDNsInPartition.IsNullOrEmpty())
                {
                    FetchObjectsInPartition(serverInfo, partition.PartitionDN,
                        objectDNsInPartition, false
                    );
                }


                var deletedObjectDNsInPartition = partition.GetDeletedObjectDNs();
                if (!deletedObjectDNsInPartition.IsNullOrEmpty())
                {
                    FetchObjectsInPartition(serverInfo, partition.PartitionDN,
                        deletedObjectDNsInPartition, true
                    );
                }
            }
        }


        /// <summary>
        /// Runs one search rooted at the partition on the given server, with criteria built from
        /// the listed DNs.
        /// </summary>
        void FetchObjectsInPartition(IDirectoryServerInfo serverInfo, string partitionDN,
            List<string> objectDNs, bool tombstone)
        {
            var searcher = DirectorySearcherBuilder.Default(
                new AdsPath("Adaxes", serverInfo.Server, partitionDN))
                .Tombstone(tombstone)
                .Criteria(Criteria.CreateForDNs(objectDNs, "*"))
                .Build();


            // With requiredData, only the properties and descriptor parts it names are loaded.
            // GetForRights always includes distinguishedName, objectClass and objectSid, which
            // CreateFromSearchResult needs before it will build an object.
            if (requiredData != null)
            {
                searcher.SearchParameters.PropertiesToLoad.AddRange(requiredData.Properties.ToArray());
                searcher.SearchParameters.SecurityMasks = requiredData.SecurityDescriptorInfo;

                if (requiredData.SecurityDescriptorInfo != 0)
                {
                    // on some systems SecurityMasks is ensufficient to load the owner..

                    searcher.SearchParameters.PropertiesToLoad.Add("ntSecurityDescriptor");
                }
            }
            else
            {
                // Without requiredData, every attribute that CreateFromSearchResult reads is
                // loaded, and the owner and group are requested from the descriptor.
                searcher.SearchParameters.PropertiesToLoad.AddRange(new string[]
                {
                    "objectClass", "distinguishedName", "objectSid", "ntSecurityDescriptor",
                    "managedBy", "adm-ManagedByList", "manager", "secretary", "assistant"
                });
                searcher.SearchParameters.SecurityMasks =
                    ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER |
                    ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP;
            }


            foreach (IAdmSearchResult searchResult in searcher)
            {
                // A result that CreateFromSearchResult rejects leaves its DN mapped to null.
                var object_ = SecurableObject.CreateFromSearchResult(searchResult);

                if (object_ != null)
                {
                    // search result paths may be case-sensitive in the way they were entered by the user

                    workMap[new DN(object_.DNAsStringFromDirectory)] = object_;
                }
            }
        }


        /// <summary>
        /// Group keys ignore case. When no replica server name is found, the domain name taken from
        /// the DN is the key instead; for example, DNs held on two different replica servers
        /// produce two groups.
        /// </summary>
        static Dictionary<string, List<DN>> GroupObjectsByServer(ICollection<DN> objectDNs)
        {
            // objects reside in the domain where their corresponding
            // AD replica server is. group the objects by this domain.
            // locate an object in the directory to get its replica DC dynamically.
            // return server names to get to the objects in each group.

            // domain meaning NetBIOS name, FQDN, domain controller or DomainDNS.

            var resultMap = new Dictionary<string, List<DN>>(StringComparer.OrdinalIgnoreCase);

            foreach (var objectDN in objectDNs)
            {
                List<DN> objectDNsInSameDomain;


                string replicaServerName = AdsiHelper.GetObjectReplicaServerName(objectDN);
                if (replicaServerName == null)
                {
                    replicaServerName = Transform.ExtractDomainNameFromDN(objectDN);
                }


                if (!resultMap.TryGetValue(replicaServerName, out objectDNsInSameDomain))
                {
                    objectDNsInSameDomain = new List<DN>();
                    resultMap.Add(replicaServerName, objectDNsInSameDomain);
                }


                objectDNsInSameDomain.Add(objectDN);
            }

            return resultMap;
        }


        /// <summary>
        /// Collects the DNs of one naming context, split into live and deleted lists, each of which
        /// stays null until its first DN arrives.
        /// </summary>
        class ServerPartitionInfo
        {
            readonly string partitionDN;
            readonly string deletedObjectsContainerDN;
            List<string> objectDNs;
            List<string> deletedObjectDNs;


            public ServerPartitionInfo(string partitionDN)
            {
                this.partitionDN = partitionDN;
                // For 'DC=x,DC=y' this becomes 'cn=Deleted Objects,DC=x,DC=y'; AddObjectDN
                // compares against it with a case-insensitive suffix test.
                deletedObjectsContainerDN = "cn=Deleted Objects," + partitionDN;
            }


            public string PartitionDN { get { return partitionDN; } }


            public void AddObjectDN(string objectDN)
            {
                // DNs inside the Deleted Objects container go to the list that is searched with
                // tombstone search on.
                if (objectDN.EndsWith(deletedObjectsContainerDN, StringComparison.OrdinalIgnoreCase))
                {
                    if (deletedObjectDNs == null)
                    {
                        deletedObjectDNs = new List<string>();
                    }
                    deletedObjectDNs.Add(objectDN);
                }
                else
                {
                    if (objectDNs == null)
                    {
                        objectDNs = new List<string>();
                    }
                    objectDNs.Add(objectDN);
                }
            }

            public List<string> GetObjectDNs()
            {
                // Null when no live DN was added, which the caller handles with IsNullOrEmpty.
                return objectDNs;
            }

            public List<string> GetDeletedObjectDNs()
            {
                return deletedObjectDNs;
            }
        }
    }
}
