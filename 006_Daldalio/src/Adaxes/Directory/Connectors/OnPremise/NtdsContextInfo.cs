/*
 * Groups the identifier, query policies and directory schema of one naming context. The
 * constructor rejects a null for any of the three. After construction the identifier and query
 * policies are fixed, while the schema can be replaced through its setter.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    /// <summary>
    /// Describes the naming context thar can be found in NTDS.
    /// </summary>
    internal class NtdsContextInfo
    {
        private readonly NtdsContextIdentifier contextId;
        private readonly NtdsQueryPolicies queryPolicies;

        private IDirectorySchema directorySchema;

        internal NtdsContextInfo(NtdsContextIdentifier contextId, NtdsQueryPolicies queryPolicies,
            IDirectorySchema directorySchema)
        {
            if (contextId == null)
            {
                throw new ArgumentNullException(nameof(contextId));
            }
            if (queryPolicies == null)
            {
                throw new ArgumentNullException(nameof(queryPolicies));
            }
            if (directorySchema == null)
            {
                throw new ArgumentNullException(nameof(directorySchema));
            }

            this.contextId = contextId;
            this.queryPolicies = queryPolicies;
            this.directorySchema = directorySchema;
        }

        public NtdsContextIdentifier ContextId
        {
            get { return contextId; }
        }

        public NtdsQueryPolicies QueryPolicies
        {
            get { return queryPolicies; }
        }

        public IDirectorySchema DirectorySchema
        {
            get { return directorySchema; }
            // The only member that can change after construction; the setter assigns the value
            // without the null check the constructor makes.
            set { directorySchema = value; }
        }
    }
}
