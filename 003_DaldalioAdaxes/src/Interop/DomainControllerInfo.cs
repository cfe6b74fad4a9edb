/*
 * Carries one domain controller record as read-only data: the internal constructor stores each of
 * its eight arguments in a matching get-only property, so code outside this assembly cannot
 * construct one and no property changes after construction.
 */
using System;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// A domain controller found by DsGetDcName (dsgetdc.h DOMAIN_CONTROLLER_INFO).
	/// </summary>
	public sealed class DomainControllerInfo
	{
		/// <summary>
		/// Arguments are stored as given, without null checks or validation, so any string property
		/// may be null and DomainGuid may be Guid.Empty.
		/// </summary>
		internal DomainControllerInfo(string domainControllerName, string domainControllerAddress, Guid domainGuid,
			string domainName, string dnsForestName, int flags, string dcSiteName, string clientSiteName)
		{
			this.DomainControllerName = domainControllerName;
			this.DomainControllerAddress = domainControllerAddress;
			this.DomainGuid = domainGuid;
			this.DomainName = domainName;
			this.DnsForestName = dnsForestName;
			this.Flags = flags;
			this.DcSiteName = dcSiteName;
			this.ClientSiteName = clientSiteName;
		}

		public string DomainControllerName { get; }

		public string DomainControllerAddress { get; }

		public Guid DomainGuid { get; }

		public string DomainName { get; }

		public string DnsForestName { get; }

		public int Flags { get; }

		public string DcSiteName { get; }

		public string ClientSiteName { get; }
	}
}
