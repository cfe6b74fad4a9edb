/*
 * Handles a user's own password change as a brute-force protected operation. The action checks the
 * request and configuration, decrypts both passwords, builds the operation through the injected
 * factory and hands it to the executor. The executor may delay, demand a captcha or security
 * answer, and turns failures into a 403 WebApiException. On success the action returns the
 * operation's result with any temporary ticket, which the inherited result filter moves into a
 * header.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	public class SelfChangePasswordController : BruteForceProtectedController
	{
		/// <summary>
		/// Factory that takes the authentication parameters (username and old password), the
		/// brute-force parameters and the new password.
		/// </summary>
		private Func<
			AuthenticationParameters, 
			BruteForceProtectionParameters, 
			string,
			SelfChangePasswordOperation> operationCreator;

		private ExecutionContext executionContext;

		public SelfChangePasswordController(
			IBruteForceProtectedOperationExecutor operationExecutor,
			ICryptoManager cryptoManager,
			IResourceProvider resourceProvider,
			Func< 
				AuthenticationParameters, 
				BruteForceProtectionParameters,
				string, 
				SelfChangePasswordOperation> operationCreator,
			ExecutionContext executionContext)
			: base(operationExecutor, cryptoManager, resourceProvider)
		{
			if (operationCreator == null)
			{
				throw new ArgumentNullException("operationCreator");
			}

			if (executionContext == null)
			{
				throw new ArgumentNullException("executionContext");
			}

			this.operationCreator = operationCreator;
			this.executionContext = executionContext;
		}

		[HttpPost]
		public async Task<IHttpActionResult> ChangePassword(SelfChangePasswordParameters parameters)
		{
			// A missing body is rejected with 400 before any configuration or password work.
			if (parameters == null)
			{
				throw new WebApiException(
					string.Format(CultureInfo.CurrentCulture,
						ResourceProvider.GetString("Common.ValueCanNotBeNullTemplate_Srv"),
						"parameters"),
					HttpStatusCode.BadRequest);
			}

			EnsureUserAccessIsAllowed(executionContext.ActiveConfiguration);

			// When sign-in is always automatic, this operation is reported as not found (404).
			if (executionContext.ActiveConfiguration.SignInAutoLogonSettings.LogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGON_ALWAYS)
			{
				throw new WebApiException(Strings.ErrorOperationIsNotAvailable, HttpStatusCode.NotFound);
			}

			// An absent password becomes an empty string; a present one is decrypted in place with
			// the crypto manager before its Value is read.
			string oldPassword = string.Empty;
			if (parameters.OldPassword != null)
			{
				parameters.OldPassword.Decrypt(CryptoManager);
				oldPassword = parameters.OldPassword.Value;
			}

			string newPassword = string.Empty;
			if (parameters.NewPassword != null)
			{
				parameters.NewPassword.Decrypt(CryptoManager);
				newPassword = parameters.NewPassword.Value;
			}

			var authenticationParameters = new AuthenticationParameters(
				parameters.Username,
				oldPassword);

			// Null brute-force parameters are replaced by an empty set, because the operation's
			// constructor rejects null.
			var operation = operationCreator.Invoke(
				authenticationParameters,
				parameters.BruteForceProtectionParameters ?? new BruteForceProtectionParameters(null, null, null, false, null),
				newPassword);
			
			await OperationExecutor.Execute(operation);

			var result = new ProtectableOperationResult(
				operation.OperationResult,
				operation.TemporaryTicket);

			return Ok(result);
		}

		private void EnsureUserAccessIsAllowed(WebUIConfiguration config)
		{
			// check if specified user account is allowed to log in
			var typeSpecificConfig = config as WebUITypeConfiguration;
			if (typeSpecificConfig != null)
			{
				var userAccessControl = typeSpecificConfig.AccessControlForUsers;
				// Only a type-specific configuration is checked: an allow-list with no entries
				// lets nobody in, so the request is refused with 403.
				if (userAccessControl.AccessControlType == ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROL_LIST &&
					userAccessControl.AllowedSpecificItems.Count == 0)
				{
					throw new WebApiException(
						ResourceProvider.GetString("SignIn.LoginIsNotAllowed"),
						HttpStatusCode.Forbidden);
				}
			}
		}
	}
}
