/*
 * Tells IADsPathname.Set how to read a path; numbered 1 to 4.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
	public enum ADS_SETTYPE_ENUM
	{
		ADS_SETTYPE_FULL = 1,
		ADS_SETTYPE_PROVIDER = 2,
		ADS_SETTYPE_SERVER = 3,
		ADS_SETTYPE_DN = 4,

	}

}
