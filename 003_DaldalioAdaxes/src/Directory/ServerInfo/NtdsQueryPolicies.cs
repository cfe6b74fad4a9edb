using System;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// NTDS query policies. Represents a list of LDAP polices constraints for NTDS server.
	/// </summary>
	public class NtdsQueryPolicies
	{
		/// <summary>
		/// Well-known query policy constraints.
		/// </summary>
		/// <seealso href="http://msdn.microsoft.com/en-us/library/2da23896-2adb-46c9-ad1a-f40f94be03b0"/>
		public static class WellKnown
		{
			/// <summary>
			/// maximum range size in values
			/// </summary>
			public const string MaxValRange = "MaxValRange";
			/// <summary> Default value </summary>
			public const int DefaultMaxValRange = 1000;

			/// <summary>
			/// maximum size of incoming LDAP message in bytes
			/// </summary>
			public const string MaxReceiveBuffer = "MaxReceiveBuffer";
			/// <summary> Default value </summary>
			public const int DefaultMaxReceiveBuffer = 10 * 1024 * 1024;

			/// <summary>
			/// maximum size of incoming datagram in bytes
			/// </summary>
			public const string MaxDatagramRecv = "MaxDatagramRecv";
			/// <summary> Default value </summary>
			public const int DefaultMaxDatagramRecv = 1024;

			/// <summary>
			/// maximum number of threads in <i>dsamain.exe</i> thread pool
			/// </summary>
			public const string MaxPoolThreads = "MaxPoolThreads";
			/// <summary> Default value </summary>
			public const int DefaultMaxPoolThreads = 4;

			/// <summary>
			/// maximum number of search results regardless of paging
			/// </summary>
			public const string MaxResultSetSize = "MaxResultSetSize";
			/// <summary> Default value </summary>
			public const int DefaultMaxResultSetSize = 262144;

			/// <summary>
			/// maximum number of results to return in a temporary table before paging
			/// </summary>
			public const string MaxTempTableSize = "MaxTempTableSize";
			/// <summary> Default value </summary>
			public const int DefaultMaxTempTableSize = 10000;

			/// <summary>
			/// maximum time allowed for LDAP to process a request
			/// </summary>
			public const string MaxQueryDuration = "MaxQueryDuration";
			/// <summary> Default value </summary>
			public const int DefaultMaxQueryDuration = 120;

			/// <summary>
			/// maximum return size of a results page
			/// </summary>
			public const string MaxPageSize = "MaxPageSize";
			/// <summary> Default value </summary>
			public const int DefaultMaxPageSize = 1000;

			/// <summary>
			/// maximum outstanding notify requests per connection. If exceeded, LDAP server closes the connection.
			/// </summary>
			public const string MaxNotificationPerConn = "MaxNotificationPerConn";
			/// <summary> Default value </summary>
			public const int DefaultMaxNotificationPerConn = 5;

			/// <summary>
			/// maximum number of simultaneous search queries that can be executed. If exceeded, LDAP server closes the connection.
			/// </summary>
			public const string MaxActiveQueries = "MaxActiveQueries";
			/// <summary> Default value </summary>
			public const int DefaultMaxActiveQueries = 20;

			/// <summary>
			/// maximum time inactive LDAP connection is allowed to stay open before LDAP closes it
			/// </summary>
			public const string MaxConnIdleTime = "MaxConnIdleTime";
			/// <summary> Default value </summary>
			public const int DefaultMaxConnIdleTime = 900;

			/// <summary>
			/// maximum time an LDAP connection has to wait before starting to receive its first LDAP message. If exceeded, LDAP server closes the connection.
			/// </summary>
			public const string InitRecvTimeout = "InitRecvTimeout";
			/// <summary> Default value </summary>
			public const int DefaultInitRecvTimeout = 120;

			/// <summary>
			/// maximum number of concurrent LDAP connections. If exceeded, LDAP server closes the connection.
			/// </summary>
			public const string MaxConnections = "MaxConnections";
			/// <summary> Default value </summary>
			public const int DefaultMaxConnections = 5000;
		}

		#region Implementation

		private Dictionary<string, int> policies;

		protected NtdsQueryPolicies()
		{
			this.policies = new Dictionary<string, int>(
				16,
				StringComparer.OrdinalIgnoreCase);
		}

		internal NtdsQueryPolicies(NtdsServerInfo serverInfo)
		{
			if (serverInfo == null)
			{
				throw new ArgumentNullException("serverInfo");
			}

			// The connection is disposed as soon as loading ends, so the instance keeps no live
			// link to the server.
			using (LdapConnection connection = new Daldalio.Adaxes.Utils.LdapConnectionBuilder(serverInfo.DirectoryIdentifier, serverInfo.Credential).Build())
			{
				try
				{
					this.Initialize(connection, serverInfo.RootDse);
				}
				catch (DirectoryException e)
				{
					// Only DirectoryException is translated; a FormatException from a malformed
					// limit passes through unchanged.
					throw new Adsi.DirectoryErrorExceptionBuilder(e, serverInfo.DirectoryIdentifier.Server).CreateException();
				}
			}
		}

		/// <summary>
		/// Gets the constraint constant value.
		/// </summary>
		/// <param name="policyName">The policy name.</param>
		/// <returns>Value of constant.</returns>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">
		/// Throw when policy value cannot be determined
		/// </exception>
		public int this[string policyName]
		{
			get
			{
				// Throws KeyNotFoundException for an unknown name; SafeGetValue is the
				// non-throwing alternative.
				return this.policies[policyName];
			}
		}

		/// <summary>
		/// Gets the available policies.
		/// </summary>
		/// <value>The available policies.</value>
		public ReadOnlyCollection<string> AvailablePolicies
		{
			get
			{
				Dictionary<string, int>.KeyCollection keys = this.policies.Keys;

				// The keys are copied into an array, so the returned list is a snapshot that does
				// not track later changes to the dictionary.
				string[] items = new string[keys.Count];
				keys.CopyTo(items, 0);

				return new ReadOnlyCollection<string>(items);
			}
		}

		/// <summary>
		/// Safe variant of constraint constant getter.
		/// </summary>
		/// <param name="policyName">Name of constraint constant.</param>
		/// <param name="defaultValue">Default value for constant.</param>
		/// <returns>Value of constant if can try to get it or default value. If default value is null then method returns null too.</returns>
		public int? SafeGetValue(string policyName, int? defaultValue)
		{
			int value;
			if (this.policies.TryGetValue(policyName, out value))
			{
				return value;
			}
			// A null defaultValue is passed back as null when the policy is absent.
			return defaultValue;
		}

		/// <summary>
		/// Merges query policies from master and slave into one NtdsQueryPolicies object. 
		/// Size of result filter corresponds minimum value from both filters.
		/// Time and connection numbers corresponds minimum value from both filters.
		/// </summary>
		/// <param name="master">Master query policies.</param>
		/// <param name="slave">Slave query policies.</param>
		/// <returns>Copy of master enriched by slave policies.</returns>
		public static NtdsQueryPolicies Merge(NtdsQueryPolicies master, NtdsQueryPolicies slave)
		{
			if (master == null)
				throw new ArgumentNullException("master");
			if (slave == null)
				throw new ArgumentNullException("slave");

			// The protected constructor gives an empty case-insensitive dictionary, which the
			// private Merge overload fills directly.
			NtdsQueryPolicies result = new NtdsQueryPolicies();

			// Merge first well-known values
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

			// Merge others (non-standard) values
			foreach (string policyName in master.AvailablePolicies)
			{
				// The well-known names are already in result, so this check keeps Add from
				// throwing on a duplicate key; the ordinal ignore-case comparer makes
				// "maxpagesize" match "MaxPageSize" here.
				if (!result.policies.ContainsKey(policyName))
				{
					// A non-standard policy present only in master is seeded with master's own
					// value as the default, so the missing slave side does not lower it; if both
					// define it, the smaller value wins.
					Merge(master, slave, result, policyName, master[policyName]);
				}
			}
			// Names already merged from master are skipped, so a policy shared by both sides is
			// added exactly once.
			foreach (string policyName in slave.AvailablePolicies)
			{
				if (!result.policies.ContainsKey(policyName))
				{
					Merge(master, slave, result, policyName, slave[policyName]);
				}
			}

			return result;
		}

		private static void Merge(NtdsQueryPolicies master, NtdsQueryPolicies slave, NtdsQueryPolicies result, string policyName, int defaultValue)
		{
			int? policyVal1 = master.SafeGetValue(policyName, defaultValue);

			int? policyVal2 = slave.SafeGetValue(policyName, defaultValue);

			// Both values are non-null here: each side falls back to the non-null default, so
			// GetValueOrDefault never substitutes zero. The smaller value wins, e.g. master
			// MaxPageSize 1000 and slave 500 give 500; a side lacking the policy contributes the
			// default, so master 2000 with slave missing gives min(2000, 1000) = 1000.
			int policyVal = Math.Min(policyVal1.GetValueOrDefault(), policyVal2.GetValueOrDefault());
			// Add throws if the name is already present, so each name must reach this method only
			// once per result.
			result.policies.Add(policyName, policyVal);
		}

		private void Initialize(LdapConnection connection, NtdsRootDse rootDse)
		{
			// One-level scope searches only the direct children of the container, requesting only
			// lDAPAdminLimits.
			SearchRequest request = new SearchRequest(
				GetContainerDN(rootDse),
				QueryPolicyFilter,
				SearchScope.OneLevel,
				new string[] { "lDAPAdminLimits" });

			SearchResultEntryCollection queryPolicyObjects = ((SearchResponse)connection.SendRequest(request)).Entries;
			// With no policy object the instance still becomes usable: a warning is logged and the
			// well-known defaults are loaded instead of throwing.
			if (queryPolicyObjects == null || queryPolicyObjects.Count == 0)
			{
				LogLoadProblem(connection);
				InitializeWithDefaults();
				return;
			}

			// Only the first queryPolicy object returned is read; any further objects in the
			// container are ignored.
			DirectoryAttribute lDAPAdminLimitsAttribute = queryPolicyObjects[0].Attributes["lDAPAdminLimits"];
			if (lDAPAdminLimitsAttribute == null)
			{
				// An object without lDAPAdminLimits is handled like a missing object, falling back
				// to defaults.
				LogLoadProblem(connection);
				InitializeWithDefaults();
				return;
			}

			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			this.policies = new Dictionary<string, int>(lDAPAdminLimitsAttribute.Count, comparer);
			for (int i = 0; i < lDAPAdminLimitsAttribute.Count; ++i)
			{
				string limitString = lDAPAdminLimitsAttribute[i].ToString();
				// Each lDAPAdminLimits value must be exactly "Name=Value"; no '=' or a second '='
				// yields a part count other than 2 and fails the whole load rather than skipping
				// the entry.
				string[] limitStringParts = limitString.Split('=');
				if (limitStringParts == null || limitStringParts.Length != 2
					|| string.IsNullOrEmpty(limitStringParts[0])
					|| string.IsNullOrEmpty(limitStringParts[1]))
				{
					ThrowFormatException(limitString, null);
				}
				int limitValue = 0;
				try
				{
					// Invariant culture keeps parsing independent of the machine locale; a
					// non-numeric or out-of-range value such as "99999999999" is rethrown as
					// FormatException with the offending string.
					limitValue = Int32.Parse(limitStringParts[1], CultureInfo.InvariantCulture);
				}
				catch (FormatException e)
				{
					ThrowFormatException(limitString, e);
				}
				catch (OverflowException e)
				{
					ThrowFormatException(limitString, e);
				}
				// A repeated name in the attribute makes Add throw, so duplicate limits fail the
				// load.
				this.policies.Add(limitStringParts[0], limitValue);
			}
		}

		private static void LogLoadProblem(LdapConnection connection)
		{
			LdapDirectoryIdentifier identifier = (LdapDirectoryIdentifier)connection.Directory;
			string target = String.Join(";", identifier.Servers);
			string message = String.Format(CultureInfo.InvariantCulture,
				Adsi.Resources.ServerInfoStrings.ErrorCantLoadQueryPoliciesTemplate, target);
			Logger.Log(MessageType.Warning, message);
		}

		private void InitializeWithDefaults()
		{
			// Defaults use an invariant-culture ignore-case comparer while loaded and merged sets
			// use ordinal ignore-case; lookups stay case-insensitive either way.
			StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
			this.policies = new Dictionary<string, int>(16, comparer);
			this.policies.Add(WellKnown.InitRecvTimeout, WellKnown.DefaultInitRecvTimeout);
			this.policies.Add(WellKnown.MaxActiveQueries, WellKnown.DefaultMaxActiveQueries);
			this.policies.Add(WellKnown.MaxConnections, WellKnown.DefaultMaxConnections);
			this.policies.Add(WellKnown.MaxConnIdleTime, WellKnown.DefaultMaxConnIdleTime);
			this.policies.Add(WellKnown.MaxDatagramRecv, WellKnown.DefaultMaxDatagramRecv);
			this.policies.Add(WellKnown.MaxNotificationPerConn, WellKnown.DefaultMaxNotificationPerConn);
			this.policies.Add(WellKnown.MaxPageSize, WellKnown.DefaultMaxPageSize);
			this.policies.Add(WellKnown.MaxPoolThreads, WellKnown.DefaultMaxPoolThreads);
			this.policies.Add(WellKnown.MaxQueryDuration, WellKnown.DefaultMaxQueryDuration);
			this.policies.Add(WellKnown.MaxReceiveBuffer, WellKnown.DefaultMaxReceiveBuffer);
			this.policies.Add(WellKnown.MaxResultSetSize, WellKnown.DefaultMaxResultSetSize);
			this.policies.Add(WellKnown.MaxTempTableSize, WellKnown.DefaultMaxTempTableSize);
			this.policies.Add(WellKnown.MaxValRange, WellKnown.DefaultMaxValRange);
		}

		/// <summary>
		/// Throws FormatException with beauty message.
		/// </summary>
		/// <param name="value">Limit string in incorrect format.</param>
		/// <param name="e">Exception.</param>
		private static void ThrowFormatException(string value, Exception e)
		{
			throw new FormatException(String.Format(CultureInfo.InvariantCulture,
				Daldalio.Adaxes.Adsi.Resources.ServerInfoStrings.ErrorWrongQueryPolicyFormatTemplate, value), e);
		}

		private static string GetContainerDN(NtdsRootDse rootDse)
		{
			// The query-policy container sits under the configuration naming context taken from
			// the root DSE.
			return QueryPoliciesConatinerRdn + "," + rootDse.ConfigurationNamingContext;
		}

		private const string QueryPoliciesConatinerRdn = "cn=Query-Policies,cn=Directory Service,cn=Windows NT,cn=Services";

		private const string QueryPolicyFilter = "(objectClass=queryPolicy)";

		#endregion	// Implementation
	}

}
