/*
 * Deletes the wrapped directory object; the OperationResult from DeleteAsync is returned as is, so
 * failures surface through it.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class DeleteDirectoryObjectOperation : DirectoryOperation
{
	public DeleteDirectoryObjectOperation(IDirectoryObject directoryObject) : base(directoryObject) {}

	public override Task<OperationResult> ExecuteAsync()
	{
		return DirectoryObject.DeleteAsync();
	}
}
