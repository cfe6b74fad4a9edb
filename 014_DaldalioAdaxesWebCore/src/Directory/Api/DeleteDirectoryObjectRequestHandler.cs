/*
 * Passes a delete-object request received through MediatR unchanged to the context's operation
 * executor, paired with DeleteDirectoryObjectOperation, and returns the executor's result. The
 * cancellation token is not used.
 */
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Defines a request handler for deleting directory object requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<DeleteDirectoryObjectRequest, OperationResult>))]
	public class DeleteDirectoryObjectRequestHandler(IDirectoryObjectRequestHandlerContext context)
		: DirectoryObjectRequestHandlerBase(context), IRequestHandler<DeleteDirectoryObjectRequest, OperationResult>
	{
		/// <inheritdoc />
		public async Task<OperationResult> Handle(DeleteDirectoryObjectRequest request, CancellationToken cancellationToken)
		{
			// The request is passed on without local checks, and this handler returns whatever
			// OperationResult the executor produces.
			return await this.Context.OperationExecutor.ExecuteOperationAsync<DeleteDirectoryObjectRequest, DeleteDirectoryObjectOperation>(request);
		}
	}
}
