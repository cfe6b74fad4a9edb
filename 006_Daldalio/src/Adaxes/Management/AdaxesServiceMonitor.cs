/*
 * Keeps a heartbeat record for each service in a shared container of the replicated partition and
 * reads the records back. Startup makes sure the container exists and arms a timer that publishes
 * at once and then every five minutes. Each tick runs PublishServiceData while holding a lock on
 * the timer object; that lock also guards the timerDisposed flag, so Shutdown cannot race a tick.
 * PublishServiceData deletes records of hosts missing from the current instance list once they are
 * older than seven days, then creates or updates the local record. GetData returns only records
 * whose host is in the current instance list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Management
{
	internal static class AdaxesServiceMonitor
	{
		private const string containerRdn = "CN=Service Monitoring";
		private const string monitoringDataClass = "adm-ServiceMonitoringData";
		private const string whenPublishedProperty = "adm-WhenPublished";
		private const string serviceVersionProperty = "adm-AdaxesServiceVersion";

		/// <summary>
		/// Event identifiers passed to Logger.Log for each kind of failure.
		/// </summary>
		private const int logMessageGeneralError = 2999;
		private const int logMessageFailedMonitorServices = 2512;
		private const int logMessageFailedPublishServiceData = 2513;

		/// <summary>
		/// Read and written only under the timer lock, so a callback that fires after Shutdown
		/// returns without publishing.
		/// </summary>
		private static bool timerDisposed;

		internal static void Startup()
		{
			// The container must exist before PublishServiceData can create a child record in it.
			AdsiHelper.EnsureObjectExists(RootContainerPath, "container", null);

			lock (publishServiceDataTimer)
			{
				timerDisposed = false;
				// A due time of zero makes the first publish run immediately.
				publishServiceDataTimer.Change(TimeSpan.Zero, publishMonitoringDataInterval);
			}
		}

		internal static void Shutdown()
		{
			lock (publishServiceDataTimer)
			{
				publishServiceDataTimer.Dispose();
				timerDisposed = true;
			}
		}

		internal static AdaxesServiceMonitoringData[] GetData()
		{
			IList<AdmSearchResult> dataObjects;
			try
			{
				dataObjects = FindDataObjects(new[]
				{
					whenPublishedProperty,
					serviceVersionProperty,
				});
			}
			catch (Exception e)
			{
				Logger.Log(logMessageGeneralError, new LogMessageOptions() { Exception = e });
				// A failed search is logged and yields an empty array rather than an exception.
				return Array.Empty<AdaxesServiceMonitoringData>();
			}

			// Called outside the try, so an error listing instances propagates to the caller.
			var serviceNamesToCheck = GetInstalledAdaxesServices();

			var result = new List<AdaxesServiceMonitoringData>(dataObjects.Count);
			foreach (AdmSearchResult searchResult in dataObjects)
			{
				// Each record has its own try, so a record with a missing property or an
				// unparsable version is logged and skipped without losing the others.
				try
				{
					string serviceName = GetServiceDnsHostNameFromPath(searchResult.AdsPath);

					// Skip data objects of services which are disabled or uninstalled
					if (!serviceNamesToCheck.Contains(serviceName))
						continue;

					var dataItem = new AdaxesServiceMonitoringData
					{
						DnsHostName = serviceName,
						PublishTimeUtc = (DateTime)searchResult.Properties[whenPublishedProperty].Value,
						Version = new Version((string)searchResult.Properties[serviceVersionProperty].Value),
					};

					result.Add(dataItem);
				}
				catch (Exception e)
				{
					Logger.Log(logMessageFailedMonitorServices, new LogMessageOptions() { Exception = e });
				}
			}

			return result.ToArray();
		}

		internal static void PublishServiceData()
		{
			var serviceNamesToCheck = GetInstalledAdaxesServices();

			// Remove outdated data
			foreach (AdmSearchResult searchResult in FindDataObjects(new[] { whenPublishedProperty }))
			{
				string serviceName = GetServiceDnsHostNameFromPath(searchResult.AdsPath);

				// Skip data objects of services which are still installed
				if (serviceNamesToCheck.Contains(serviceName))
					continue;

				// A record without a publish time counts as MinValue, so it is always older than
				// seven days and gets deleted.
				var whenPublished = DateTime.MinValue;
				if (searchResult.ContainsProperty(whenPublishedProperty))
				{
					whenPublished = (DateTime)searchResult.Properties[whenPublishedProperty].Value;
				}

				// For example, a removed host last published eight days ago is deleted, while one
				// published three days ago is kept.
				if ((DateTime.UtcNow - whenPublished) > TimeSpan.FromDays(7))
				{
					AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
				}
			}

			// Publish local data
			var name = "CN=" + Rdn.EscapeAttributeValue(GetLocalServiceDnsHostName());
			AdsPath path = RootContainerPath.CreateChildPath(name);

			IAdmObject obj;
			try
			{
				obj = AdmObjectBinder.BindToObject(path);
			}
			catch (COMException e)
			{
				// Only a missing object leads to creation; any other COM error is rethrown to the
				// caller.
				if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
				{
					obj = (IAdmObject)((IADsContainer)AdmObjectBinder.BindToObject(RootContainerPath)).Create(monitoringDataClass, name);
				}
				else
				{
					throw;
				}
			}

			// Both values are set before SetInfo, which commits them together.
			obj.Put(serviceVersionProperty, AdaxesEnvironment.Version.ToString());
			obj.Put(whenPublishedProperty, DateTime.UtcNow);
			obj.SetInfo();
		}

		private static void PublishServiceDataTimerProc(object state)
		{
			try
			{
				// Holding this lock means Shutdown waits until a publish that is already running
				// has finished.
				lock (publishServiceDataTimer)
				{
					if (timerDisposed)
						return;

					PublishServiceData();
				}
			}
			catch (Exception e)
			{
				// Errors are logged here so the timer thread never sees an exception.
				Logger.Log(logMessageFailedPublishServiceData, new LogMessageOptions() { Exception = e });
			}
		}

		private static HashSet<string> GetInstalledAdaxesServices()
		{
			string[] dnsHostNames = AdamInfrastructureQueries.Instance.GetInstancesDnsHostNames();
			return new HashSet<string>(dnsHostNames, StringComparer.OrdinalIgnoreCase);
		}

		private static IList<AdmSearchResult> FindDataObjects(string[] propertiesToLoad)
		{
			return DirectorySearcherBuilder.Default(RootContainerPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.AddPropertiesToLoad(propertiesToLoad)
				.Criteria(new Criteria()
					.AddType(monitoringDataClass)
					)
				.Build()
				.ToList();
		}

		private static string GetLocalServiceDnsHostName()
		{
			return BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
		}

		/// <summary>
		/// The leaf RDN value is unescaped, for example "CN=host1" yields "host1".
		/// </summary>
		private static string GetServiceDnsHostNameFromPath(AdsPath path)
		{
			var dn = new DN(path.DN);
			return Rdn.UnescapeAttributeValue(dn.Leaf.Value);
		}

		internal static readonly AdsPath RootContainerPath = BackendInfo.Instance
			.ReplicatedPartition.PartitionPath.CreateChildPath(containerRdn);

		/// <summary>
		/// Created without a schedule, so no callback runs until Startup sets one.
		/// </summary>
		private static readonly Timer publishServiceDataTimer = new Timer(PublishServiceDataTimerProc, null, Timeout.Infinite, Timeout.Infinite);
		private static readonly TimeSpan publishMonitoringDataInterval = TimeSpan.FromMinutes(5);
	}
}
