/*
 * Describes a request to move a mailbox out of Exchange Online to a target database given by name.
 * The base class resolves the user's tenant and its Exchange Online organization, and this class
 * adds the database name and a location check.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	internal class CreateMoveMailboxFromM365RequestOperation : CreateRemoteMoveMailboxRequestOperation
	{
		private readonly string targetDatabaseName;

		public CreateMoveMailboxFromM365RequestOperation(IAdmObject targetObject, string mrsProxyHostName, string targetDeliveryDomain,
			string targetDatabaseName)
			: this(targetObject, mrsProxyHostName, targetDeliveryDomain, targetDatabaseName, ExchangeConfigurationCache.Instance.ExchangeConfiguration, M365TenantManager.Instance)
		{
		}

		/// <summary>
		/// Lets callers supply the configuration and tenant manager; the shorter constructor passes
		/// the shared singleton instances.
		/// </summary>
		public CreateMoveMailboxFromM365RequestOperation(IAdmObject targetObject, string mrsProxyHostName,
			string targetDeliveryDomain, string targetDatabaseName, ExchangeConfiguration exchangeConfiguration, IM365TenantManager tenantManager)
			: base(targetObject, mrsProxyHostName, targetDeliveryDomain, exchangeConfiguration, tenantManager)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(targetDatabaseName, "targetDatabase");
			this.targetDatabaseName = targetDatabaseName;
			// The recipient's own organization must be Exchange Online, since this request moves a
			// mailbox out of it.
			if (RecipientInfo.Organization.Location != ExchangeLocation.ExchangeOnline)
			{
				throw new DirectoryComException(AdsiStrings.ErrorMailboxIsNotInO365, ComHresult.FromWin32(0x00002035));
			}
		}

		public string TargetDatabaseName
		{
			get
			{
				return targetDatabaseName;
			}
		}
	}
}
