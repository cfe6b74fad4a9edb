/*
 * Holds one service's monitoring record as GetData returns it: the host DNS name, the published
 * version and the last publish time in UTC.
 */
using System;

namespace Daldalio.Adaxes.Management
{
	public class AdaxesServiceMonitoringData
	{
		private string dnsHostName;
		private Version version;
		private DateTime publishTimeUtc;

		public string DnsHostName
		{
			get { return dnsHostName; }
			set { dnsHostName = value; }
		}

		public Version Version
		{
			get { return version; }
			set { version = value; }
		}

		public DateTime PublishTimeUtc
		{
			get { return publishTimeUtc; }
			set { publishTimeUtc = value; }
		}
	}
}
