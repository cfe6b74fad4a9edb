using System.Net;
using Daldalio.Lorverio.Adsi.Exchange.Configuration;
using Daldalio.Lorverio.Adsi.Exchange.Operations;
using Daldalio.Lorverio.Directory.Connectors.OnPremise;

namespace Daldalio.Lorverio.Adsi.Exchange
{
    internal interface IExchangeOperationCredentialProvider : IOnPremiseObjectOperationCredentialProvider
	{
		/// <summary>
		/// Credentials can be chosen per operation or per organization.
		/// </summary>
		NetworkCredential GetCredential(ExchangeOperation operation);
		NetworkCredential GetCredential(ExchangeOrganization exchangeOrganization);
	}
}
