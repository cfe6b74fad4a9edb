using System.Configuration;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>Provides access to mail workarounds config section.</summary>
	public class MailWorkaroundsSection : ConfigurationSection
	{
		/// <summary>Specifies the mail workarounds section path in configuration file.</summary>
		public const string SectionPath = "daldalio.adaxes/" + "mailWorkarounds";

		/// <summary>
		/// Used when the attribute is absent; -1 means an infinite SmtpClient timeout.
		/// </summary>
		internal const int DefaultMaxIdleTime = -1;

		/// <summary>Gets or sets the maximum idle time.</summary>
		/// <value>Specifies the <see cref="System.Net.Mail.SmtpClient"/>'s timeout in milliseconds, 
		/// default is -1 (infinite)</value>
		[ConfigurationProperty("maxIdleTime", DefaultValue = DefaultMaxIdleTime)]
		public int MaxIdleTime
		{ 
			get { return (int)this["maxIdleTime"]; }
			set { this["maxIdleTime"] = value; }
		}
	}
}
