/*
 * Account info for a computer account, adding its DNS host name, which must be non-empty. DN and
 * GUID are optional, so lookups may fall back to the SID.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public class ComputerAccountInfo : AccountInfo
	{
		private readonly string dnsHostName;

		public ComputerAccountInfo(Sid objectSid, string objectDN, Guid? objectGuid, HashSet<Sid> groups, string dnsHostName) : base(objectSid, objectDN, objectGuid, groups)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(dnsHostName, "dnsHostName");
			this.dnsHostName = dnsHostName;
		}

		public string DnsHostName
		{
			get
			{
				return this.dnsHostName;
			}
		}
	}
}
