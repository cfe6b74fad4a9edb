/*
 * Redirection fallback kinds: FirstAllowed 0, Manual 1, Error 2.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn
{
	public enum RedirectionFallbackType // WI_REDIRECTIONFALLBACKTYPE_ENUM
	{
		FirstAllowed = 0,
		Manual,
		Error,
	}
}
