/*
 * Declares an Exchange credential source that extends the on-premise one and returns network
 * credentials for either an Exchange operation or an Exchange organization.
 */
using System.Net;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface IExchangeOperationCredentialProvider : IOnPremiseObjectOperationCredentialProvider
	{
		NetworkCredential GetCredential(ExchangeOperation operation);
		NetworkCredential GetCredential(ExchangeOrganization exchangeOrganization);
	}
}
