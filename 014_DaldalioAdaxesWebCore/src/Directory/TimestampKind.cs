/*
 * Whether a timestamp is unspecified, never, or a specific value; the default is Unspecified.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
	public enum TimestampKind
	{
		Unspecified,
		Never,
		Specific
	}
}
