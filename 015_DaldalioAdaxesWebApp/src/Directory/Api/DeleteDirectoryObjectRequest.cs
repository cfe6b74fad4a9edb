using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api;

/// <summary>
/// Contains parameters for the <see cref="Mediator"/> request to
/// delete a directory object.
/// </summary>
public class DeleteDirectoryObjectRequest : DirectoryObjectRequestBase, IRequest<OperationResult>
{
}

/// <summary>
/// Handles requests to delete directory objects.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<DeleteDirectoryObjectRequest, OperationResult>))]
public class DeleteDirectoryObjectRequestHandler : AppDirectoryObjectRequestHandlerBase, IRequestHandler<DeleteDirectoryObjectRequest, OperationResult>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteDirectoryObjectRequestHandler"/> class.
    /// </summary>
    /// <param name="context">An object containing the services used by this class.</param>
    public DeleteDirectoryObjectRequestHandler(
        IDirectoryObjectRequestHandlerContext context)
        : base(context)
    {
    }

    /// <inheritdoc/>
    public async Task<OperationResult> Handle(DeleteDirectoryObjectRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);
        EnsureOperationIsAllowed(ConfigurationRestrictor.Delete);

        // Despite the name, this is the resolved directory object to delete; an unresolvable key
        // fails here before any operation runs.
        var deleteDirObjParams = await GetDirectoryObjectAsync(request.DirectoryObject);

        var deleteDirObjOperation = new Operations.DeleteDirectoryObjectOperation(deleteDirObjParams);
        // Deletion goes through the operation executor like creation, not directly against the
        // object.
        var operationResult = await Context.OperationExecutor.ExecuteOperationAsync(deleteDirObjOperation);

        return operationResult;
    }
}
