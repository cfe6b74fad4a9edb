/*
 * Resolves directory object references into DTOs, using the client's optional property and photo
 * selection to shape each result.
 */
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    /// <summary>
    /// Represents a request to resolve a directory objects by the directory object references.
    /// </summary>
    public class GetDirectoryObjectsByRefsRequest : IRequest<DirectoryObjectDto[]>
    {
        [Required]
        public DirectoryObjectReferenceDto[] References { get; set; }
        public DirectoryObjectFetchParametersClientData Select { get; set; }
    }

    /// <summary>
    /// Provides handling for the <see cref="GetDirectoryObjectsByRefsRequest"/> request.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectsByRefsRequest, DirectoryObjectDto[]>))]
    public class GetDirectoryObjectsByRefsRequestHandler
        : DirectoryObjectRequestHandlerBase, IRequestHandler<GetDirectoryObjectsByRefsRequest, DirectoryObjectDto[]>
    {
        private readonly IDirectoryObjectReferenceResolver objRefsResolver;

        public GetDirectoryObjectsByRefsRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IDirectoryObjectReferenceResolver objRefsResolver)
            : base(context)
        {
            this.objRefsResolver = objRefsResolver;
        }

        /// <summary>
        /// The resolver is synchronous, so the handler wraps its array in a completed task instead
        /// of awaiting anything.
        /// </summary>
        public Task<DirectoryObjectDto[]> Handle(GetDirectoryObjectsByRefsRequest request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);

            var createObjectParams = BuildCreateDirectoryObjectParameters(request.Select);
            // The array the resolver returns is passed back to the caller unchanged.
            var results = objRefsResolver.ResolveAll(request.References, createObjectParams);
            return Task.FromResult(results);
        }
    }
}
