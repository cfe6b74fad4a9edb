/*
 * Returns the network credential to use for an on-premises object path.
 */
using System.Net;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;

internal interface IOnPremiseObjectOperationCredentialProvider
{
	NetworkCredential GetCredential(AdsPath path);
}
