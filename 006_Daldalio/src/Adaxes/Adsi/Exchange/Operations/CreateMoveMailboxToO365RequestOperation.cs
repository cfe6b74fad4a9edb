using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Creates a mailbox move request to O365.
	/// No batching support: only adds a new mrs request.
	/// Does not wait for the completion of the operation (the migration is performed in background).
	/// </summary>
	internal class CreateMoveMailboxToO365RequestOperation : CreateRemoteMoveMailboxRequestOperation
	{
		public CreateMoveMailboxToO365RequestOperation(IAdmObject targetObject, string mrsProxyHostName,
			string targetDeliveryDomain, int badItemLimit, int largeItemLimit)
			: this(targetObject, mrsProxyHostName, targetDeliveryDomain, badItemLimit, largeItemLimit,
			ExchangeConfigurationCache.Instance.ExchangeConfiguration, O365TenantManager.Instance)
		{
		}

		public CreateMoveMailboxToO365RequestOperation(IAdmObject targetObject, string mrsProxyHostName,
			string targetDeliveryDomain, int badItemLimit, int largeItemLimit, ExchangeConfiguration exchangeConfiguration,
			IO365TenantManager o365TenantManager)
			: base(targetObject, mrsProxyHostName, targetDeliveryDomain, badItemLimit, largeItemLimit, 
			exchangeConfiguration, o365TenantManager)
		{
			// Only a mailbox already in Exchange Online is rejected. Other locations go on to the
			// move request.
			if (TargetObjectRecipientLocation == Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE)
			{
				throw new DirectoryComException(AdsiStrings.ErrorMailboxIsAlreadyInO365, Interop.ComHresult.FromWin32(8245));
			}
		}
	}
}
