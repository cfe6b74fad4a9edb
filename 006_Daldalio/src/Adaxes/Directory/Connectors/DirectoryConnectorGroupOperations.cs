/*
 * Forms the base for group-related connector helpers. It stores the connector passed in for
 * subclasses, which implement membership listing, membership filtering, cross-domain membership
 * checks, and the manager flag for updating members with native tools.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors
{
    internal abstract class DirectoryConnectorGroupOperations<TConnector> : IDirectoryConnectorGroupOperations
        where TConnector : IDirectoryConnector
    {
        private readonly TConnector connector;

        protected DirectoryConnectorGroupOperations(TConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// The CancellationToken goes to the implementation, so the cost of a long membership
        /// enumeration is left to the subclass to limit.
        /// </summary>
        public abstract IDictionary<Guid, AdsPath> GetGroupMembers(AdsPath groupPath, bool directOnly, bool includeAdsPath, bool removeSelfFromResult, DirectoryConnectorOperationContext context, CancellationToken cancellationToken);

        public abstract ICollection<string> FilterByMembership(AdsPath groupPath, ICollection<string> distinguishedNames, bool directOnly, DirectoryConnectorOperationContext context);

        public abstract bool CanHaveMembersInDomain(AdsPath groupPath, string domainName, DirectoryConnectorOperationContext context);

        public abstract bool GetManagerCanUpdateMembersViaNativeTools(AdsPath objectPath, DirectoryConnectorOperationContext context);

        /// <summary>
        /// Receives the old and the new managedBy value together with the flag, so an
        /// implementation has both managers at hand when applying the setting.
        /// </summary>
        public abstract void SetManagerCanUpdateMembershipViaNativeTools(AdsPath objectPath, string oldManagedBy,
                                                                         string newManagedBy, bool value,
                                                                         DirectoryConnectorOperationContext context);

        protected TConnector Connector
        {
            get
            {
                return connector;
            }
        }
    }
}
