/*
 * Sends mail from parameters or a prebuilt message, with an optional sender, and offers SMTP setup
 * checks.
 */
namespace Daldalio.Adaxes.Utils;

public interface IMailer
{
	void Send(string toAddress, string subject, string textBody, string htmlBody, string fromAddress = null);
	void Send(MailMessage mailMessage);

	void ThrowIfSmtpServerNotSpecified();

	void TryConnect();
	void TryAuth();
}
