/*
 * Changes a directory object's password through a Web API POST. The request is checked for null
 * and against the change-password restriction, and then the target object is loaded. The old and
 * new passwords are decrypted in place with the injected crypto manager and read back as plain
 * strings. They go into a ChangePasswordOperation, whose executor result is returned.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class ChangePasswordController : DirectoryObjectOperationsController
	{
		public ChangePasswordController(IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor, IDirectoryOperationExecutor operationExecutor, ICryptoManager cryptoManager)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{
			// The crypto manager is required because both passwords arrive encrypted and cannot be
			// used until decrypted.
			if (cryptoManager == null)
			{
				throw new ArgumentNullException("cryptoManager");
			}
			this.cryptoManager = cryptoManager;
		}

		[HttpPost]
		public async Task<OperationResult> ChangePassword(ChangePasswordRequest request)
		{
			EnsureThatNotNull(request, "request");
			EnsureOperationIsAllowed(ConfigurationRestrictor.ChangePassword);
			// The object is loaded before decryption, so a failed lookup stops the request without
			// touching the password payloads.
			IDirectoryObject admObject = await GetDirectoryObjectAsync(request.DirectoryObject);
			// Decrypt runs on the request's own password object, and Value is read only after that
			// call.
			request.OldPassword.Decrypt(cryptoManager);
			string oldPassword = request.OldPassword.Value;
			request.NewPassword.Decrypt(cryptoManager);
			string newPassword = request.NewPassword.Value;
			ChangePasswordOperation operation = new ChangePasswordOperation(admObject, oldPassword, newPassword);
			return await OperationExecutor.ExecuteOperationAsync(operation);
		}

		private readonly ICryptoManager cryptoManager;
	}
}
