
/*
 * Names how a security principal is identified: unknown, SID, or SMTP address, which takes 2
 * implicitly.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	public enum SecurityPrincipalIdType
	{
		Unknown = 0,
		Sid = 1,
		SmtpAddress
	}
}
