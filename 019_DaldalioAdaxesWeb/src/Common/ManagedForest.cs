using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common {
    /// <summary>
    /// Represents Adaxes managed forest.
    /// </summary>
    public class ManagedForest {
        private string name;
        private List<ManagedDomain> domains;

        /// <summary>
        /// Construct instance of <see cref="ManagedForest"/> from DNS name of the forest and
        /// the list of domains within the forest.
        /// </summary>
        /// <param name="name">The DNS name of the forest.</param>
        /// <param name="domains">List of network domains within the current forest.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="domains"/> is null.</exception>
        public ManagedForest(string name, IEnumerable<ManagedDomain> domains) {
            if (domains == null) {
                throw new ArgumentNullException("domains");
            }
            
            this.name = name;
            // The domains are copied, so later changes to the caller's sequence do not affect the
            // forest.
            this.domains = new List<ManagedDomain>(domains);
        }

        /// <summary>
        /// Gets the DNS name of the forest.
        /// </summary>
        public string Name {
            // Null for the group of domains that are not operational and have no known forest.
            get { return this.name; }
        }

        /// <summary>
        /// A collection of the domains within the forest of the current domain.
        /// </summary>
        public ReadOnlyCollection<ManagedDomain> Domains {
            // A new read-only wrapper is returned on each call; callers cannot add or remove
            // domains.
            get { return this.domains.AsReadOnly(); }
        }
    }
}
