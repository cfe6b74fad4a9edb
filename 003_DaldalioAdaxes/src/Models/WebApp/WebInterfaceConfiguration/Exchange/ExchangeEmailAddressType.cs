/*
 * Kinds of e-mail address handled in configuration, including SMTP, SIP and X.500.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public enum ExchangeEmailAddressType
	{
		Smtp,
		Eum,
		Custom,
		Sip,
		X500
	}
}
