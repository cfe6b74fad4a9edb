/*
 * Reads a directory server's LDAP administrative limits and holds them as a case-insensitive map
 * from limit name to integer. The limits come from the first queryPolicy object under the
 * configuration naming context, where each lDAPAdminLimits value has the form "name=value". If no
 * such object or attribute is found, the problem is logged and the thirteen well-known limits are
 * filled with built-in defaults instead. Callers read limits through the indexer, SafeGetValue or
 * MaxPageSize. Merge combines two loaded instances into a new one that keeps the smaller value for
 * each name.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise {
    internal class NtdsQueryPolicies : IDirectoryServerQueryPolicies {

        /// <summary>
        /// Names of the standard limits, each paired with the default used when a server does not
        /// supply it. InitializeWithDefaults and Merge both draw on these pairs.
        /// </summary>
        public static class WellKnown {
            public const string MaxValRange = "MaxValRange";
            public const int DefaultMaxValRange = 1000;

            public const string MaxReceiveBuffer = "MaxReceiveBuffer";
            public const int DefaultMaxReceiveBuffer = 10485760;

            public const string MaxDatagramRecv = "MaxDatagramRecv";
            public const int DefaultMaxDatagramRecv = 1024;

            public const string MaxPoolThreads = "MaxPoolThreads";
            public const int DefaultMaxPoolThreads = 4;

            public const string MaxResultSetSize = "MaxResultSetSize";
            public const int DefaultMaxResultSetSize = 262144;

            public const string MaxTempTableSize = "MaxTempTableSize";
            public const int DefaultMaxTempTableSize = 10000;

            public const string MaxQueryDuration = "MaxQueryDuration";
            public const int DefaultMaxQueryDuration = 120;

            public const string MaxPageSize = "MaxPageSize";
            public const int DefaultMaxPageSize = 1000;

            public const string MaxNotificationPerConn = "MaxNotificationPerConn";
            public const int DefaultMaxNotificationPerConn = 5;

            public const string MaxActiveQueries = "MaxActiveQueries";
            public const int DefaultMaxActiveQueries = 20;

            public const string MaxConnIdleTime = "MaxConnIdleTime";
            public const int DefaultMaxConnIdleTime = 900;

            public const string InitRecvTimeout = "InitRecvTimeout";
            public const int DefaultInitRecvTimeout = 120;

            public const string MaxConnections = "MaxConnections";
            public const int DefaultMaxConnections = 5000;
        }

        /// <summary>
        /// Filled once by Initialize, by InitializeWithDefaults, or (for a merged instance) by
        /// Merge. Lookups ignore case, so "maxpagesize" finds "MaxPageSize".
        /// </summary>
        private Dictionary<string, int> policies;

        /// <summary>
        /// A relative path only. GetContainerDN appends the configuration naming context to it.
        /// </summary>
        private const string QueryPoliciesConatinerRdn = "cn=Query-Policies,cn=Directory Service,cn=Windows NT,cn=Services";
        private const string QueryPolicyFilter = "(objectClass=queryPolicy)";

        /// <summary>
        /// Opens a dedicated connection that is disposed once loading ends. DirectoryException is
        /// rethrown as the error built for this server. A FormatException from a badly formed limit
        /// is not caught here and reaches the caller.
        /// </summary>
        internal NtdsQueryPolicies(NtdsDirectoryIdentifier directoryId, NetworkCredential credential,
            NtdsRootDse rootDse) {
            using (var connection = new LdapConnectionBuilder(directoryId, credential).Build()) {
                try {
                    Initialize(connection, rootDse);
                } catch (DirectoryException e) {
                    var ee = new DirectoryErrorExceptionBuilder(e, directoryId.Server);
                    throw ee.CreateException();
                }
            }
        }

        /// <summary>
        /// Used only by Merge, which fills the empty map afterwards.
        /// </summary>
        private NtdsQueryPolicies() {
            policies = new Dictionary<string, int>(16, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Falls back to 1000 when the server did not report MaxPageSize.
        /// </summary>
        public int MaxPageSize => SafeGetValue("MaxPageSize", 1000) ?? 1000;

        /// <summary>
        /// Throws KeyNotFoundException for a name that was not loaded; use SafeGetValue when a name
        /// may be missing.
        /// </summary>
        public int this[string policyName] => policies[policyName];
        public ReadOnlyCollection<string> AvailablePolicies
        {
            get
            {
                // The keys are copied into a new array, so the returned collection is a snapshot
                // of the names at the time of the call.
                var keys = policies.Keys;
                var keysArray = new string[keys.Count];
                keys.CopyTo(keysArray, 0);
                return new ReadOnlyCollection<string>(keysArray);
            }
        }

        /// <summary>
        /// Returns defaultValue, which may itself be null, when the name is absent.
        /// </summary>
        public int? SafeGetValue(string policyName, int? defaultValue) {
            if (policies.TryGetValue(policyName, out var value)) {
                return value;
            } else {
                return defaultValue;
            }
        }

        /// <summary>
        /// Merges the thirteen well-known names first, then extra names from master, then extra
        /// names from slave. For example, with master MaxPageSize=1000 and slave MaxPageSize=500
        /// the result is 500. If master lacks MaxValRange and slave has 1500, master falls back to
        /// the default 1000, so the result is 1000. For an extra name, the side that has it
        /// supplies the default, so a name held only by master with value 7 yields min(7, 7) = 7.
        /// </summary>
        public static NtdsQueryPolicies Merge(NtdsQueryPolicies master, NtdsQueryPolicies slave) {
            if (master == null) {
                throw new ArgumentNullException(nameof(master));
            }
            if (slave == null) {
                throw new ArgumentNullException(nameof(slave));
            }
            var result = new NtdsQueryPolicies();
            Merge(master, slave, result, WellKnown.InitRecvTimeout, WellKnown.DefaultInitRecvTimeout);
            Merge(master, slave, result, WellKnown.MaxActiveQueries, WellKnown.DefaultMaxActiveQueries);
            Merge(master, slave, result, WellKnown.MaxConnections, WellKnown.DefaultMaxConnections);
            Merge(master, slave, result, WellKnown.MaxConnIdleTime, WellKnown.DefaultMaxConnIdleTime);

            Merge(master, slave, result, WellKnown.MaxDatagramRecv, WellKnown.DefaultMaxDatagramRecv);
            Merge(master, slave, result, WellKnown.MaxNotificationPerConn, WellKnown.DefaultMaxNotificationPerConn);
            Merge(master, slave, result, WellKnown.MaxPageSize, WellKnown.DefaultMaxPageSize);
            Merge(master, slave, result, WellKnown.MaxPoolThreads, WellKnown.DefaultMaxPoolThreads);
            Merge(master, slave, result, WellKnown.MaxQueryDuration, WellKnown.DefaultMaxQueryDuration);
            Merge(master, slave, result, WellKnown.MaxReceiveBuffer, WellKnown.DefaultMaxReceiveBuffer);
            Merge(master, slave, result, WellKnown.MaxResultSetSize, WellKnown.DefaultMaxResultSetSize);
            Merge(master, slave, result, WellKnown.MaxTempTableSize, WellKnown.DefaultMaxTempTableSize);
            Merge(master, slave, result, WellKnown.MaxValRange, WellKnown.DefaultMaxValRange);

            // also merge other available policies

            foreach (var policyName in master.AvailablePolicies)
            {
                // Skips names already merged, including the well-known ones, because
                // Dictionary.Add in the helper throws on a duplicate key.
                if (!result.policies.ContainsKey(policyName))
                {
                    Merge(master, slave, result, policyName, master[policyName]);
                }
            }

            foreach (var policyName in slave.AvailablePolicies)
            {
                if (!result.policies.ContainsKey(policyName))
                {
                    Merge(master, slave, result, policyName, slave[policyName]);
                }
            }

            return result;
        }

        /// <summary>
        /// Both lookups fall back to defaultValue, so a name missing on one side is compared
        /// against that default. The smaller value is added to result. Adding a name that is
        /// already present throws, so each name must be merged only once.
        /// </summary>
        private static void Merge(NtdsQueryPolicies master, NtdsQueryPolicies slave, NtdsQueryPolicies result,
            string policyName, int defaultValue) {
            int? masterValue = master.SafeGetValue(policyName, defaultValue);
            int? slaveValue = slave.SafeGetValue(policyName, defaultValue);
            int value = Math.Min(masterValue ?? 0, slaveValue ?? 0);
            result.policies.Add(policyName, value);
        }

        /// <summary>
        /// Runs a one-level search for queryPolicy objects under the Query-Policies container,
        /// loading only lDAPAdminLimits, and uses only the first entry returned. For example,
        /// "MaxPageSize=1000" becomes the key MaxPageSize with value 1000. A value with no '=',
        /// more than one '=', or an empty side, such as "=5", raises FormatException. So does a
        /// value that is not an Int32. A repeated name makes Add throw.
        /// </summary>
        private void Initialize(LdapConnection connection, NtdsRootDse rootDse) {
            var request = new SearchRequest(GetContainerDN(rootDse), QueryPolicyFilter, SearchScope.OneLevel,
                new[] { "lDAPAdminLimits" });

            var entries = ((SearchResponse)connection.SendRequest(request)).Entries;
            if (entries == null || entries.Count == 0) {
                LogLoadProblem(connection);
                InitializeWithDefaults();
                return;
            }

            var ldapAdminLimits = entries[0].Attributes["lDAPAdminLimits"];
            if (ldapAdminLimits == null) {
                LogLoadProblem(connection);
                InitializeWithDefaults();
                return;
            }

            // The map built from server values compares names ordinally, ignoring case.
            var comparer = StringComparer.OrdinalIgnoreCase;
            policies = new Dictionary<string, int>(ldapAdminLimits.Count, comparer);

            for (var i = 0; i < ldapAdminLimits.Count; i++) {
                var limit = ldapAdminLimits[i].ToString();
                var limitAttributes = limit.Split('=');
                if (limitAttributes == null || limitAttributes.Length != 2 ||
                    string.IsNullOrEmpty(limitAttributes[0]) || string.IsNullOrEmpty(limitAttributes[1])) {
                    // ThrowFormatException always throws, so a malformed entry never reaches the
                    // parse below.
                    ThrowFormatException(limit, null);
                }
                // Given a starting value because the compiler cannot see that every catch branch
                // throws.
                var limitValue = 0;
                try {
                    limitValue = int.Parse(limitAttributes[1], CultureInfo.InvariantCulture);
                } catch (FormatException e) {
                    ThrowFormatException(limit, e);
                } catch (OverflowException e) {
                    ThrowFormatException(limit, e);
                }
                policies.Add(limitAttributes[0], limitValue);
            }
        }

        /// <summary>
        /// Joins all server names of the connection with ';' so the log entry identifies where
        /// loading failed.
        /// </summary>
        private static void LogLoadProblem(LdapConnection connection) {
            var directoryIdent = (LdapDirectoryIdentifier) connection.Directory;
            var server = string.Join(";", directoryIdent.Servers);
            Logger.Log(1123, server, null);
        }

        /// <summary>
        /// Used when the server has no policy object or no lDAPAdminLimits attribute. It fills the
        /// map with every WellKnown name and its default, comparing names with culture-invariant,
        /// case-insensitive rules.
        /// </summary>
        private void InitializeWithDefaults() {
            var comparer = StringComparer.InvariantCultureIgnoreCase;
            policies = new Dictionary<string, int>(16, comparer);
            policies.Add(WellKnown.InitRecvTimeout, WellKnown.DefaultInitRecvTimeout);
            policies.Add(WellKnown.MaxActiveQueries, WellKnown.DefaultMaxActiveQueries);
            policies.Add(WellKnown.MaxConnections, WellKnown.DefaultMaxConnections);
            policies.Add(WellKnown.MaxConnIdleTime, WellKnown.DefaultMaxConnIdleTime);
            policies.Add(WellKnown.MaxDatagramRecv, WellKnown.DefaultMaxDatagramRecv);
            policies.Add(WellKnown.MaxNotificationPerConn, WellKnown.DefaultMaxNotificationPerConn);
            policies.Add(WellKnown.MaxPageSize, WellKnown.DefaultMaxPageSize);
            policies.Add(WellKnown.MaxPoolThreads, WellKnown.DefaultMaxPoolThreads);
            policies.Add(WellKnown.MaxQueryDuration, WellKnown.DefaultMaxQueryDuration);
            policies.Add(WellKnown.MaxReceiveBuffer, WellKnown.DefaultMaxReceiveBuffer);
            policies.Add(WellKnown.MaxResultSetSize, WellKnown.DefaultMaxResultSetSize);
            policies.Add(WellKnown.MaxTempTableSize, WellKnown.DefaultMaxTempTableSize);
            policies.Add(WellKnown.MaxValRange, WellKnown.DefaultMaxValRange);
        }

        /// <summary>
        /// Formats the message from the resource template with the offending raw value and keeps
        /// the parse error, if any, as the inner exception.
        /// </summary>
        private static void ThrowFormatException(string value, Exception e) {
            throw new FormatException(string.Format(CultureInfo.InvariantCulture,
                ServerInfoStrings.ErrorWrongQueryPolicyFormatTemplate, value), e);
        }

        /// <summary>
        /// For a configuration naming context "CN=Configuration,DC=corp,DC=local", this yields
        /// "cn=Query-Policies,cn=Directory Service,cn=Windows
        /// NT,cn=Services,CN=Configuration,DC=corp,DC=local".
        /// </summary>
        private static string GetContainerDN(NtdsRootDse rootDse) {
            return QueryPoliciesConatinerRdn + "," + rootDse.ConfigurationNamingContext;
        }
    }
}
