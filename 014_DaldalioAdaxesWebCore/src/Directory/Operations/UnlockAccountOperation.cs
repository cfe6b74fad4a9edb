/*
 * Unlocks a directory account once the host app's unlock setting allows it.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class UnlockAccountOperation(UnlockAccountRequest request)
	: DirectoryRequestOperation<UnlockAccountRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.UnlockAccount);
	}

	protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		// Writing 0 (an unspecified timestamp) to lockoutTime is how this unlocks the account;
		// ResetPasswordOperation does the same when UnlockAccount is set.
		var lockoutTime = new DirectoryPropertyModificationDto("lockoutTime",
			DirectoryValueType.Timestamp,
			[new TimestampDto(Daldalio.Adaxes.Models.Directory.TimestampKind.Unspecified)]);
		// The change is only staged here; it takes effect when SetInfoAsync commits it, and that
		// result is returned as is.
		obj.PutModifications(new List<DirectoryPropertyModificationDto>(1) { lockoutTime });

		return obj.SetInfoAsync();
	}
}
