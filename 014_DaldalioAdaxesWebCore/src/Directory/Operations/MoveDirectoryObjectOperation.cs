/*
 * Moves a directory object into a target container once the host app's move setting allows it.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class MoveDirectoryObjectOperation(MoveObjectRequest request)
	: DirectoryRequestOperation<MoveObjectRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.Move);
	}

	/// <summary>
	/// The operation's own object is the destination container, not the object being moved.
	/// </summary>
	protected override Task<IDirectoryObject> GetOperationObjectAsync()
	{
		return GetDirectoryObjectAsync(Request.TargetContainer);
	}

	protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		// The object to move is resolved separately from the request, and the container then pulls
		// it in with MoveHereAsync.
		var directoryObject = await GetDirectoryObjectAsync(Request.DirectoryObject);
		return await obj.As<IDirectoryContainer>().MoveHereAsync(directoryObject);
	}
}
