/*
 * Describes a request to move an on-premises mailbox into Exchange Online, relying on the base
 * class for tenant and organization lookup.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	internal class CreateMoveMailboxToM365RequestOperation : CreateRemoteMoveMailboxRequestOperation
	{
		/// <summary>
		/// Uses the shared configuration cache and tenant manager.
		/// </summary>
		public CreateMoveMailboxToM365RequestOperation(IAdmObject targetObject,
			string mrsProxyHostName, string targetDeliveryDomain)
			: this(targetObject, mrsProxyHostName, targetDeliveryDomain, ExchangeConfigurationCache.Instance.ExchangeConfiguration, M365TenantManager.Instance)
		{
		}

		public CreateMoveMailboxToM365RequestOperation(IAdmObject targetObject,
			string mrsProxyHostName, string targetDeliveryDomain, ExchangeConfiguration exchangeConfiguration, IM365TenantManager m365TenantManager)
			: base(targetObject, mrsProxyHostName, targetDeliveryDomain, exchangeConfiguration, m365TenantManager)
		{
			// A mailbox already in Exchange Online cannot be moved there again, so this throws.
			if (RecipientInfo.Organization.Location == ExchangeLocation.ExchangeOnline)
			{
				throw new DirectoryComException(AdsiStrings.ErrorMailboxIsAlreadyInO365, ComHresult.FromWin32(0x00002035));
			}

		}
	}
}
