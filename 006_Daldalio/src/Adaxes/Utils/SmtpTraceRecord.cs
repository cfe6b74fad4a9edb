/*
 * Formats the trace text for one SMTP operation. It writes a start line, the connection settings,
 * the recipients of the message when one is given, and a summary of the authentication.
 */
using System.Text;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Utils;

internal class SmtpTraceRecord : TraceRecord
{
	public SmtpTraceRecord(string operationDescription, MailSettings mailSettings,
		MailMessage mailMessage = null)
		: base(new SmtpTraceOperation(operationDescription, mailSettings, mailMessage))
	{ }

	private class SmtpTraceOperation
	{
		private string description;
		private MailSettings mailSettings;
		private MailMessage mailMessage;

		internal SmtpTraceOperation(string description, MailSettings settings, MailMessage message = null)
		{
			this.description = description;
			mailSettings = settings;
			mailMessage = message;
		}

		public override string ToString()
		{
			StringBuilder msgBuilder = new StringBuilder();
			msgBuilder.AppendLine($"Start {description} operation.");
			msgBuilder.AppendLine($"Host: {mailSettings.Host}");
			msgBuilder.AppendLine($"Port: {mailSettings.Port}");
			msgBuilder.AppendLine($"EnableSsl: {mailSettings.EnableSsl}");
			msgBuilder.AppendLine($"From: {mailSettings.From}");
			// Without a message the To line has nothing after the colon.
			msgBuilder.AppendLine($"To: {mailMessage?.To}");

			if (mailSettings.SmtpAuth != null)
			{
				msgBuilder.AppendLine($"AuthType: {mailSettings.SmtpAuth.AuthType}");
				try
				{
					// Only the user name and domain from the sensitive data are written. If
					// reading it throws, a placeholder line is written so the trace text still
					// completes.
					var security = mailSettings.SmtpAuth.GetSecuritySensitiveData();

					if (security != null)
					{
						msgBuilder.AppendLine($"ClietnId / UserName: {security.UserName}");
						msgBuilder.AppendLine($"TenantId / Domain: {security.Domain}");
					}
				}
				catch
				{
					msgBuilder.AppendLine("Credentials: <unavailable>");
				}
			}
			else
			{
				msgBuilder.AppendLine("Auth: <none>");
			}

			return msgBuilder.ToString();
		}
	}
}
