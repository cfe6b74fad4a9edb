/*
 * Holds the endpoint, the byte size limit and the text encoding that SyslogClient takes when it is
 * constructed. A null encoding becomes UTF-8.
 */
using System.Text;

namespace Daldalio.Adaxes.Logging.Syslog
{
	internal class SyslogClientParameters
	{
		public SyslogClientParameters(SyslogEndpoint remoteEndpoint, int maxMessageSize, Encoding encoding = null)
		{
			this.remoteEndpoint = remoteEndpoint;
			this.maxMessageSize = maxMessageSize;
			if (encoding == null)
			{
				this.encoding = Encoding.UTF8;
			}
			else
			{
				this.encoding = encoding;
			}
		}

		/// <summary>
		/// Gets remote endpoint.
		/// </summary>
		public SyslogEndpoint RemoteEndpoint
		{
			get { return remoteEndpoint; }
		}
		
		/// <summary>
		/// Gets max size of syslog messages in bytes.
		/// </summary>
		public int MaxMessageSize
		{
			get { return maxMessageSize; }
		}

		public Encoding Encoding
		{
			get { return encoding; }
		}

		private readonly SyslogEndpoint remoteEndpoint;

		/// <summary>
		/// A value of zero or less turns truncation off, because SyslogMessage truncates only when
		/// the limit is above zero.
		/// </summary>
		private readonly int maxMessageSize;

		private readonly Encoding encoding;
	}
}
