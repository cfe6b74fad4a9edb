using System;
using System.Net;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Gives the credential that on-premises Exchange operations run with: the credential
	/// registered for the managed domain that holds the object (for an Exchange organization, the
	/// domain its configuration object stands in, that is the forest root domain).
	/// </summary>
	internal sealed class ExchangeOperationCredentialProvider : IExchangeOperationCredentialProvider
	{
		private static readonly ExchangeOperationCredentialProvider instance = new ExchangeOperationCredentialProvider();

		private ExchangeOperationCredentialProvider()
		{
		}

		public static ExchangeOperationCredentialProvider Instance
		{
			get { return instance; }
		}

		public NetworkCredential GetCredential(AdsPath path)
		{
			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}

			return GetDomainCredential(Utils.AdsiHelper.GetObjectDomain(path));
		}

		public NetworkCredential GetCredential(ExchangeOperation operation)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}

			return GetCredential(operation.ExchangeOrganization);
		}

		public NetworkCredential GetCredential(ExchangeOrganization exchangeOrganization)
		{
			if (exchangeOrganization == null)
			{
				throw new ArgumentNullException(nameof(exchangeOrganization));
			}

			return GetDomainCredential(Utils.AdsiHelper.GetObjectDomain(exchangeOrganization.DN));
		}

		private static NetworkCredential GetDomainCredential(string domainName)
		{
			return ((OnPremiseManagedDomain)ManagedDomainServices.GetManagedDomain(domainName)).NetworkCredential;
		}
	}
}
