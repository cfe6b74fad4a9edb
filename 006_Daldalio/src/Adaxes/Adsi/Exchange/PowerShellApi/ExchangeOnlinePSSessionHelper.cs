/*
 * Builds the PSCredential for an Exchange Online session. It acquires a token for the national
 * cloud's Exchange resource through the auth client and places the resulting authorization header,
 * as a secure string, in the credential's password slot. The user name is the account's own name
 * for username/password credentials. Otherwise it is "OAuthUser@" followed by the tenant's initial
 * domain or, failing that, the tenant id.
 */
using System.Globalization;
using System.Management.Automation;
using System.Security;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class ExchangeOnlinePSSessionHelper
	{
		private readonly ExchangeOnlinePSCommandExecutorParams parameters;
		private readonly IAzureADAuthClient authClient;

		public ExchangeOnlinePSSessionHelper(ExchangeOnlinePSCommandExecutorParams parameters, IAzureADAuthClient authClient)
		{
			this.parameters = parameters;
			this.authClient = authClient;
		}

		public PSCredential GetCredential()
		{
			var m365TenantCredential = parameters.Credential;
			if (m365TenantCredential is M365UsernamePwdTenantCredential userCredential)
			{
				// Username/password credentials are rebuilt with the same user and password but
				// with the ExchangeOnlinePSAppId from configuration. Other credential types are
				// passed to AcquireToken unchanged.
				m365TenantCredential = new M365UsernamePwdTenantCredential(userCredential.Username, userCredential.GetPassword(), M365ConfigurationSettings.Instance.ExchangeOnlinePSAppId);
			}

			var result = authClient.AcquireToken(parameters.NationalCloud.AuthUrl, m365TenantCredential, parameters.NationalCloud.ExchangeAuthResourceUrl, AzureADAuthOptions.None);

			var username = GetUsername();
			var authHeader = AdsiConvert.ConvertToSecureString(result.CreateAuthorizationHeader());

			return new PSCredential(username, authHeader);
		}

		/// <summary>
		/// The name is taken from the original parameters, not from the rebuilt credential, but
		/// both carry the same username.
		/// </summary>
		private string GetUsername()
		{
			var userCredential = parameters.Credential as M365UsernamePwdTenantCredential;
			if (userCredential != null)
			{
				return userCredential.Username;
			}

			string organizationName = this.GetOrganizationName();
			return "OAuthUser@" + organizationName;
		}

		private string GetOrganizationName()
		{
			if (!string.IsNullOrEmpty(parameters.TenantInitialDomain))
			{
				return parameters.TenantInitialDomain;
			}

			// The "D" format gives the hyphenated 36-character form without braces, for example
			// 00000000-0000-0000-0000-000000000000.
			return parameters.TenantId.ToString("D", CultureInfo.InvariantCulture);
		}
	}
}
