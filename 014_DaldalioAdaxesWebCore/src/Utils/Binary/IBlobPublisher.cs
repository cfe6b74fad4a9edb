/*
 * Publishes bytes under a string ID, optionally inline, and reads them back.
 */
namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public interface IBlobPublisher
	{
		string Publish(byte[] value, bool asInline = false);
		byte[] GetPublished(string id);
	}
}
