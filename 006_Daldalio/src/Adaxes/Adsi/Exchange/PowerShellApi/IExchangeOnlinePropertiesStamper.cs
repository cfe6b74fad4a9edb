/*
 * Declares stamping Exchange Online properties onto a directory object for its tenant; the option
 * flags default to None, and ThrowException is the only non-zero bit.
 */
using Daldalio.Adaxes.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	[System.Flags]
	internal enum StampExchangeOnlinePropertiesOptions
	{
		None = 0,
		ThrowException = 1
	}

	internal interface IExchangeOnlinePropertiesStamper
	{
		void StampProperties(IAdmObject targetObject, M365Tenant associatedTenant,
			StampExchangeOnlinePropertiesOptions options = StampExchangeOnlinePropertiesOptions.None);
	}
}
