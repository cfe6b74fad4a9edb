/*
 * Extends the base account data for a computer account with its DNS host name, which must be
 * non-null and non-empty in addition to the base checks.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public class ComputerAccountInfo : AccountInfo
	{
		private readonly string dnsHostName;

		public ComputerAccountInfo(Sid objectSid, string objectDN, Guid? objectGuid, IList<Sid> groups, string dnsHostName)
			: base(objectSid, objectDN, objectGuid, groups)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(dnsHostName, "dnsHostName");

			this.dnsHostName = dnsHostName;
		}

		public string DnsHostName
		{
			get
			{
				return dnsHostName;
			}
		}
	}
}
