using System;
using System.Globalization;

namespace Daldalio.Adaxes.Logging.Syslog
{
	/// <summary>
	/// Represents syslog endpoint.
	/// </summary>
	internal sealed class SyslogEndpoint
	{
		public const int DefaultPort = 514;

		public SyslogEndpoint(string hostOrIPAddress, int port)
		{
			this.hostOrIPAddress = hostOrIPAddress;
			this.port = port;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}

			SyslogEndpoint other = obj as SyslogEndpoint;
			if (other == null)
			{
				return false;
			}
			
			// Host names compare case-insensitively, matching DNS, so "LOGHOST:514" equals
			// "loghost:514".
			return StringComparer.OrdinalIgnoreCase.Equals(hostOrIPAddress, other.hostOrIPAddress) &&
				port == other.port;
		}

		public override int GetHashCode()
		{			
			return StringComparer.OrdinalIgnoreCase.GetHashCode(hostOrIPAddress) * 397 ^ port;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", hostOrIPAddress, port);
		}
		
		/// <summary>
		/// Gets host name or ip address.
		/// </summary>
		public string HostOrIPAddress
		{
			get { return hostOrIPAddress; }
		}
		
		/// <summary>
		/// Gets port of syslog endpoint. 514 is a syslog default port.
		/// </summary>
		public int Port
		{
			get { return port; }
		}
		
		/// <summary>
		/// Parses string with syslog endpoint and builds SyslogEndpoint instance.
		/// </summary>
		/// <param name="str">String to parse.</param>
		public static SyslogEndpoint Parse(string str)
		{
			// Splits on the first colon only: "host" gives port 514, "host:1514" gives 1514. A
			// non-numeric port throws FormatException, and an IPv6 literal is cut at its first
			// colon.
			string[] parts = str.Split(':', 2);
			if (parts.Length == 1)
			{
				// only host name is specified
				return new SyslogEndpoint(parts[0], DefaultPort);
			}
			
			return new SyslogEndpoint(parts[0], int.Parse(parts[1], CultureInfo.InvariantCulture));
		}
		
		private readonly string hostOrIPAddress;
		
		private readonly int port;
	}
}
