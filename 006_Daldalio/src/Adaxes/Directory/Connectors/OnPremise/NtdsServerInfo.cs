/*
 * Describes one connected directory server for the on-premise connector. The constructor reads the
 * server's rootDSE at once and wraps it, so most rootDSE values are fixed from construction. The
 * domain and forest names depend on whether the server is Active Directory. The schema and query
 * policies come from an NtdsContextInfo that must be assigned exactly once through ContextInfo
 * before either is read.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise {
    internal class NtdsServerInfo : IDirectoryServerInfo {
        private readonly NtdsDirectoryIdentifier directoryId;
        private readonly NetworkCredential credential;
        /// <summary>
        /// The only field that changes after construction; it is written once through the
        /// ContextInfo setter.
        /// </summary>
        private NtdsContextInfo contextInfo;
        private readonly OnPremiseDirectoryRootDse rootDse;

        internal NtdsServerInfo(NtdsDirectoryIdentifier directoryId, NetworkCredential credential) {
            this.directoryId = directoryId;
            this.rootDse = new OnPremiseDirectoryRootDse(NtdsRootDse.GetRootDse(directoryId), directoryId);
            this.credential = credential;
        }

        public string Server => directoryId.Server;

        /// <summary>
        /// Null for any server kind other than Active Directory.
        /// </summary>
        public string DomainName
        {
            get
            {
                if (RootDse.ServerKind != NtdsServerKind.ActiveDirectory) {
                    return null;
                }

                return RootDse.DomainName;
            }
        }

        /// <summary>
        /// For any server kind other than Active Directory, this returns the fixed name "Backend"
        /// instead of a forest from the rootDSE.
        /// </summary>
        public string ForestName
        {
            get
            {
                if (RootDse.ServerKind != NtdsServerKind.ActiveDirectory) {
                    return "Backend";
                }

                return RootDse.ForestName;
            }
        }

        /// <summary>
        /// Interface callers get the wrapper, while the public RootDse property exposes the
        /// underlying NtdsRootDse.
        /// </summary>
        IDirectoryRootDse IDirectoryServerInfo.RootDse => rootDse;

        public IDirectorySchema DirectorySchema => ContextInfo.DirectorySchema;

        IDirectoryServerQueryPolicies IDirectoryServerInfo.QueryPolicies => QueryPolicies;

        public NtdsRootDse RootDse => rootDse.Inner;

        public NtdsQueryPolicies QueryPolicies => ContextInfo.QueryPolicies;

        public NetworkCredential Credential => credential;

        public NtdsDirectoryIdentifier DirectoryIdentifier => directoryId;

        /// <summary>
        /// The getter throws InvalidOperationException until a value is set, and the setter throws
        /// if one is already set. DirectorySchema and QueryPolicies fail the same way before
        /// assignment.
        /// </summary>
        public NtdsContextInfo ContextInfo
        {
            get {
                if (contextInfo == null) {
                    throw new InvalidOperationException();
                }
                return contextInfo;
            }
            set {
                if (contextInfo != null) {
                    throw new InvalidOperationException();
                }
                contextInfo = value;
            }
        }

        /// <summary>
        /// Passes through the values read at construction, except for the highest committed USN,
        /// which is read again on every call.
        /// </summary>
        private class OnPremiseDirectoryRootDse : IDirectoryRootDse
        {
            private readonly NtdsRootDse inner;
            private readonly NtdsDirectoryIdentifier directoryId;

            public OnPremiseDirectoryRootDse(NtdsRootDse inner, NtdsDirectoryIdentifier directoryId)
            {
                this.inner = inner;
                this.directoryId = directoryId;
            }

            public string DnsHostname => inner.DnsHostname;

            public string DefaultNamingContext => inner.DefaultNamingContext;

            public ReadOnlyCollection<string> NamingContexts => inner.NamingContexts;

            public NtdsRootDse Inner => inner;

            public long FetchHighestCommittedUsn()
            {
                // must always come from a fresh connection
                // so any subsequent searches can use this highestCommittedUsn
                // as an upper boundary for modified objects
                using var connection = LdapConnectionPool.Instance.GetConnection(directoryId, 0, "OnPremiseDirectoryRootDse");
                // The pooled connection is released when the method returns, because of the using
                // declaration above.
                return NtdsRootDse.GetRootDse(connection).HighestCommittedUsn;
            }
        }
    }
}
