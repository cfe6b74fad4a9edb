/*
 * Lists remote PowerShell authentication mechanisms, with Default at zero.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	public enum RemotePowerShellAuthMechanism
	{
		Default,
		Basic,
		Negotiate,
		NegotiateWithImplicitCredential,
		Credssp,
		Digest,
		Kerberos
	}
}
