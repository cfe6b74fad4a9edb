/*
 * Describes one backend service host, built from keyword strings, and resolves named configuration
 * containers to a distinguished name or a GUID. Both lookups follow the same path: check a
 * per-name cache under its lock, and on a miss verify the service, ask a remote resolver object,
 * then store the answer. The lock is released during the remote call, so two threads missing the
 * same name may both query it, and the later write wins.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	internal class AdmServiceBackend : IAdmServiceBackend, IAdmServiceBackend2
	{
		public AdmServiceBackend(IAdaxesService service, IDictionary<string, string> keywords)
		{
			#region Argument Check

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			if (keywords == null)
			{
				throw new ArgumentNullException("keywords");
			}

			#endregion

			// Any missing key, malformed GUID or non-numeric port becomes one ArgumentException
			// naming "keywords", with the cause kept as the inner exception. Ports parse with the
			// invariant culture, so "389" gives 389 on every locale.
			try
			{
				this.id = new Guid(keywords["Backend.ConfigurationSet"]);
				this.dnsHostName = keywords["Backend.DnsHostName"];
				this.serverName = keywords["Backend.ServerName"];
				this.portNumber = int.Parse(keywords["Backend.Port"], CultureInfo.InvariantCulture);
				this.portNumberSsl = int.Parse(keywords["Backend.SslPort"], CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw 
					new ArgumentException(
						Resources.ServiceLocationStrings.ErrorCantParseScpInfo,
						"keywords",
						e
					);
			}

			this.cache = new WellKnownContainersCache();
			this.service = service;
		}

		private class WellKnownContainersCache
		{
			public WellKnownContainersCache()
			{
				// Names are matched case-insensitively, so "Config" and "config" share one cached
				// entry.
				this.pathCache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				this.guidCache = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
			}

			public bool HasPath(string alias)
			{
				return pathCache.ContainsKey(alias);
			}

			public string GetPath(string alias)
			{
				return pathCache[alias];
			}

			public void SetPath(string alias, string path)
			{
				pathCache[alias] = path;
			}

			public bool HasGuid(string alias)
			{
				return guidCache.ContainsKey(alias);
			}

			public Guid GetGuid(string alias)
			{
				return guidCache[alias];
			}

			public void SetGuid(string alias, Guid guid)
			{
				guidCache[alias] = guid;
			}

			// fields

			private readonly IDictionary<string, string> pathCache;
			private readonly IDictionary<string, Guid> guidCache;
		}

		#region IAdmServiceBackend Members

		public string Id
		{
			get
			{
				// The "B" format wraps the GUID in braces and hyphens, for example
				// {00000000-0000-0000-0000-000000000000}.
				return id.ToString("B");
			}
		}

		public string DnsHostName
		{
			get
			{
				return dnsHostName;
			}
		}

		public string ServerName
		{
			get
			{
				return serverName;
			}
		}

		public int PortNumber
		{
			get
			{
				return portNumber;
			}
		}

		public int PortNumberSsl
		{
			get
			{
				return portNumberSsl;
			}
		}

		#endregion

		#region IAdmServiceBackend2 Members

		public string GetConfigurationContainerPath(string containerName)
		{
			string resultDn;

			lock (cache)
			{
				if (cache.HasPath(containerName))
				{
					return cache.GetPath(containerName);
				}
			}

			// These service checks run only on a cache miss, so a cached name is answered without
			// reaching the service.
			service.EnsureVersionsCompatible();
			service.EnsureAvailable();
			
			resultDn =
				((IWellKnownContainerResolver)service.ActivateRemoteObject(
					typeof(IWellKnownContainerResolver),
					"WellKnownContainerResolver.rem"
				)).Resolve(containerName);

			// Whatever Resolve returns, including null, is stored and returned for later calls
			// with that name.
			lock (cache)
			{
				cache.SetPath(containerName, resultDn);
			}

			return resultDn;
		}

		public Guid GetConfigurationContainerGuid(string containerName)
		{
			IWellKnownContainerResolver2 resolver2;
			Guid containerGuid;

			lock (cache)
			{
				if (cache.HasGuid(containerName))
				{
					return cache.GetGuid(containerName);
				}
			}

			service.EnsureVersionsCompatible();
			service.EnsureAvailable();

			resolver2 = (IWellKnownContainerResolver2)service.ActivateRemoteObject(
				typeof(IWellKnownContainerResolver2),
				"WellKnownContainerResolver.rem");

			try
			{
				// Any exception from the ping or the lookup is replaced by a not-supported
				// exception for this host's DNS name, and the original exception is not kept.
				resolver2.PingIWellKnownContainerResolver2();
				
				containerGuid = resolver2.GetGuid(containerName);
			}
			catch
			{
				throw Adaxes.Utils.ServiceNotSupportFeatureException.CreateFor(DnsHostName);
			}

			lock (cache)
			{
				cache.SetGuid(containerName, containerGuid);
			}

			return containerGuid;
		}

		#endregion

		// fields

		private readonly String dnsHostName;
		private readonly String serverName;
		private readonly int portNumber;
		private readonly int portNumberSsl;
		private Guid id;
		private readonly WellKnownContainersCache cache;

		private readonly IAdaxesService service;
	}
}
