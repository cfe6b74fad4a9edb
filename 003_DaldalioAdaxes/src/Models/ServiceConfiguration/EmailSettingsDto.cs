/*
 * Mail server settings with an enabled flag, host, port, SSL switch, sender address and an
 * authentication block whose concrete subtype comes from JSON.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class EmailSettingsDto
	{
		public bool Enabled { get; set; }

		public string Host { get; set; }

		public int Port { get; set; }

		public bool EnableSsl { get; set; }

		public string From { get; set; }

		public EmailSettingsAuthDto Auth { get; set; }
	}
}
