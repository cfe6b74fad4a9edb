/*
 * Sends syslog messages as UDP datagrams to one endpoint fixed at construction. Each Send formats
 * the message using the configured size limit and encoding, then writes it as a single datagram.
 * Dispose closes the socket.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace Daldalio.Adaxes.Logging.Syslog
{
	/// <summary>
	/// Provides log recording mechanism that works via UDP, according to syslog protocol rfc3164.
	/// </summary>
	internal sealed class SyslogClient : IDisposable
	{
		public SyslogClient(SyslogClientParameters parameters)
		{
			udpClient = new UdpClient();
			// On UDP, Connect only sets the default destination, so no server has to answer here.
			udpClient.Connect(parameters.RemoteEndpoint.HostOrIPAddress, parameters.RemoteEndpoint.Port);
			maxMessageSize = parameters.MaxMessageSize;
			encoding = parameters.Encoding;
		}

		public void Dispose()
		{
			if (udpClient != null)
			{
				udpClient.Close();
			}
		}
		
		public void Send(SyslogMessage message)
		{
			byte[] buf = message.ToSyslogFormat(maxMessageSize, encoding);
			udpClient.Send(buf, buf.Length);
		}
		
		private readonly UdpClient udpClient;
		
		private readonly int maxMessageSize;
		
		private readonly Encoding encoding;
		
	}
}
