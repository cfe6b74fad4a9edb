/*
 * Dial-in access: decided by remote access policy, allowed, or denied.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public enum DialInRemoteAccessQualifier
    {
        ThroughRemoteAccessPolicy,
        AllowAccess,
        DenyAccess,
    }
}
