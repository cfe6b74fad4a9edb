/*
 * Holds delete-kind content, which carries nothing beyond the controls held by LdifContent.
 */
namespace Daldalio.Adaxes.Utils.Ldif
{
	public class LdifDeleteContent : LdifContent
	{
		public override LdifContentType ContentType => LdifContentType.Delete;
	}
}
