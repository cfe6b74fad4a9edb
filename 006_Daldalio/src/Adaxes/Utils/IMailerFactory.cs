/*
 * Creates a mailer, either parameterless or from given mail settings.
 */
namespace Daldalio.Adaxes.Utils;

internal interface IMailerFactory
{
	IMailer Create();
	IMailer Create(MailSettings mailSettings);
}
