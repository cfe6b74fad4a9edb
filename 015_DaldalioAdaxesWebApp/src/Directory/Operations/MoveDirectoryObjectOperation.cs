/*
 * Moves movingObject into the container represented by the wrapped directory object. The wrapped
 * object is viewed as an IDirectoryContainer, and MoveHereAsync's result is returned directly. A
 * null object to move is rejected at construction.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class MoveDirectoryObjectOperation : DirectoryOperation
{
	private readonly IDirectoryObject movingObject;

	public MoveDirectoryObjectOperation(IDirectoryObject directoryObject, IDirectoryObject movingObject)
		: base(directoryObject)
	{
		if (movingObject == null)
		{
			throw new ArgumentNullException(nameof(movingObject));
		}

		this.movingObject = movingObject;
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		return DirectoryObject.As<IDirectoryContainer>().MoveHereAsync(movingObject);
	}
}
