namespace Daldalio.Lorverio.SpmlWebService.Utils
{
	internal static class GlobalConstants
	{
		public const string XmlNamespaceUri = "http://daldalio.example/lorverio/spmlwebservice";
	}
}
