/*
 * Deletes the directory object named by the request, once the host app's delete setting allows it;
 * the base operation resolves the object and calls ExecuteAsync.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class DeleteDirectoryObjectOperation(
	DeleteDirectoryObjectRequest request)
	: DirectoryRequestOperation<DeleteDirectoryObjectRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.Delete);
	}

	protected override Task<OperationResult> ExecuteAsync(
		IDirectoryObject obj)
	{
		// A null object is rejected before the delete is attempted; the task returned by
		// DeleteAsync is passed through unchanged.
		ArgumentNullException.ThrowIfNull(obj);
		return obj.DeleteAsync();
	}
}
