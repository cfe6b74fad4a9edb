/*
 * COM-visible enum of SMTP authentication types: Basic is 0 and EntraId is 1.
 */
using System.Runtime.InteropServices;



namespace Daldalio.Adaxes.Interop.Adsi
{
	[ComVisible(true)]
	public enum SmtpAuthType
	{
		Basic,
		EntraId,
	}
}
