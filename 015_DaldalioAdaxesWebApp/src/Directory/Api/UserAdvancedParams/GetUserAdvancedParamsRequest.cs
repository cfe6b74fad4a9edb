/*
 * Reads a user's advanced parameter settings through MediatR: the empty request carries only the
 * object key from its base, and the registered handler checks the restriction, loads the object as
 * a user and returns its settings.
 */
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api.UserAdvancedParams
{
	public class GetUserAdvancedParamsRequest : DirectoryObjectRequestBase,
		IRequest<UserAdvancedParameterSettings>
	{}

	[ServiceRegistration(typeof(IRequestHandler<GetUserAdvancedParamsRequest, UserAdvancedParameterSettings>))]
	public class GetUserAdvancedParamsRequestHandler : AppDirectoryObjectRequestHandlerBase,
		IRequestHandler<GetUserAdvancedParamsRequest, UserAdvancedParameterSettings>
	{
		public GetUserAdvancedParamsRequestHandler(IDirectoryObjectRequestHandlerContext context)
			: base(context)
		{ }

		public async Task<UserAdvancedParameterSettings> Handle(GetUserAdvancedParamsRequest request,
			CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new System.ArgumentNullException(nameof(request));
			}

			// Reading is gated by the same restriction that governs modifying these parameters,
			// and this check runs before any directory lookup.
			EnsureOperationIsAllowed(ConfigurationRestrictor.ModifyUserAdvancedParams);

			IDirectoryUser admUser = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
			// The settings call is synchronous; Task.FromResult only wraps its value for the
			// await.
			UserAdvancedParameterSettings result = await Task.FromResult(admUser.GetUserAdvancedParameters());
			return result;
		}
	}
}
