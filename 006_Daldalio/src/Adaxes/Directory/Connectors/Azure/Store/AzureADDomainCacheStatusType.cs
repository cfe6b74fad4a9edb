/*
 * Status of an Azure AD domain cache; Ready, being 0, is the default value.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store;

internal enum AzureADDomainCacheStatusType
{
	Ready,
	Initializing,
	Error
}
