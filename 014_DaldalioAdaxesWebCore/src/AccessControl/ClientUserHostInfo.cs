/*
 * Captures a client's IP address and, when known, its host name from an ASP.NET Core request, for
 * display. ToString returns the address alone, or "host (address)" when there is a host name.
 */
using Microsoft.AspNetCore.Http.Features;
using System;
using System.Net;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public class ClientUserHostInfo
	{
		private readonly string address;
		private readonly string host;

		public ClientUserHostInfo(string address, string host)
		{
			this.address = address;
			this.host = host;
		}

		public override string ToString()
		{
			if (string.IsNullOrEmpty(host))
			{
				return address;
			}
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1})", host, address);
		}

		public string Address
		{
			get
			{
				return address;
			}
		}

		public string Host
		{
			get
			{
				return host;
			}
		}

		public static ClientUserHostInfo Create(Microsoft.AspNetCore.Http.HttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			IPAddress remoteIpAddress = context.Connection.RemoteIpAddress;
			// If the server-variables feature is absent, the null-conditional leaves remoteHost
			// null and the request is treated as having no host name.
			string remoteHost = context.Features.Get<IServerVariablesFeature>()?["REMOTE_HOST"];

			// A host name is kept only when it differs from the textual IP address, so an address
			// repeated in REMOTE_HOST is not shown twice.
			if (!string.IsNullOrEmpty(remoteHost) && !StringComparer.Ordinal.Equals(remoteIpAddress.ToString(), remoteHost))
			{
				return new ClientUserHostInfo(remoteIpAddress.ToString(), remoteHost);
			}
			if (!remoteIpAddress.Equals(IPAddress.Loopback) && !remoteIpAddress.Equals(IPAddress.IPv6Loopback))
			{
				return new ClientUserHostInfo(remoteIpAddress.ToString(), null);
			}
			return new ClientUserHostInfo(remoteIpAddress.ToString(), "localhost");
		}
	}
}
