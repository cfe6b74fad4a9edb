using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Base class for cross-premises moves. ExchangeOrganization is always the tenant's Exchange
	/// Online organization, whichever way the move goes.
	/// </summary>
	internal abstract class CreateRemoteMoveMailboxRequestOperation : MailboxOperation
	{
		private readonly ExchangeOrganization exchangeOrganization;
		private readonly string mrsProxyHostName;
		private readonly string targetDeliveryDomain;

		protected CreateRemoteMoveMailboxRequestOperation(IAdmObject targetObject, string mrsProxyHostName, string targetDeliveryDomain,
			ExchangeConfiguration exchangeConfiguration, IM365TenantManager tenantManager)
			: base(targetObject)
		{
			// Both strings are checked before any tenant lookup, so bad input fails without
			// touching the tenant manager.
			ExceptionHelper.ThrowIfNullOrEmpty(mrsProxyHostName, "mrsProxyHostName");
			ExceptionHelper.ThrowIfNullOrEmpty(targetDeliveryDomain, "targetDeliveryDomain");
			if (exchangeConfiguration == null)
			{
				throw new ArgumentNullException("exchangeConfiguration");
			}
			if (tenantManager == null)
			{
				throw new ArgumentNullException("tenantManager");
			}

			this.mrsProxyHostName = mrsProxyHostName;
			this.targetDeliveryDomain = targetDeliveryDomain;

			// The tenant is looked up from the target user. Without an associated tenant there is
			// no cloud side for the move.
			M365Tenant? tenant = tenantManager.GetAssociatedTenant(targetObject);
			if (tenant == null)
			{
				throw new DirectoryComException(Microsoft365Strings.ErrorNoTenantAssociatedWithUser, ComHresult.FromWin32(0x00002035));
			}

			ExchangeOnlineOrganization exchangeOnlineOrganization;
			if (!exchangeConfiguration.Queries.TryGetM365Organization(tenant, out exchangeOnlineOrganization))
			{
				throw new DirectoryComException(
					string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorO365ExchangeOrganizationNotFoundTemplate, tenant.Name),
					ComHresult.FromWin32(0x00002035));
			}

			// This replaces the organization the base class would report, so callers work against
			// the cloud organization.
			exchangeOrganization = exchangeOnlineOrganization;
		}

		/// <summary>
		/// Exchange organization to which target object belongs
		/// </summary>
		public override ExchangeOrganization ExchangeOrganization
		{
			get
			{
				return exchangeOrganization;
			}
		}

		public override string ToString()
		{
			return string.Format(
				CultureInfo.CurrentCulture,
				ActionNameTemplates.ExchangeMoveMailboxPresentCapitalizedTemplate,
				BuildTargetObjectDisplayName());
		}

		/// <summary>
		/// Hostname of the remote move service to connect to (must not
		/// include protocol, port, HTTP verb, etc.).
		/// </summary>
		public string MrsProxyHostName
		{
			get
			{
				return mrsProxyHostName;
			}
		}

		/// <summary>
		/// Downstream delivery domain for the remote mailbox. This must be an
		/// SMTP domain accepted by Exchange Online (a valid accepted domain
		/// configured in the Exchange Online organization).
		/// </summary>
		public string TargetDeliveryDomain
		{
			get
			{
				return targetDeliveryDomain;
			}
		}
	}
}
