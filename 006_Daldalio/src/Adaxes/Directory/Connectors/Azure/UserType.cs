/*
 * Azure AD user kind, member or guest; Member is the default value 0.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal enum UserType
{
	Member,
	Guest
}
