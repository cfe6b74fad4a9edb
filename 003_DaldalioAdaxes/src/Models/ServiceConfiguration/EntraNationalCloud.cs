/*
 * Entra cloud selection: Default is 0, and the other clouds follow as 1 to 4.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public enum EntraNationalCloud // ADM_AZURENATIONALCLOUD_ENUM
	{
		Default = 0,
		Germany,
		USGovernmentGccHigh,
		USGovernmentDod,
		China,
	}
}
