#region References

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Where each configuration container lies: the fixed containers below the partitions and
	/// the well-known containers registered with WellKnownContainerManager.
	/// </summary>
	public sealed partial class BackendInfo
	{
		/// <summary>
		/// Gets the path of a configuration container by its alias. Containers that lie at a fixed
		/// place below the partitions are resolved without the directory; any other alias must
		/// have been registered with <see cref="WellKnownContainerManager"/>.
		/// </summary>
		/// <exception cref="ArgumentException">No container has this alias.</exception>
		public static AdsPath GetContainerPath(string alias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			AdsPath path = Instance.FindContainerPath(alias);
			if (path != null)
			{
				return path;
			}

			WellKnownContainerInfo info = WellKnownContainerManager.GetWellKnownContainer(alias);
			if (info == null)
			{
				throw new ArgumentException(ExceptionHelper.FormatMessage("Unknown container alias '{0}'.", alias), "alias");
			}
			return info.ObjectPath;
		}

		/// <summary>
		/// Gets the path of a registered well-known container; an alias that is not registered
		/// is resolved as <see cref="GetContainerPath"/> does.
		/// </summary>
		public AdsPath GetWellKnownContainerPath(string alias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			WellKnownContainerInfo info = WellKnownContainerManager.GetWellKnownContainer(alias);
			return info != null ? info.ObjectPath : GetContainerPath(alias);
		}

		/// <summary>
		/// Resolves the aliases of the containers that lie at a fixed place: the partitions, the
		/// containers their configuration elements name, and the containers below
		/// <see cref="BackendRdns"/> gives names for. Returns null for any other alias.
		/// </summary>
		private AdsPath FindContainerPath(string alias)
		{
			ReplicatedPartitionConfigurationElement replicated = ReplicatedPartition;
			BackendPartitionConfigurationElement local = LocalPartition;

			switch (alias)
			{
				case "ReplicatedPartition": return replicated.PartitionPath;
				case "ReplicatedPartitionRootContainer": return replicated.RootContainerPath;
				case "LocalPartition": return local.PartitionPath;
				case "ConfigurationRoot": return replicated.ConfigurationContainerPath;
				case "ExtendingObjects": return replicated.ExtendingObjectsContainerPath;
				case "ManagedDomains": return replicated.ManagedDomainsContainerPath;
				case "BusinessUnits": return replicated.BusinessUnitsContainerPath;
				case "WebUISetting": return replicated.WebUISettingsPath;
				case "SmsSettings": return replicated.SmsSettingsPath;
				case "SelfServiceClientSettings": return replicated.SelfServiceClientSettingsPath;
				case "CloudServices": return replicated.CloudServicesPath;
				case "ConfigurationSetSettings": return replicated.PartitionPath.CreateChildPath(BackendRdns.ConfigurationSetSettings);
				case "ServiceSettings": return local.PartitionPath.CreateChildPath("CN=ServiceSettings");
				case "CommandQueue": return local.RootContainerPath.CreateChildPath(BackendRdns.PipelineProcessor).CreateChildPath(BackendRdns.CommandQueue);
			}

			KeyValuePair<string, string> parentAndRdn;
			if (!childContainers.TryGetValue(alias, out parentAndRdn))
			{
				return null;
			}
			return FindContainerPath(parentAndRdn.Key).CreateChildPath(parentAndRdn.Value);
		}


		/// <summary>
		/// Alias to (alias of the parent container, RDN) of the containers below the fixed ones.
		/// </summary>
		private static readonly Dictionary<string, KeyValuePair<string, string>> childContainers =
			new Dictionary<string, KeyValuePair<string, string>>(StringComparer.Ordinal)
			{
				{ "AccessControl", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.AccessControl) },
				{ "AccessControlRoles", new KeyValuePair<string, string>("AccessControl", BackendRdns.SecurityRoles) },
				{ "BusinessRules", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.BusinessRules) },
				{ "CustomCommands", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.CustomCommands) },
				{ BackendContainerPaths.ScheduledTasks, new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ScheduledTasks) },
				{ "ApprovalRequests", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ApprovalRequests) },
				{ "PropertyPatterns", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.PropertyPatterns) },
				{ "ServiceLog", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ServiceLog) },
				{ "ClientAppsContainer", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ClientApps) },
				{ "WebUIConfigurationContainer", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.WebUIConfiguration) },
				{ "BusinessUnitQueries", new KeyValuePair<string, string>("BusinessUnits", BackendRdns.BusinessUnitQueries) },
				{ "CloudServicesO365", new KeyValuePair<string, string>("CloudServices", BackendRdns.Microsoft365) },
				{ "PasswordSelfService", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.PasswordSelfService) },
				{ "PasswordSelfServicePolicies", new KeyValuePair<string, string>("PasswordSelfService", BackendRdns.PasswordSelfServicePolicies) },
				{ "PasswordSelfServiceStatistics", new KeyValuePair<string, string>("PasswordSelfService", BackendRdns.PasswordSelfServiceStatistics) },
				{ "ReportsRoot", new KeyValuePair<string, string>("ConfigurationRoot", BackendRdns.ReportsRoot) },
				{ BackendContainerPaths.Reports, new KeyValuePair<string, string>("ReportsRoot", BackendRdns.Reports) },
				{ BackendContainerPaths.ReportOverviews, new KeyValuePair<string, string>("ReportsRoot", BackendRdns.ReportOverviews) },
				{ BackendContainerPaths.ReportCategories, new KeyValuePair<string, string>("ReportsRoot", BackendRdns.ReportCategories) },
				{ "ReportSchedule", new KeyValuePair<string, string>("ReportsRoot", BackendRdns.ReportSchedule) },
			};
	}
}
