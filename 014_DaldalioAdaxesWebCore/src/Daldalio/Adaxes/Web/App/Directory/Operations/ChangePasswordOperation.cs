/*
 * Changes a directory user's password from the old and new passwords carried in the request. The
 * operation is gated by the host application's ChangePassword operations setting. A password
 * restriction failure from the ADSI layer is rewrapped as a Web Core password policy violation, so
 * callers get that exception type with the same message.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Password;
using Daldalio.Adaxes.Web.Core.Directory.Password.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Operations {
	/// <summary>
	/// Operation to change password.
	/// </summary>
	[ServiceRegistration]
	public class ChangePasswordOperation : DirectoryRequestOperation<ChangePasswordRequest> {
		private readonly ICryptoManager cryptoManager;

		/// <summary>
		/// ChangePasswordOperation constructor.
		/// </summary>
		/// <param name="request">Change password parameters.</param>
		/// <param name="cryptoManager">Crypto manager.</param>
		public ChangePasswordOperation(ChangePasswordRequest request, ICryptoManager cryptoManager)
			: base(request) {
			this.cryptoManager = cryptoManager;
		}

		/// <inheritdoc />
		protected override void EnsureOperationIsAllowed() {
			DirectoryRequestOperation<ChangePasswordRequest>.EnsureOperationIsAllowed(
				Context.HostAppOperationsSettings.ChangePassword
			);
		}

		/// <inheritdoc />
		protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj) {
			// A null object fails here, before any request data is read or sent to the directory.
			ArgumentNullException.ThrowIfNull(obj);

			var oldPassword = Request.OldPassword;
			var newPassword = Request.NewPassword;

			// The target object is viewed as a user, and the call receives the old password as
			// well as the new one.
			var result = await obj.As<Core.Directory.IDirectoryUser>().ChangePasswordAsync(oldPassword, newPassword)
				.ConfigureAwait(false);

			// convert interop exception to Web Core exception
			if (result.Exception != null && result.Exception is PasswordRestrictionException) {
				// Only the exception is replaced; the result type, inner messages and actual
				// object DN carry over unchanged, and the original message text is kept.
				result = new OperationResult(
					result.ResultType,
					new PasswordPolicyViolationException(result.Exception.Message),
					result.InnerMessages,
					result.ActualObjectDN
				);
			}

			return result;
		}
	}
}
