namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// HRESULTs of COM and ADSI (winerror.h, adserr.h).
	/// </summary>
	public static class ADsiErrorConstants
	{
		public const int E_FAIL = unchecked( (int)0x80004005 );
		public const int E_ADS_PROPERTY_NOT_SET = unchecked( (int)0x80005005 );
	}
}
