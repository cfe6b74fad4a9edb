/*
 * Restores the object identified by objectToRestore into the container represented by the wrapped
 * directory object, under newName. newName may be null and is passed through as is; only
 * objectToRestore is null-checked. RestoreHereAsync's result is returned directly.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class RestoreHereOperation : DirectoryOperation
{
	private readonly DirectoryObjectKey objectToRestore;
	private readonly string newName;

	public RestoreHereOperation(IDirectoryObject directoryObject, DirectoryObjectKey objectToRestore, string newName)
		: base(directoryObject)
	{
		this.objectToRestore = objectToRestore ?? throw new ArgumentNullException(nameof(objectToRestore));
		this.newName = newName;
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		return DirectoryObject.As<IDirectoryContainer>().RestoreHereAsync(objectToRestore, newName);
	}
}
