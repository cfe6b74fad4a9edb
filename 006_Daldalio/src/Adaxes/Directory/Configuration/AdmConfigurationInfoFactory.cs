/*
 * Exposes managed-domain info, the service connection point and a one-way "configured" flag for
 * the service. The flag is computed lazily from a chain of checks against the backend partition,
 * the configuration-set settings and the managed-domain list. Any check that departs from a fresh
 * setup marks the installation configured; a fresh setup means a single domain, a single service
 * host and a single administrator. Once true, the result is kept in a field.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.ServiceLocation;
using Daldalio.Adaxes.Management;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Directory.Configuration
{
	public class AdmConfigurationInfoFactory : MarshalByRefObjectBase, IAdmManagedDomainInfoFactory, Daldalio.Adaxes.ServiceLocation.IServiceConnectionPointFactory, IAdmServiceConfigured
	{
		public System.Collections.Generic.ICollection<Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmManagedDomainInfo> ManagedDomainsInfo
		{
			get
			{
				// Passes ReturnAll instead of a narrower option set, so the caller gets the full
				// domain info.
				return ManagedDomainsOpsManager.Instance.GetRegisteredDomains(Daldalio.Adaxes.Interop.Adsi.PersistentObjects.GetDomainInfoOptions.ReturnAll);
			}
		}

		public ServiceConnectionPoint GetConnectionPoint() => ServiceConnectionPointBuilder.Instance.Create(ServiceConnectionPointLocation.ComputerObject);

		/// <summary>
		/// No asynchronous work is done; the returned task is already completed.
		/// </summary>
		public Task<ServiceConnectionPoint> GetConnectionPointAsync() => Task.FromResult(this.GetConnectionPoint());


		/// <summary>
		/// Gets the value indicating whether a newly created Adaxes installation is considered to no longer belong to
		/// the initial configuration scenario.
		/// </summary>
		public bool Configured
		{
			get
			{
				// Only a true result is cached. While IsConfigured returns false, every read
				// repeats all checks; once it returns true they are never run again.
				return this.configured ? true : (this.configured = this.IsConfigured());
			}
		}

		private bool configured;

		/// <summary>
		/// Compared with a strict greater-than against the partition age, so a partition exactly
		/// seven days old still falls through to the other checks.
		/// </summary>
		private const Int32 configuredAfterDays = 7;


		/// <summary>
		/// Returning null gives this remoting object no lease, so it is not disconnected by lease
		/// expiry.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Returns true at the first check that passes. It returns false only when all of these
		/// hold: the backend partition is at most seven days old, there is exactly one service host
		/// name, and there is exactly one managed domain, named as the current domain. That domain
		/// must also have no credential logon name, and there must be at most one administrator.
		/// </summary>
		private bool IsConfigured()
		{
			// For simplicity let's consider that the configuring time is defined by the creation
			// time of the Backend Partition.
			DateTime initialConfigurationTime = (DateTime)((IADs)AdmObjectBinder.BindToObject(BackendInfo.Instance.ReplicatedPartition.PartitionPath, null, false, new string[] { "whenCreated" })).Get("whenCreated");
			if ((DateTime.Now - initialConfigurationTime).TotalDays > configuredAfterDays)
			{
				return true;
			}

			if (AdmConfigurationSetSettingsHelper.GetServicesDnsHostNames().Length != 1)
			{
				return true;
			}

			ManagedDomain[] managedDomains = ManagedDomainServices.AllManagedDomains;
			if (managedDomains.Length != 1)
			{
				return true;
			}

			ManagedDomain managedDomain = managedDomains[0];
			// The name match ignores case under the current culture.
			if (!managedDomain.Name.Equals(AdaxesEnvironment.CurrentDomain, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}

			var credential = managedDomain.GetCredential(false);
			// A null credential and an empty logon name both count as unset.
			if (credential != null && !string.IsNullOrEmpty(credential.LogonName))
			{
				return true;
			}

			// The Administrators value is cast to object[]; more than one entry counts as
			// configured.
			if (((object[])((IAdmConfigurationSetSettings)AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, null, false, null)).AdministratorManager.Administrators).Length > 1)
			{
				return true;
			}

			return false;
		}

	}
}
