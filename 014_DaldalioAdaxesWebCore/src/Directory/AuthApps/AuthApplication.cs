/*
 * Lists the supported authenticator apps. The values are implicit, so Google is 0 and the default,
 * and inserting a member shifts the numbers of those after it.
 */
using System.Diagnostics.CodeAnalysis;
namespace Daldalio.Adaxes.Web.Core.Directory.AuthApps
{
 [SuppressMessage("Microsoft.Naming", "CA1712:DoNotPrefixEnumValuesWithTypeName")]
 public enum AuthApplication
    {
        Google,
        Authy,
        Microsoft,
        Okta,
        OneLogin,
        Duo,
        Auth0
    }
}
