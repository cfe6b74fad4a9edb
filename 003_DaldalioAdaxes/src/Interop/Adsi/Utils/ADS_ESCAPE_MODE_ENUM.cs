/*
 * Pathname escaping modes, numbered 1 to 4, with no zero member.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
	public enum ADS_ESCAPE_MODE_ENUM
	{
		ADS_ESCAPEDMODE_DEFAULT = 1,
		ADS_ESCAPEDMODE_ON = 2,
		ADS_ESCAPEDMODE_OFF = 3,
		ADS_ESCAPEDMODE_OFF_EX = 4,
	
	}
	
}
