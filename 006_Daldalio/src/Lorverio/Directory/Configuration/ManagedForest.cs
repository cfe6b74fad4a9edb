using System;
using System.Collections.Generic;
using Daldalio.Lorverio.Adsi.Domains;
using Daldalio.Lorverio.Directory;
using Daldalio.Lorverio.Directory.Cache;
using Daldalio.Lorverio.Directory.Connectors;
using Daldalio.Lorverio.Directory.Remoting;
using Daldalio.Lorverio.Directory.Runtime;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Directory.Configuration
{
    /// <summary>
    /// A forest identified only by its name; domain lists and operational state are looked up on
    /// each access, not stored.
    /// </summary>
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

        /// <summary>
        /// Builds a new list on every read, so callers should keep the result rather than read it
        /// repeatedly.
        /// </summary>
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

            // Forest names compare case-insensitively; GetHashCode uses the same comparer so
            // hashing agrees with equality.
            return StringComparer.OrdinalIgnoreCase.Equals(forestName, other.forestName);
        }

        public override int GetHashCode() => 1996821698 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(forestName);

        public override string ToString() => forestName;
    }
}
