/*
 * Kind of timestamp value: Unspecified 0, Never 1, Specific 2.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum TimestampKind // ADM_TIMESTAMPKIND_ENUM
	{
		Unspecified = 0,
		Never,
		Specific,
	}
}
