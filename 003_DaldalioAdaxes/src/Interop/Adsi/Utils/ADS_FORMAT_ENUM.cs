namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
	/// <summary>
	/// Formats IADsPathname.Retrieve returns; the numbers are those of the native ADS_FORMAT_ENUM.
	/// </summary>
	public enum ADS_FORMAT_ENUM
	{
		ADS_FORMAT_WINDOWS = 1,
		ADS_FORMAT_WINDOWS_NO_SERVER = 2,
		ADS_FORMAT_WINDOWS_DN = 3,
		ADS_FORMAT_WINDOWS_PARENT = 4,
		ADS_FORMAT_X500 = 5,
		ADS_FORMAT_X500_NO_SERVER = 6,
		ADS_FORMAT_X500_DN = 7,
		ADS_FORMAT_X500_PARENT = 8,
		ADS_FORMAT_SERVER = 9,
		ADS_FORMAT_PROVIDER = 10,
		ADS_FORMAT_LEAF = 11,
	}
}
