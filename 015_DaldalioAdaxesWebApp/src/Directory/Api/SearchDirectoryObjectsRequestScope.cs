/*
 * Scope of a directory object search: all objects, or only TOTP-enrolled accounts.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Api;

public enum SearchDirectoryObjectsRequestScope
{
    All,
    TotpEnrolledAccounts
}
