/*
 * Models an Azure AD forest as a single-domain forest: its only domain name is the forest name,
 * and it exposes at most one directory partition, built from its first managed domain.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal class AzureADManagedForest : ManagedForest
    {
        public AzureADManagedForest(ForestDirectoryInfo forestInfo)
            : base(forestInfo)
        {
        }

        public override DirectoryType DirectoryType
        {
            get { return DirectoryType.AzureAD; }
        }

        public override IList<string> AllDomainNames
        {
            get { return new[] { Name }; }
        }

        public override DirectoryPartition[] GetPartitions()
        {
            // Only the first managed domain is used.
            var managedDomain = ManagedDomains.FirstOrDefault();
            var directoryPartitions = new List<DirectoryPartition>(1);

            // No partition is returned while the domain is waiting for init, or while it is
            // inactive with no naming context to build a DN from; an inactive domain that still
            // has a naming context gets its partition.
            if (managedDomain.Status.IsWaitingForInit ||
                (managedDomain.Status.IsInactive && managedDomain.DefaultNamingContext == null))
            {
                return Array.Empty<DirectoryPartition>();
            }

            var dnsPartition = new DirectoryPartition(
                managedDomain.Name,
                new DN(managedDomain.DefaultNamingContext));
            directoryPartitions.Add(dnsPartition);

            return directoryPartitions.ToArray();
        }
    }
}
