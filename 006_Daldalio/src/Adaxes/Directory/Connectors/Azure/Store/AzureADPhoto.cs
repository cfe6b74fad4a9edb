/*
 * Bundles photo bytes with a hash string; each property is set independently.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	public class AzureADPhoto
	{
		public string PhotoHash { get; set; }
		public byte[] PhotoBytes { get; set; }
	}
}
