/*
 * Exposes three password-reset endpoints under api/directoryObjects/ResetPassword: perform the
 * reset, send an SMS verification text, and read the account's current password options. Each
 * endpoint checks its input, enforces the reset-password restriction and loads the target object
 * before it acts. The reset takes an explicit encrypted password or resolves a template against
 * the object. It then reconciles the requested options with the account's current flags before it
 * builds a ResetPasswordOperation for the executor. The three flags are read from
 * adm-CanNotChangePassword, pwdLastSet and userAccountControl.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.WebPages;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	[RoutePrefix("api/directoryObjects/ResetPassword")]
	public class ResetPasswordController : DirectoryObjectOperationsController
	{
        private readonly ICryptoManager cryptoManager;

        private readonly IValueReferenceUtils valueReferenceUtils;

        public ResetPasswordController(IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor, IDirectoryOperationExecutor operationExecutor, ICryptoManager cryptoManager, IValueReferenceUtils valueReferenceUtils)
				: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            if (cryptoManager == null)
            {
                throw new ArgumentNullException("cryptoManager");
            }

            if (valueReferenceUtils == null)
            {
                throw new ArgumentNullException("valueReferenceUtils");
            }

            this.cryptoManager = cryptoManager;

            this.valueReferenceUtils = valueReferenceUtils;
        }

		[HttpPost]
		[Route("")]
		public async Task<OperationResult> ResetPassword(ResetPasswordRequest request)
		{
			EnsureThatNotNull(request, "resetPassword");
			EnsureOperationIsAllowed(ConfigurationRestrictor.ResetPassword);
			IDirectoryObject admTop = await GetDirectoryObjectAsync(request.DirectoryObject);
			string newPassword;
			// An explicit password takes priority; the template is used only when Password is
			// null.
			if (request.Password != null)
			{
				request.Password.Decrypt(cryptoManager);
				newPassword = request.Password.Value;
			}
			else
			{
				// The template is resolved in the context of the target object, and a null
				// resolution becomes an empty password.
				newPassword = (valueReferenceUtils.Resolve(request.PasswordTemplate, admTop) ?? "");
			}
			// This step can rewrite request.Options, so it must run before the operation is built
			// from those options.
			await EnsureResetPasswordOptionsValid(request.Options, admTop);
			ResetPasswordOperation operation = new ResetPasswordOperation(admTop, newPassword, request.Options, request.UnlockAccount);
			return await OperationExecutor.ExecuteOperationAsync(operation);
		}

		[Route("SendSms")]
		[HttpPost]
		public async Task<OperationResult> SendSmsVerificationCode(SendSmsRequest request)
		{
			EnsureThatNotNull(request, "request");
			// IsEmpty is true for both null and empty text. That check comes before the
			// restriction check, so an empty message gets a 400 whatever the restrictions are.
			if (request.Text.IsEmpty())
			{
				throw new WebApiException(Strings.ErrorSmsTextIsEmpty, HttpStatusCode.BadRequest);
			}
			EnsureOperationIsAllowed(ConfigurationRestrictor.ResetPassword);
			IDirectoryObject admTop = await GetDirectoryObjectAsync(request.DirectoryObject);
			SendSmsOperation operation = new SendSmsOperation(admTop, request.Text);
			return await OperationExecutor.ExecuteOperationAsync(operation);
		}

		[Route("Options")]
		[HttpGet]
		public async Task<ResetPasswordOptions> GetOptions(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, "key");
			EnsureOperationIsAllowed(ConfigurationRestrictor.ResetPassword);
			IDirectoryObject admObject = await GetDirectoryObjectAsync(directoryObject);
			DirectoryPropertyCollection properties = await admObject.GetPropertiesAsync(optionsRequiredProperties);
			bool passwordNeverExpires = IsPasswordNeverExpires(properties);
			// Must-change is reported only when the password can expire; with never-expires set,
			// it stays false whatever pwdLastSet holds.
			bool mustChangePasswordOnNextLogin = false;
			if (!passwordNeverExpires)
			{
				mustChangePasswordOnNextLogin = IsMustChangePasswordAtNextLogon(properties);
			}
			bool cannotChangePassword = IsCannotChangePassword(properties);
			return new ResetPasswordOptions(cannotChangePassword, mustChangePasswordOnNextLogin, passwordNeverExpires);
		}

		/// <summary>
		/// Rejects contradictory options and clears account flags that would clash with the
		/// requested ones. MustChangePassword true conflicts with an explicit CannotChangePassword
		/// or PasswordNeverExpires of true, which gives a 400. If either of those is left unset but
		/// is currently on for the account, it is set to false. Example: MustChangePassword=true,
		/// CannotChangePassword=null, and an account flag of true gives CannotChangePassword=false.
		/// MustChangePassword explicitly false needs no changes.
		/// </summary>
		private static async Task EnsureResetPasswordOptionsValid(ResetPasswordOptions options, IDirectoryObject admObject)
		{
			DirectoryPropertyCollection e = await admObject.GetPropertiesAsync(optionsRequiredProperties);
			if (options.MustChangePassword.HasValue)
			{
				if (options.MustChangePassword.Value)
				{
					if (options.CannotChangePassword.HasValue)
					{
						if (options.CannotChangePassword.Value)
						{
							throw new WebApiException(string.Format(null, Strings.ErrorOptionsAreMutuallyExclusive, "mustChangePassword", "cannotChangePassword"), HttpStatusCode.BadRequest);
						}
					}
					else if (IsCannotChangePassword(e))
					{
						options.CannotChangePassword = false;
					}
					if (options.PasswordNeverExpires.HasValue)
					{
						if (options.PasswordNeverExpires.Value)
						{
							throw new WebApiException(string.Format(null, Strings.ErrorOptionsAreMutuallyExclusive, "mustChangePassword", "passwordNeverExpires"), HttpStatusCode.BadRequest);
						}
					}
					else if (IsPasswordNeverExpires(e))
					{
						options.PasswordNeverExpires = false;
					}
				}
			}
			else
			{
				// With MustChangePassword unset, turning on cannot-change or never-expires clears
				// a must-change state the account currently has, by setting MustChangePassword to
				// false.
				if (options.CannotChangePassword.HasValue)
				{
					if (options.CannotChangePassword.Value && IsMustChangePasswordAtNextLogon(e))
					{
						options.MustChangePassword = false;
					}
				}
				if (options.PasswordNeverExpires.HasValue)
				{
					if (options.PasswordNeverExpires.Value && IsMustChangePasswordAtNextLogon(e))
					{
						options.MustChangePassword = false;
					}
				}
			}
		}

		/// <summary>
		/// Treats the account as "must change at next logon" only when pwdLastSet exists and its
		/// timestamp kind is FromBeginningOfTime; a missing value gives false.
		/// </summary>
		private static bool IsMustChangePasswordAtNextLogon(DirectoryPropertyCollection properties)
		{
			if (!properties.TryGetFirstValue("pwdLastSet", out object pwdLastSet))
			{
				return false;
			}
			TimestampDto pwdLastSetDto = (TimestampDto)pwdLastSet;
			return pwdLastSetDto.Kind == TimestampKind.FromBeginningOfTime;
		}

		private static bool IsPasswordNeverExpires(DirectoryPropertyCollection properties)
		{
			if (!properties.TryGetFirstValue("userAccountControl", out object userAccountControl))
			{
				return false;
			}
			int userAccountControlNumber = (int)userAccountControl;
			// Tests bit 0x10000 (65536). For example, 66048 (0x10200) has the bit and gives true,
			// while 512 gives false.
			return (userAccountControlNumber & 65536) != 0;
		}

		private static bool IsCannotChangePassword(DirectoryPropertyCollection properties)
		{
			if (!properties.TryGetFirstValue("adm-CanNotChangePassword", out object adm_CanNotChangePassword))
			{
				return false;
			}
			// The stored value is unboxed as a bool; a missing property was already mapped to
			// false above.
			return (bool)adm_CanNotChangePassword;
		}

		/// <summary>
		/// GetOptions and EnsureResetPasswordOptionsValid both read this shared property list, so
		/// the helper methods can find each attribute they test.
		/// </summary>
		private static readonly string[] optionsRequiredProperties = new string[]
		{
			"adm-CanNotChangePassword",
			"pwdLastSet",
			"userAccountControl"
		};
	}
}
