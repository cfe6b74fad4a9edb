/*
 * Sets a newly generated random password on a user account once the host app's reset-account
 * setting allows it.
 */
using System.Security.Cryptography;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class ResetAccountOperation(ResetAccountRequest request)
	: DirectoryRequestOperation<ResetAccountRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.ResetAccount);
	}

	protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(obj);

		var directoryUser = obj.As<IDirectoryUser>();
		// 24 random bytes encode to 32 Base64 characters, and the "$" makes 33. The password is
		// not returned to the caller.
		var newPassword = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)) + "$";
		return directoryUser.SetPasswordAsync(newPassword);
	}
}
