/*
 * Holds the full type names, as string constants, of exception types from the Microsoft Online and
 * Azure AD client libraries.
 */
namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal static class O365TypeNames
	{
		public const string WindowsLiveException = "Microsoft.Online.Administration.Automation.WindowsLiveException";
		public const string ApiException = "Microsoft.Open.AzureAD16.Client.ApiException";
		public const string AadAuthenticationFailedException = "Microsoft.Open.Azure.AD.CommonLibrary.AadAuthenticationFailedException";
	}
}
