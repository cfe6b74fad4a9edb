/*
 * Holds three bracketed string constants naming client applications, among them the REST API.
 */
namespace Daldalio.Adaxes.Management
{
	public static class ClientAppNames
	{
		public const string WebUIConfigurator = "<Web Interface Configurator>";
		public const string RestApi = "<REST API>";
		public const string Admc = "<Admc>";
	}
}
