/*
 * String constants for the two target classes, User and Tenant, each equal to its member name.
 */
#nullable enable
namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal static class M365ServiceTargetClasses
{
    public const string User = "User";
    public const string Tenant = "Tenant";
}
