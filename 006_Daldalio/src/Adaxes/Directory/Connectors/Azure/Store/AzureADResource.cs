/*
 * Names the two Azure AD resource kinds handled: users and groups.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store;

internal enum AzureADResource
{
	Users,
	Groups
}
