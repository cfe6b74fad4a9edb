/*
 * Full type names of three exception types, held as strings so they can be compared with a thrown
 * exception's type name at run time.
 */
#nullable enable
namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal static class M365TypeNames
{
    public const string WindowsLiveException = "Microsoft.Online.Administration.Automation.WindowsLiveException";
    public const string ApiException = "Microsoft.Open.AzureAD16.Client.ApiException";
    public const string AadAuthenticationFailedException = "Microsoft.Open.Azure.AD.CommonLibrary.AadAuthenticationFailedException";
}
