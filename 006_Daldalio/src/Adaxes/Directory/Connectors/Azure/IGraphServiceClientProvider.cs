/*
 * Supplies Microsoft Graph beta clients, built either from explicit connection info or by domain
 * name, and can reset the client held for a domain.
 */
using Azure.Core;
using Microsoft.Graph.Beta;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal interface IGraphServiceClientProvider
{
	GraphServiceClient CreateNew(AzureADDomainConnectionInfo connectionInfo);
	GraphServiceClient GetForDomain(string domainName);
	GraphServiceClient CreateNewForDomain(string domainName);
	void ResetForDomain(string domainName);
}
