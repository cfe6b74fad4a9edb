/*
 * Answers a MediatR request for the top-level directory objects. The handler asks the top-level
 * provider for its browse list with no domain filter. It then converts each object to a DTO with
 * one shared parameter set, in the provider's order. The work is synchronous, so the result is
 * returned as an already completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects.Api {
	public class GetTopLevelDirectoryObjectsRequest : IRequest<DirectoryObjectDto[]> {
	}

	[ServiceRegistration(typeof(IRequestHandler<GetTopLevelDirectoryObjectsRequest, DirectoryObjectDto[]>))]
	public class GetTopLevelDirectoryObjectsRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<GetTopLevelDirectoryObjectsRequest, DirectoryObjectDto[]> {
		private readonly ITopLevelDirectoryObjectProvider objectProvider;
		private readonly CreateDirectoryObjectDtoParametersFactory createParamsFactory;

		public GetTopLevelDirectoryObjectsRequestHandler(
			IDirectoryObjectRequestHandlerContext context,
			ITopLevelDirectoryObjectProvider objectProvider,
			CreateDirectoryObjectDtoParametersFactory createParamsFactory)
			: base(context) {
			this.objectProvider = objectProvider;
			this.createParamsFactory = createParamsFactory;
			}

		public Task<DirectoryObjectDto[]> Handle(GetTopLevelDirectoryObjectsRequest request, CancellationToken cancellationToken) {
			ExceptionHelper.ThrowIfNull(request, "request");
		
	// A null domain list asks for every top-level object; the registered provider treats null as
	// "no domain restriction" and may serve it from its cache.
	var topLevelObjects = objectProvider.GetForBrowse(null);
		
		// One parameter object is built up front and reused for every element, so the factory runs
		// once per request rather than once per object.
		CreateDirectoryObjectDtoParameters createDtoParams = createParamsFactory(null, false);
			// The array is sized from the list's count, so an empty provider result yields an
			// empty array rather than null.
			DirectoryObjectDto[] dtos = new DirectoryObjectDto[topLevelObjects.Count];
			for (int i = 0; i < topLevelObjects.Count; i++) {
		var obj = topLevelObjects[i];
				dtos[i] = obj.ToDto(createDtoParams);
				}
			
			return Task.FromResult(dtos);
		}
	}
}
