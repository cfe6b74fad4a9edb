#region References

using System;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// The members of the backend that read the directory instance itself (its configuration set
	/// and site links) through AdamInstance.
	/// </summary>
	public sealed partial class BackendInfo
	{
		private AdamInstance adamInstance;
		private Guid? adamConfigurationSetId;

		/// <summary>
		/// Gets the backend directory instance.
		/// </summary>
		internal AdamInstance AdamInstance
		{
			get { return adamInstance ?? (adamInstance = new AdamInstance(server)); }
		}

		/// <summary>
		/// Gets the id of the backend directory's configuration set: the GUID of its configuration
		/// naming context.
		/// </summary>
		public Guid AdamConfigurationSetId
		{
			get
			{
				if (adamConfigurationSetId == null)
				{
					adamConfigurationSetId = ReadObjectGuid(AdamInstance.RootDse.ConfigurationNamingContext);
				}
				return adamConfigurationSetId.Value;
			}
		}

		/// <summary>
		/// Gets the time a change in the replicated partition may take to reach every instance of
		/// the backend's configuration set: the longest replication interval of its site links.
		/// With a single instance nothing replicates and <paramref name="minimumMinutes"/> is
		/// returned; the result is never shorter than that.
		/// </summary>
		public TimeSpan CalculateReplicationInterval(int minimumMinutes = 0)
		{
			int minutes = 0;

			if (AdamInstance.ConfigurationSet.FindInstances().Count > 1)
			{
				string sitesDN = "CN=Sites," + AdamInstance.RootDse.ConfigurationNamingContext;
				using (LdapConnection connection = new LdapConnectionBuilder(directoryIdentifier).Build())
				{
					try
					{
						var searchHelper = new LdapSearchHelper(connection);
						foreach (SearchResultEntry entry in searchHelper.FetchSubtree(sitesDN, "(objectClass=siteLink)", false, replIntervalAttribute))
						{
							if (entry.Attributes.Contains(replIntervalAttribute))
							{
								minutes = Math.Max(minutes, int.Parse((string)entry.Attributes[replIntervalAttribute][0], System.Globalization.CultureInfo.InvariantCulture));
							}
						}
					}
					catch (DirectoryException exc)
					{
						throw new DirectoryErrorExceptionBuilder(exc, connection).CreateException();
					}
				}
			}

			return TimeSpan.FromMinutes(Math.Max(minutes, minimumMinutes));
		}

		private const string replIntervalAttribute = "replInterval";
	}
}
