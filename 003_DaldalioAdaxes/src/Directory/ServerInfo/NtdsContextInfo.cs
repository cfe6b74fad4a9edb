/*
 * Holds the per-context server data: an identifier, query policies, a schema and the dSHeuristics
 * switches. It is built either by querying a server through NtdsServerInfo or from parts that are
 * already loaded. Only the schema can be replaced after construction.
 */
using System;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
    internal class NtdsContextInfo
    {
        /// <summary>
        /// Readonly, so the identifier stays fixed even when the schema is replaced through the
        /// setter.
        /// </summary>
        private readonly NtdsContextIdentifier contextId;

        private NtdsQueryPolicies queryPolicies;

        private NtdsSchema ntdsSchema;

        private NtdsHeuristics ntdsHeuristics;

        
        internal NtdsContextInfo(
            NtdsContextIdentifier contextId,
            NtdsServerInfo serverInfo)
        {
            if (contextId == null)
            {
                throw new ArgumentNullException("contextId");
            }

            if (serverInfo == null)
            {
                throw new ArgumentNullException("serverInfo");
            }

            this.contextId = contextId;

            // Query policies are created first because loading the schema takes them as an
            // argument. The heuristics are read afterwards and do not depend on either.
            queryPolicies = new NtdsQueryPolicies(serverInfo);
            ntdsSchema = NtdsSchema.GetSchema(serverInfo, queryPolicies);
            ntdsHeuristics = NtdsHeuristics.CreateInstance(serverInfo);
        }

        /// <summary>
        /// Used when the parts already exist. Every argument is required, and a null one throws
        /// before any field is assigned.
        /// </summary>
        internal NtdsContextInfo(
            NtdsContextIdentifier contextId,
            NtdsQueryPolicies queryPolicies,
            NtdsSchema ntdsSchema,
            NtdsHeuristics ntdsHeuristics)
        {
            if (contextId == null)
            {
                throw new ArgumentNullException("contextId");
            }

            if (queryPolicies == null)
            {
                throw new ArgumentNullException("queryPolicies");
            }

            if (ntdsSchema == null)
            {
                throw new ArgumentNullException("ntdsSchema");
            }

            if (ntdsHeuristics == null)
            {
                throw new ArgumentNullException("ntdsHeuristics");
            }

            this.contextId = contextId;
            this.queryPolicies = queryPolicies;
            this.ntdsSchema = ntdsSchema;
            this.ntdsHeuristics = ntdsHeuristics;
        }


        public NtdsContextIdentifier ContextId
        {
            get
            {
                return contextId;
            }
        }

        public NtdsQueryPolicies QueryPolicies
        {
            get
            {
                return queryPolicies;
            }
        }

        /// <summary>
        /// Unlike the other parts, the schema has a public setter with no null check, so a caller
        /// can swap in another schema after construction.
        /// </summary>
        public NtdsSchema Schema
        {
            get
            {
                return ntdsSchema;
            }
            set
            {
                ntdsSchema = value;
            }
        }

        public NtdsHeuristics Heuristics
        {
            get
            {
                return ntdsHeuristics;
            }
        }
    }
}
