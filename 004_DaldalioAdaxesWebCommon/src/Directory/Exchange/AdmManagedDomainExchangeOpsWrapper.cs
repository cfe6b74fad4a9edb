/*
 * Wraps a managed domain object to list the Exchange servers and administrative groups available
 * to it. Servers are wrapped through an injected factory and turned into ExchangeServer models,
 * which read their mailbox databases when constructed. Listing servers therefore also loads every
 * server's databases.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class AdmManagedDomainExchangeOpsWrapper : AdmTopWrapper, IAdmManagedDomainExchangeOpsWrapper
	{
		private Func<IAdmExchangeServer, AdmExchangeServerWrapper> exchangeServerWrapperCreator;

		public AdmManagedDomainExchangeOpsWrapper(IAdmTop admTop, AdmTopWrapperContext context, 
			Func<IAdmExchangeServer, AdmExchangeServerWrapper> exchangeServerWrapperCreator) : base(admTop, context)
		{
			if (exchangeServerWrapperCreator == null)
			{
				throw new ArgumentNullException("exchangeServerWrapperCreator");
			}

			this.exchangeServerWrapperCreator = exchangeServerWrapperCreator;
		}

		#region IAdmManagedDomainExchangeOpsWrapper members

		/// <summary>
		/// The wrapped object must implement IAdmManagedDomainExchangeOps; the result has one entry
		/// per server, in the order the service returns them.
		/// </summary>
		public ExchangeServer[] FindAvailableExchangeServers()
		{
			var managedDomain = (IAdmManagedDomainExchangeOps)GetWrappedObject();
			IAdmObjects servers = managedDomain.FindAvailableExchangeServers();
			int count = servers.Count;
			var serverWrappers = new ExchangeServer[count];
			for (int i = 0; i < count; i++)
			{
				var server = (IAdmExchangeServer)servers.GetObject(i);
				AdmExchangeServerWrapper serverWrapper = exchangeServerWrapperCreator.Invoke(server);
				serverWrappers[i] = new ExchangeServer(serverWrapper);
			}
			return serverWrappers;
		}
		
		/// <summary>
		/// Returns an empty array when the wrapped object is null or no groups come back.
		/// </summary>
		public ExchangeAdminGroup[] GetAvailableAdministrativeGroups()
		{
			var managedDomain = (IAdmManagedDomainExchangeOps)GetWrappedObject();
			IAdmObjects adminGroups = null;
			if (managedDomain != null)
			{
				adminGroups = managedDomain.FindAvailableAdministrativeGroups();
			}
			var groups = new List<ExchangeAdminGroup>();

			if (adminGroups != null)
			{
				foreach (IAdmExchangeAdministrativeGroup adminGroup in adminGroups)
				{
					var group = new ExchangeAdminGroup(adminGroup.ADsPath, adminGroup.BuildFullDisplayName());
					groups.Add(group);
				}
			}

			return groups.ToArray();
		}
		
		#endregion
	}
}
