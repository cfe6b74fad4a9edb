/*
 * Identifies a managed forest by its name, taken from ForestDirectoryInfo at construction, and
 * leaves the domain list and partitions to subclasses. ManagedDomains and HasOperatingDomains are
 * recomputed through ManagedDomainServices from AllDomainNames on every access.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal abstract class ManagedForest
    {
        private readonly string forestName;

        protected ManagedForest(ForestDirectoryInfo forestInfo)
        {
            ExceptionHelper.ThrowIfNull(forestInfo, "forestInfo");
            forestName = forestInfo.ForestName;
        }

        public abstract DirectoryType DirectoryType { get; }

        public string Name => forestName;

        public IList<ManagedDomain> ManagedDomains => ManagedDomainServices.GetManagedDomains(AllDomainNames);

        public abstract IList<string> AllDomainNames { get; }

        public bool HasOperatingDomains => ManagedDomainServices.IsAnyManagedDomainOperational(AllDomainNames);

        public abstract DirectoryPartition[] GetPartitions();

        public override bool Equals(object obj)
        {
            ManagedForest other = obj as ManagedForest;
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Names compare ignoring case, so forests named Corp.local and corp.local are equal;
            // GetHashCode uses the same comparer to keep equal forests hashing alike.
            return StringComparer.OrdinalIgnoreCase.Equals(forestName, other.forestName);
        }

        public override int GetHashCode() => 1996821698 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(forestName);

        public override string ToString() => forestName;
    }
}
