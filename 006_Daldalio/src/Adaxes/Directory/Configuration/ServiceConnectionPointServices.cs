/*
 * Keeps this service instance's service connection points in the directory current. One lives
 * under the local computer object and one in the system container of each operating on-premises
 * managed domain. Startup does a full pass, then subscribes to domain status, domain registration
 * and configuration key changes so each event refreshes or removes the affected points. Shutdown
 * only unsubscribes, and removal is a separate call. Errors from individual create, update and
 * remove operations are logged rather than thrown.
 */
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.ServiceLocation;
using Daldalio.Adaxes.Utils.SystemLog;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;

namespace Daldalio.Adaxes.Directory.Configuration
{
	/// <summary>
	/// Provides application service connection point maintenance services.
	/// To use these services you should register your application with the <see cref="ManagedDomainServices"/>
	/// services.
	/// </summary>
	internal static class ServiceConnectionPointServices
	{
		#region Initialization services.

		/// <summary>
		/// Set only after the event handlers are attached; Shutdown clears it before detaching
		/// them.
		/// </summary>
		private static bool isInitialized;

		/// <summary>
		/// Calling Startup twice without Shutdown throws; the initial full update runs before any
		/// event handler is attached.
		/// </summary>
		public static void Startup()
		{
			if (isInitialized)
			{
				throw new InvalidOperationException(ConfigurationStrings.ErrorObjectIsAlreadyInitialized);
			}
			UpdateAllServiceConnectionPoints();
			ManagedDomainServices.StatusChanged += OnStatusChanged;
			ManagedDomainServices.Registration += OnRegistration;
			ConfigurationSetSecureKeyStorage.KeyChange += OnConfigurationSetSecureKeyChanged;
			isInitialized = true;
		}

		/// <summary>
		/// Does nothing when not started; existing service connection points are left in the
		/// directory.
		/// </summary>
		public static void Shutdown()
		{
			if (!isInitialized)
			{
				return;
			}
			isInitialized = false;
			ManagedDomainServices.StatusChanged -= OnStatusChanged;
			ManagedDomainServices.Registration -= OnRegistration;
			ConfigurationSetSecureKeyStorage.KeyChange -= OnConfigurationSetSecureKeyChanged;
		}

		#endregion

		#region Application service-call back methods.

		/// <summary>
		/// The computer-level point is always written first. The shutting-down check runs before
		/// each domain, so a stop request ends the pass between domains.
		/// </summary>
		public static void UpdateAllServiceConnectionPoints()
		{
			CreateOrUpdateScpUnderCurrentComputer();
			foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
			{
				if (ServiceStatusObservable.GetServiceStatus() == Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
				{
					return;
				}
				if (managedDomain.Status.IsOperating && managedDomain.DirectoryType == DirectoryType.OnPremise)
				{
					CreateOrUpdateScp((OnPremiseManagedDomain)managedDomain);
				}
			}
		}

		/// <summary>
		/// Removes only this instance's point, matched by ServiceInstanceId, from each operating
		/// on-premises domain using its stored credential, then the one under the local computer.
		/// </summary>
		public static void RemoveCurrentServiceAllScps()
		{
			foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
			{
				if (managedDomain.Status.IsOperating && managedDomain.DirectoryType == DirectoryType.OnPremise)
				{
					OnPremiseManagedDomain onPremiseDomain = (OnPremiseManagedDomain)managedDomain;
					RemoveDomainScp(onPremiseDomain, onPremiseDomain.NetworkCredential, false);
				}
			}
			RemoveCurrentComputerScp();
		}

		#endregion

		/// <summary>
		/// Only unregistration is handled; other registration actions are ignored here. The
		/// unregistered domain loses every point of the whole configuration set, not just this
		/// instance's. The computer-level point and the points in the remaining domains are then
		/// refreshed, skipping the removed domain by case-insensitive name.
		/// </summary>
		private static void OnRegistration(
			object sender,
			ManagedDomainRegistrationEventArgs arguments)
		{
			if (arguments.RegistrationAction == ManagedDomainRegistrationAction.Unregistration)
			{
				// A managed domain is being unregistered; so remove
				// all scps of the configuration set registered underneath this domain.
				ManagedDomain removeScpFrom = arguments.ManagedDomain;
				if (removeScpFrom.DirectoryType == DirectoryType.OnPremise && removeScpFrom.Status.IsOperating)
				{
					NetworkCredential credential = ((OnPremiseManagedDomain)removeScpFrom).NetworkCredential;
					// Remove the application scp from the target domain.
					RemoveDomainScp(removeScpFrom, credential, true);

				}
				// Create or update the service scp under the local computer.
				CreateOrUpdateScpUnderCurrentComputer();

				// Update all the remaining existing scp under all the other domains.
				foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
				{
					if (managedDomain.Status.IsOperating && managedDomain.DirectoryType == DirectoryType.OnPremise &&
						!string.Equals(managedDomain.Name, removeScpFrom.Name, StringComparison.OrdinalIgnoreCase))
					{
						CreateOrUpdateScp((OnPremiseManagedDomain)managedDomain);
					}
				}
			}
		}

		/// <summary>
		/// Acts only when an on-premises domain reports an operating status; nothing is removed
		/// here when a domain stops operating.
		/// </summary>
		private static void OnStatusChanged(object sender, ManagedDomainStatusEventArgs arguments)
		{
			ManagedDomain changedDomain = arguments.ManagedDomain;
			if(changedDomain.DirectoryType != DirectoryType.OnPremise)
			{
				return;
			}
			if (changedDomain.Status.IsOperating)
			{
				// Create or update a service scp inside this domain.
				CreateOrUpdateScp((OnPremiseManagedDomain)changedDomain);

				// Also create or update a service scp inside the current computer domain.
				CreateOrUpdateScpUnderCurrentComputer();

				// Update all the remaining existing scp under all the other domains.
				foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
				{
					if (managedDomain.Status.IsOperating && managedDomain.DirectoryType == DirectoryType.OnPremise &&
						!string.Equals(managedDomain.Name, changedDomain.Name, StringComparison.OrdinalIgnoreCase))
					{
						CreateOrUpdateScp((OnPremiseManagedDomain)managedDomain);
					}
				}
			}
		}

		private static void OnConfigurationSetSecureKeyChanged(object sender, EventArgs e)
		{
			UpdateAllServiceConnectionPoints();
		}

		/// <summary>
		/// In configuration-set mode every point carrying the configuration set keyword is found;
		/// otherwise only the point with this instance's ID is. Each removal failure is logged on
		/// its own so the rest are still tried, and a connection or search failure is logged under
		/// the same code.
		/// </summary>
		private static void RemoveDomainScp(
			ManagedDomain managedDomain,
			NetworkCredential credential,
			bool removeFromAllServices)
		{
			try
			{
				using (ServiceConnectionPointManager scpManager = new ServiceConnectionPointManager(
					Directory.Connectors.OnPremise.DirectoryIdentifierPortResolver.Resolve(managedDomain.Name), credential, LocatorFlags.WriteableRequired))
				{
					// Find the target service scp.
					IList<ServiceConnectionPoint> targetScps;
					if (removeFromAllServices)
					{
						ICollection<string> keywords = new string[]
						 {
							KeywordsProcessor.Assemble( "Instance.ConfigurationSet",
								ServiceConnectionPoint.ConvertGuidToString( BackendInfo.Instance.ConfigurationSetId ) )
						 };
						targetScps = scpManager.Find(
							ServiceConnectionPointLocation.DomainSystemContainer, keywords);
					}
					else
					{
						ServiceConnectionPoint targetScp = scpManager.Find(ServiceConnectionPointLocation.DomainSystemContainer, BackendInfo.Instance.ServiceInstanceId);
						targetScps = new List<ServiceConnectionPoint>(1);
						if (targetScp != null)
						{
							targetScps.Add(targetScp);
						}
					}

					// Remove founded scps.
					foreach (ServiceConnectionPoint scp in targetScps)
					{
						try
						{
							scpManager.Remove(scp.DistinguishedName);
						}
						catch (Exception ex)
						{
							Logger.Log(1102, managedDomain.Name, new LogMessageOptions { Exception = ex });
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log(1102, managedDomain.Name, new LogMessageOptions { Exception = ex });
			}
		}

		/// <summary>
		/// Connects to the local computer's own domain without an explicit credential and removes
		/// this instance's point under the computer object, if one exists.
		/// </summary>
		private static void RemoveCurrentComputerScp()
		{
			// Find the current computer domain.
			try
			{
				using (ServiceConnectionPointManager scpManager = new ServiceConnectionPointManager(
					Directory.Connectors.OnPremise.DirectoryIdentifierPortResolver.Resolve(SafeNativeMethods.GetComputerDomainName()), null, LocatorFlags.WriteableRequired))
				{
					// Find the corresponding service scp.
					ServiceConnectionPoint scp = scpManager.Find(ServiceConnectionPointLocation.ComputerObject, BackendInfo.Instance.ServiceInstanceId);

					// Remove the found scp.
					if (scp != null)
					{
						scpManager.Remove(scp.DistinguishedName);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Log(1104, new LogMessageOptions { Exception = e });
			}
		}

		/// <summary>
		/// Writes into the domain's system container using the credential from GetCredential(true);
		/// any failure, including in the inner overload, is logged with the domain name.
		/// </summary>
		private static void CreateOrUpdateScp(OnPremiseManagedDomain managedDomain)
		{
			try
			{
				// Get the domain credential.
				NetworkCredential credential = ((OnPremiseDomainCredential)managedDomain.GetCredential(true)).NetworkCredential;

				// Use some controller to store the scp.
				NtdsDirectoryIdentifier directoryId = Directory.Connectors.OnPremise.DirectoryIdentifierPortResolver.Resolve(managedDomain);
				const ServiceConnectionPointLocation scpLocation = ServiceConnectionPointLocation.DomainSystemContainer;
				CreateOrUpdateScp(directoryId, credential, scpLocation);
			}
			catch (Exception ex)
			{
				Logger.Log(1101, managedDomain.Name, new LogMessageOptions { Exception = ex });
			}
		}

		/// <summary>
		/// A fresh point is built for the location each time. If none exists and Create fails with
		/// ServiceConnectionPointException, the object at the distinguished name the new point
		/// would take is removed and creation is retried once. An existing point passes its GUID to
		/// the new one so Update targets it, and a failed Update falls back to Create. Exceptions
		/// are left to the callers, which log them.
		/// </summary>
		private static void CreateOrUpdateScp(NtdsDirectoryIdentifier directoryId, NetworkCredential credential, ServiceConnectionPointLocation location)
		{
			using (ServiceConnectionPointManager scpManager = 
				new ServiceConnectionPointManager(directoryId, credential, LocatorFlags.WriteableRequired))
			{
				ServiceConnectionPoint scp = scpManager.Find(location, BackendInfo.Instance.ServiceInstanceId);
				ServiceConnectionPoint updatedScp = ServiceConnectionPointBuilder.Instance.Create(location);
				if (scp == null)
				{
					try
					{
						scpManager.Create(updatedScp, location);
					}
					catch (ServiceConnectionPointException)
					{
						scpManager.Remove(scpManager.CreateDistinguishedName(updatedScp.CommonName, location));
						scpManager.Create(updatedScp, location);
					}
				}
				else
				{
					try
					{
						// Update the scp GUID.
						updatedScp.Guid = scp.Guid;
						scpManager.Update(updatedScp);
					}
					catch (ServiceConnectionPointException)
					{
						scpManager.Create(updatedScp, location);
					}
				}
			}
		}

		/// <summary>
		/// Failures writing the point under the local computer are logged and do not stop the
		/// caller's domain loop.
		/// </summary>
		private static void CreateOrUpdateScpUnderCurrentComputer()
		{
			try
			{
				const ServiceConnectionPointLocation scpLocation = ServiceConnectionPointLocation.ComputerObject;
				CreateOrUpdateScp(
					Directory.Connectors.OnPremise.DirectoryIdentifierPortResolver.Resolve(SafeNativeMethods.GetComputerDomainName()),
					null, scpLocation);
			}
			catch (Exception ex)
			{
				Logger.Log(1103, new LogMessageOptions { Exception = ex });
			}
		}
	}
}
