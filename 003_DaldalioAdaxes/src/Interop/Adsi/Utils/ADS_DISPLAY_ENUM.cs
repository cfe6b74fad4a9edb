/*
 * Pathname display modes, numbered from 1, so zero names no member.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
	public enum ADS_DISPLAY_ENUM
	{
		ADS_DISPLAY_FULL = 1,
		ADS_DISPLAY_VALUE_ONLY = 2,
	}
}
