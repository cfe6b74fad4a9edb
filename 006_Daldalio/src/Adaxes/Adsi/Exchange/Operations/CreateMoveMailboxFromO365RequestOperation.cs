/*
 * Builds a remote mailbox move request that pulls a mailbox out of Office 365. It takes everything
 * the remote-move base class takes, plus a target database name. The shorter constructor fills in
 * the cached Exchange configuration and the tenant manager singleton, and the longer one lets
 * callers supply both. Validation is done only in the longer constructor, after the base
 * constructor has run.
 */
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Creates a mailbox move request from O365.
	/// No batching support: only adds a new mrs request.
	/// Does not wait for the completion of the operation (the migration is performed in background).
	/// </summary>
	internal class CreateMoveMailboxFromO365RequestOperation : CreateRemoteMoveMailboxRequestOperation
	{
		private string targetDatabaseName;

		public CreateMoveMailboxFromO365RequestOperation(IAdmObject targetObject, string mrsProxyHostName,
			string targetDeliveryDomain, string targetDatabaseName, int badItemLimit, int largeItemLimit)
			:this(targetObject, mrsProxyHostName, targetDeliveryDomain, targetDatabaseName, badItemLimit, largeItemLimit,
			ExchangeConfigurationCache.Instance.ExchangeConfiguration, O365TenantManager.Instance)
		{
		}

		public CreateMoveMailboxFromO365RequestOperation(IAdmObject targetObject, string mrsProxyHostName,
			string targetDeliveryDomain, string targetDatabaseName, int badItemLimit, int largeItemLimit,
			ExchangeConfiguration exchangeConfiguration, IO365TenantManager tenantManager)
			: base(targetObject, mrsProxyHostName, targetDeliveryDomain, badItemLimit, largeItemLimit, 
			exchangeConfiguration, tenantManager)
		{
			// A null or empty database name fails here, before anything is stored.
			ExceptionHelper.ThrowIfNullOrEmpty(targetDatabaseName, "targetDatabase");
			this.targetDatabaseName = targetDatabaseName;

			// TargetObjectRecipientLocation comes from the base class, so this check works only
			// after base construction. A mailbox that is still on-premise cannot be moved from
			// O365, so construction fails with a COM exception.
			if (TargetObjectRecipientLocation == Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE)
			{
				throw new DirectoryComException(AdsiStrings.ErrorMailboxIsNotInO365, Interop.ComHresult.FromWin32(8245));
			}
		}

		public string TargetDatabaseName
		{
			get { return targetDatabaseName; }
		}
	}
}
