
/*
 * Enumerates Autodiscover outcome codes, from NoError and redirects to failure kinds, numbered
 * positionally from zero.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Ews
{
	public enum AutodiscoverErrorCode
	{
		NoError,
		RedirectAddress,
		RedirectUrl,
		InvalidUser,
		InvalidRequest,
		InvalidSetting,
		SettingIsNotAvailable,
		ServerBusy,
		InvalidDomain,
		NotFederated,
		InternalServerError
	}
}
