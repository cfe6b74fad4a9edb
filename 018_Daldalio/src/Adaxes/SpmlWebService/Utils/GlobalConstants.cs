/*
 * Holds the XML namespace that ISpmlProvider uses as its SOAP contract namespace.
 */
namespace Daldalio.Adaxes.SpmlWebService.Utils
{
	internal static class GlobalConstants
	{
		public const string XmlNamespaceUri = "http://daldalio.example/adaxes/spmlwebservice";
	}
}
