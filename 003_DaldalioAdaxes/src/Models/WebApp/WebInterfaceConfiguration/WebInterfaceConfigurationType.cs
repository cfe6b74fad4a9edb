/*
 * Web interface configuration kinds: CommonSignIn 0, WebInterface 1, Configurator 2.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration
{
	public enum WebInterfaceConfigurationType // ADM_WICONFIGTYPE_ENUM
	{
		CommonSignIn = 0,
		WebInterface,
		Configurator,
	}
}
