/*
 * Automatic redirection choice: FirstAllowed is 0, Rules is 1.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn
{
	public enum AutoRedirectionType // WI_AUTOREDIRECTIONTYPE_ENUM
	{
		FirstAllowed = 0,
		Rules,
	}
}
