using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Collection of available Adaxes Service.
	/// </summary>
	internal class AdmServices : IAdmServices3, IAdmServices2, IAdmServices, IEnumerable
	{
		private readonly Guid configurationSetId;
		private readonly string domainName;
		private IAdaxesService[] services;

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServices"/> class.
		/// </summary>
		/// <param name="services">The services.</param>
		/// <param name="domainName">Name of the domain.</param>
		/// <param name="configurationSetId">The configuration set id.</param>
		public AdmServices(ICollection<IAdaxesService> services, string domainName, Guid configurationSetId)
		{
			if (services == null)
				throw new ArgumentNullException("services");

			List<IAdaxesService> items = new List<IAdaxesService>(services.Count);
			foreach (IAdaxesService service in services)
			{
				// An empty set id keeps every service, even incomplete ones. A set id keeps only
				// complete services from that set.
				if (configurationSetId == Guid.Empty || !service.Incomplete && configurationSetId == service.ConfigurationSetGuid)
				{
					items.Add(service);
				}
			}

			Services = items.ToArray();
			
			this.domainName = domainName;
			this.configurationSetId = configurationSetId;
		}

		#endregion

		#region Public members
		
		/// <summary>
		/// Gets the name of the domain.
		/// </summary>
		/// <value>The name of the domain.</value>
		public string DomainName
		{
			get
			{
				return domainName;
			}
		}

		#endregion

		#region IAdmServices Members

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return Services.Length;
			}
		}

		#endregion

		#region IAdmServices2 Members

		/// <summary>
		/// Returns the item with the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public IAdmService GetObject(int index)
		{
			return Services[index];
		}
		
		#endregion

		#region IAdmServices3 Members

		/// <summary>
		/// Sorts the items by quality.
		/// </summary>
		public void SortByQuality()
		{
			// nearest can be highest version higher performance, higher priority, domain members etc.
			NearestServiceSelector selector = new NearestServiceSelector(this);
			// Replaces the array with the selector's filtered order. Incomplete services, and
			// services from other sets, are dropped from it for good.
			this.Services = selector.GetSortedByQualityServices();
		}

		#endregion

		#region Adaxes.Adsi internal members

		private IAdaxesService[] Services
		{
			get
			{
				return services;
			}
			set
			{
				// The sorted array is swapped in as a whole, so readers see either the old order
				// or the new one and never a partly written array. Callers that already started
				// enumerating keep using the old array.
				Interlocked.Exchange<IAdaxesService[]>(ref services, value);
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			string[] serviceNames = Array.ConvertAll<IAdaxesService, string>(Services, GetHostName);
			// An empty format string gives the default "D" form of the Guid.
			return configurationSetId.ToString(string.Empty, CultureInfo.InvariantCulture) + " : " + string.Join(", ", serviceNames);
		}

		internal IAdaxesService SelectService(string serviceHostName)
		{
			// The parameter name reported in the error differs from this method's own parameter
			// name.
			ExceptionHelper.ThrowIfNullOrEmpty(serviceHostName, "preferredHost");

			return LookupPreferredHost(serviceHostName);
		}

		internal IAdaxesService SelectService()
		{
			// nearest can be highest version higher performance, higher priority, domain members etc.
			NearestServiceSelector selector = new NearestServiceSelector(this);
			return selector.SelectNearestService(null);
		}

		/// <summary>
		/// Returns service instance for managing given server(backend).
		/// </summary>
		/// <param name="serverName">Given server name.</param>
		/// <returns>Service whith given server - backend.</returns>
		internal IAdaxesService SelectServiceByBackend(string serverName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
			foreach (IAdaxesService service in this)
			{
				// Throws if Backend is null on a service, since the property is read on every
				// item.
				if (StringComparer.OrdinalIgnoreCase.Equals(service.Backend.ServerName, serverName))
					return service;
			}
			// The failure code is the same HRESULT that LookupPreferredHost uses when no host is
			// found.
			throw new DirectoryComException(
				ExceptionHelper.FormatMessage(
					AdsiStrings.ErrorServiceWithBackendNotFoundTemplate,
					serverName
				),
				unchecked((int)0x80005004)
			);
		}

		internal AdmServices GetForDomain(string otherDomain)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(otherDomain, "otherDomain");
			// The same domain returns this instance itself, not a copy.
			if (String.Equals(this.DomainName, otherDomain, StringComparison.OrdinalIgnoreCase))
				return this;

			List<IAdaxesService> services = new List<IAdaxesService>(Count);

			foreach (IAdaxesService service in Services)
			{
				ICollection<string> activeDomains;
				try
				{
					// Reading the managed domains can fail for a service that cannot be reached.
					// Such a service is left out instead of failing the whole lookup.
					activeDomains = service.LastKnownActiveManagedDomains;
				}
				catch (ServiceUnavailableException)
				{
					// Service is not availbale - continue.
					continue;
				}
				foreach (string domain in activeDomains)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(domain, otherDomain))
					{
						services.Add(service);
						// Stop at the first matching domain so a service is added only once.
						break;
					}
				}
			}
			if (services.Count == 0)
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(AdsiStrings.ErrorNoServicesRegisteredForDomainTemplate, otherDomain),
					ComHresult.FromWin32(1168));
			// The new collection keeps this set id, so it is filtered by the same set again.
			return new AdmServices(services, otherDomain, this.configurationSetId);
		}

		internal bool Contains(IAdaxesService service)
		{
			if (service == null) throw new ArgumentNullException("service");
			foreach (IAdaxesService item in Services)
			{
				// Two entries match when they share ConfigurationSetId and host name, compared
				// without regard to case, so a separate instance for the same host and set counts
				// as contained.
				if (item.ConfigurationSetId == service.ConfigurationSetId
						&& item.DnsHostName.Equals(service.DnsHostName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.IEnumerator"></see> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			return Services.GetEnumerator();
		}

		/// <summary>
		/// Selects the nearest usable service which version is not less than specified.
		/// </summary>
		/// <param name="requiredVersionArg">The required version argument.</param>
		/// <returns>
		/// Returns reference to the nearest usable service instance which version is not less than specified.
		/// </returns>
		public IAdmService GetFirstAvailable(string requiredVersionArg)
		{
			System.Version requiredVersion = null;
			if (!string.IsNullOrEmpty(requiredVersionArg))
			{
				// A string that is not a valid version makes System.Version throw here, before any
				// service is checked.
				requiredVersion = new System.Version(requiredVersionArg);
			}
			// nearest can be highest version higher performance, higher priority, domain members etc.
			NearestServiceSelector selector = new NearestServiceSelector(this);
			return selector.SelectNearestService(requiredVersion);
		}

		#endregion

		#region IAdmServices3 Members

		/// <summary>
		/// Throws an exception if there are at least two services from different configuration sets in the collection or
		/// if there are only services from the different configuration sets in the collection.
		/// </summary>
		public IAdmServices EnsureAllFromSameConfigurationSet()
		{
			// A collection that already has a set id was filtered by that set in the constructor,
			// so it is returned unchanged.
			if (configurationSetId != Guid.Empty)
				return this;

			List<IAdaxesService> services = new List<IAdaxesService>(this.services.Length);
			foreach (var service in this.services)
			{
				if (service.Incomplete)
					continue;

				// The first complete service fixes the set. Any later complete service from a
				// different set throws with Win32 code 8249.
				if (services.Count == 0)
					services.Add(service);

				else if (services[0].ConfigurationSetGuid != service.ConfigurationSetGuid)
					throw new DirectoryComException(
						ExceptionHelper.FormatMessage(AdsiStrings.ErrorMoreThenOneConfSetRegisteredTemplate, domainName),
						ComHresult.FromWin32(8249));
				else
					services.Add(service);
			}

			// If there were no complete services, the result has an empty set id. An empty id
			// makes the constructor keep every service passed to it, and here that list is empty.
			return new AdmServices(services, domainName, services.Count == 0 ? Guid.Empty : services[0].ConfigurationSetGuid);
		}

		#endregion

		private IAdaxesService LookupPreferredHost(string preferredHost)
		{
			IPHostEntry preferredEntry;
			try
			{
				// If the name cannot be resolved, matching falls back to comparing the name as
				// given.
				preferredEntry = Dns.GetHostEntry(preferredHost);
			}
			catch (SocketException)
			{
				preferredEntry = null;
			}
			catch (ArgumentException)
			{
				preferredEntry = null;
			}
			foreach (IAdaxesService item in this)
			{
				string dnsHostName = item.DnsHostName;
				// A direct name match is checked before any DNS match for the same item. Items are
				// tried in collection order, so the first service that matches in any way wins.
				if (String.Equals(dnsHostName, preferredHost, StringComparison.OrdinalIgnoreCase))
					return item;

				if (preferredEntry != null)
				{
					if (String.Equals(dnsHostName, preferredEntry.HostName, StringComparison.OrdinalIgnoreCase))
						return item;
					foreach (string alias in preferredEntry.Aliases)
					{
						if (String.Equals(dnsHostName, alias, StringComparison.OrdinalIgnoreCase))
							return item;
					}
					foreach (IPAddress address in preferredEntry.AddressList)
					{
						// Also matches services that are registered by their IP address text.
						if (String.Equals(dnsHostName, address.ToString(), StringComparison.OrdinalIgnoreCase))
							return item;
					}
				}
			}
			throw new DirectoryComException(
				ExceptionHelper.FormatMessage(AdsiStrings.ErrorHostNotHaveServiceTemlate,
					preferredHost, domainName),
				unchecked((int)0x80005004)
			);
		}

		private static string GetHostName(IAdaxesService service)
		{
			return service.DnsHostName;
		}

		#region Nearest service selector inner class

		/// <summary>
		/// Enables selecting the nearest service
		/// </summary>
		private sealed class NearestServiceSelector
		{
			private readonly List<ServiceItem> services;
			private readonly bool configurationSetSpecified;
			private readonly string domainName;

			/// <summary>
			/// Inner class - service identification wrapper
			/// </summary>
			private class ServiceItem
			{
				/// <summary>
				/// One generator is shared by every selector, because seeding a new one per item
				/// from the clock can repeat the same values for items made within the same tick.
				/// The seed comes from the millisecond part only, so it lies in 0 to 999.
				/// </summary>
				private static readonly Random randomGenerator = new Random(DateTime.Now.Millisecond);
				private readonly IAdaxesService service;
				// Contains number which used to differentiate services when we have to choose from few equivalents
				private readonly int sameQualityOrderIndicator;

				public ServiceItem(IAdaxesService service)
				{
					this.service = service;
					this.sameQualityOrderIndicator = randomGenerator.Next();
				}

				public IAdaxesService Service
				{
					get { return this.service; }
				}

				public int SameQualityOrderIndicator
				{
					get { return this.sameQualityOrderIndicator; }
				}
			}

			/// <summary>
			/// Service comparer, that sorts list of the services by their operational quality
			/// </summary>
			private class ServiceQualityComparer : Comparer<ServiceItem>
			{
				// Better to use singleton for this class
				private static readonly ServiceQualityComparer instance = new ServiceQualityComparer();
				private readonly string localComputerName;
				private readonly string localComputerSiteName;

				private ServiceQualityComparer()
				{
					this.localComputerName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
					this.localComputerSiteName = SafeNativeMethods.GetSiteName(null);
				}

				/// <summary>
				/// Order is: local host first, then same site, then the rest. Ties at each level
				/// are broken by a random number drawn once per item, so equal services are spread
				/// across callers but keep a fixed order within one sort.
				/// </summary>
				public override int Compare(ServiceItem x, ServiceItem y)
				{
					bool x_local = StringComparer.OrdinalIgnoreCase.Equals(x.Service.DnsHostName, localComputerName);
					bool y_local = StringComparer.OrdinalIgnoreCase.Equals(y.Service.DnsHostName, localComputerName);
					// The local host has the highest priority
					if (x_local && y_local)
						return x.SameQualityOrderIndicator.CompareTo(y.SameQualityOrderIndicator);
					if (x_local)
						return -1;
					if (y_local)
						return 1;

					// Then goes Services in same site
					bool x_local_site = StringComparer.OrdinalIgnoreCase.Equals(x.Service.SiteName, localComputerSiteName);
					bool y_local_site = StringComparer.OrdinalIgnoreCase.Equals(y.Service.SiteName, localComputerSiteName);
					if (x_local_site && y_local_site)
						return x.SameQualityOrderIndicator.CompareTo(y.SameQualityOrderIndicator);
					if (x_local_site)
						return -1;
					if (y_local_site)
						return 1;

					// If none from Site, use an unspecified order ;)
					return x.SameQualityOrderIndicator.CompareTo(y.SameQualityOrderIndicator);
				}

				public static ServiceQualityComparer Instance
				{
					get { return instance; }
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="NearestServiceSelector"/> class.
			/// </summary>
			/// <param name="adsiServices">The ADSI services.</param>
			public NearestServiceSelector(AdmServices adsiServices)
			{
				Guid requiredConfSet = adsiServices.configurationSetId;
				this.configurationSetSpecified = (requiredConfSet != Guid.Empty);
				this.domainName = adsiServices.DomainName;

				this.services = new List<ServiceItem>(adsiServices.Count);
				// Fill list of the services with the particular service items
				foreach (IAdaxesService service in adsiServices.Services)
				{
					if (service.Incomplete)
						continue;

					if (configurationSetSpecified)
					{
						// Check if the service configuration set does meet the requirements
						if (service.ConfigurationSetGuid != requiredConfSet)
							continue;
					}
					else if (requiredConfSet == Guid.Empty)
					{
						// First service found - remember its conf set as the required one
						requiredConfSet = service.ConfigurationSetGuid;
					}
					else if (requiredConfSet != service.ConfigurationSetGuid)
						// Two services returned are served with different conf sets, but we don't know which one is the required
						// Configuration set was not specified and completely domin - throw the exception.
						throw new DirectoryComException(
							ExceptionHelper.FormatMessage(AdsiStrings.ErrorMoreThenOneConfSetRegisteredTemplate, domainName),
							ComHresult.FromWin32(8249));

					this.services.Add(new ServiceItem(service));
				}
				// Sort items in the list
				this.services.Sort(ServiceQualityComparer.Instance);
			}

			/// <summary>
			/// Selects the nearest service.
			/// </summary>
			/// <param name="minRequiredVersion">The minimum required version to accept.</param>
			/// <returns></returns>
			public IAdaxesService SelectNearestService(Version minRequiredVersion)
			{
				List<SelectServiceFailureInfo> failures = new List<SelectServiceFailureInfo>();

				// Services are tried in sorted order, and the first one that passes every check is
				// returned. Each rejected service adds its failure reason.
				foreach (ServiceItem item in this.services)
				{
					SelectServiceFailureInfo failureInfo;
					if (!CanServiceBeUsed(item.Service, minRequiredVersion, out failureInfo))
					{
						if (failureInfo != null)
							failures.Add(failureInfo);
						continue;
					}
					return item.Service;
				}
				Logger.Log(LogMessagesAdsi.SelectServiceHostNotFound, this.domainName);
				// No failures but no result means the filtered list was empty: either no complete
				// service matched the given set, or none was registered at all.
				if (failures.Count == 0)
				{
					if (this.configurationSetSpecified)
						throw new InvalidDomainException(ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorConfSetNotIncludeServiceDomainTemplate, domainName));
					throw new InvalidDomainException(ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorNoServicesRegisteredForDomainTemplate, domainName));
				}

				throw new SelectNearestServiceException(failures, this.domainName);
			}

			public IAdaxesService[] GetSortedByQualityServices()
			{
				IAdaxesService[] result = new IAdaxesService[this.services.Count];
				for (int i = 0; i < this.services.Count; i++)
				{
					result[i] = this.services[i].Service;
				}
				return result;
			}

			/// <summary>
			/// Checks run in this order: version compatibility, minimum version, then availability.
			/// The cheaper checks come first, so a service that fails them is never contacted. The
			/// first check that fails gives the reason reported for that service.
			/// </summary>
			private static bool CanServiceBeUsed(IAdaxesService service, Version minRequiredVersion, out SelectServiceFailureInfo failureInfo)
			{
				try
				{
					service.EnsureVersionsCompatible();
				}
				catch (ServiceUnavailableException)
				{
					failureInfo = new SelectServiceFailureInfo(service.DnsHostName, SelectServiceFailureReason.VersionIncompatible);
					return false;
				}

				// Service.Version must parse as a System.Version. For example, "3.1" is lower than
				// a required "3.1.2", so the service is rejected.
				if (minRequiredVersion != null && new Version(service.Version) < minRequiredVersion)
				{
					failureInfo = new SelectServiceFailureInfo(service.DnsHostName, SelectServiceFailureReason.VersionIncompatible);
					return false;
				}

				try
				{
					service.EnsureAvailable();
				}
				catch (SecureConnectionEstablishException)
				{
					failureInfo = new SelectServiceFailureInfo(service.DnsHostName, SelectServiceFailureReason.FailedToEstablishSecureConnection);
					return false;
				}
				catch (COMException)
				{
					failureInfo = new SelectServiceFailureInfo(service.DnsHostName, SelectServiceFailureReason.ServiceUnavailable);
					return false;
				}

				failureInfo = null;
				return true;
			}

		}

		#endregion

		#region ToString helpers

		private static string ToString(IPHostEntry entry)
		{
			if (entry == null)
				return "N/A";
			return entry.HostName + " : Addresses {" + ToString(entry.AddressList)
					+ "} Aliases: {" + string.Join(", ", entry.Aliases) + "}";
		}

		private static string ToString(IPAddress[] items)
		{
			string[] strings = new string[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				strings[i] = items[i].ToString();
			}
			return string.Join(", ", strings);
		}
		#endregion
	}
}
