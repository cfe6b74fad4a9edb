using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Logging.Syslog
{
	internal class SyslogMessage
	{
		public SyslogMessage(int facility, int severity, DateTime timestamp, string hostname, string tag, string text)
		{
			this.facility = facility;
			this.severity = severity;
			this.timestamp = timestamp;
			this.hostname = hostname;
			this.tag = tag;
			this.text = text;
		}
		
		public int Facility
		{
			get { return facility; }
		}

		public int Severity
		{
			get { return severity; }
		}
		
		/// <summary>
		/// Gets timestamp where year, sub seconds and timezone are not reserved.
		/// </summary>
		public DateTime Timestamp
		{
			get { return timestamp; }
		}
		
		/// <summary>
		/// Gets hostname of the machine where the message was originated.
		/// </summary>
		public string Hostname
		{
			get { return hostname; }
		}
		
		/// <summary>
		/// Gets name of the program or process that logs the message.
		/// </summary>
		public string Tag
		{
			get { return tag; }
		}
		
		/// <summary>
		/// Gets message text.
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// Builds "&lt;PRI&gt;Mmm dd HH:mm:ss host tag:text" per RFC 3164. PRI is
		/// facility*8+severity, e.g. facility 16 and Warning (4) give 132. The timestamp carries no
		/// year or zone.
		/// </summary>
		public byte[] ToSyslogFormat(int maxSize, Encoding encoding)
		{
			int pri = facility * 8 + severity;
			string str = string.Format(CultureInfo.InvariantCulture, "<{0}>{1} {2} {3}{4}",
				pri,
				timestamp.ToString("MMM dd HH:mm:ss", CultureInfo.InvariantCulture),
				hostname,
				string.IsNullOrEmpty(tag) ? string.Empty : tag + ":",
				text);
			if (maxSize > 0)
			{
				str = TruncateMessage(str, maxSize, encoding);
			}
			
			return encoding.GetBytes(str);
		}

		/// <summary>
		/// Returns the longest prefix whose encoded size fits maxSize. It starts at maxSize
		/// characters, since each character needs at least one byte, and shortens one character at
		/// a time.
		/// </summary>
		private static string TruncateMessage(string str, int maxSize, Encoding encoding)
		{
			if (encoding.GetByteCount(str) <= maxSize)
			{
				return str;
			}
			
			char[] chars = str.ToCharArray();
			int length = Math.Min(maxSize, chars.Length);
			int byteCountMayBeEncoded;
			for (; length >= 0; length--)
			{
				byteCountMayBeEncoded = encoding.GetByteCount(chars, 0, length);
				if (byteCountMayBeEncoded <= maxSize)
				{
					break;
				}
			}
			// Cutting by characters can split a surrogate pair.
			return new string(chars, 0, length);
		}
		
		private readonly int facility;

		private readonly int severity;

		private DateTime timestamp;

		private readonly string hostname;

		private readonly string tag;

		private readonly string text;
	}
}
