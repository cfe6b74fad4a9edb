using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Directory.Api.UserAdvancedParams;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.App.Controllers.Directory
{
	/// <summary>
	/// Used to manage user advanced parameters.
	/// </summary>
	[AdmAuthorize]
	[RoutePrefix("api/directoryObjects/userAdvancedParameters")]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.SelfService)]
	public class UserAdvancedParametersController : MediatorApiController
	{
		/// <summary>
		/// Returns user advanced parameters for the specified user.
		/// </summary>
		/// <param name="directoryObject">The key of the user.</param>
		/// <returns>The user advanced parameters data.</returns>
		[HttpGet]
		public Task<UserAdvancedParameterSettings> GetUserAdvancedParameters(DirectoryObjectKey directoryObject)
		{
			// The mediator handler reads the settings for this user key; the controller only works
			// in SelfService configurations.
			var request = new GetUserAdvancedParamsRequest(directoryObject);
			return Mediator.Send(request);
		}

		/// <summary>
		/// Modifies the user advanced parameters for the specified user.
		/// </summary>
		/// <param name="request">The request data that includes user key and the parameters data for the user.</param>
		/// <returns>Returns the result of the operation execution.</returns>
		[HttpPut]
		public Task<OperationResult> SetUserAdvancedParameters(SetUserAdvancedParamsRequest request)
		{

			// The request body carries both the user key and the new settings, so it goes to the
			// mediator unchanged.
			return Mediator.Send(request);
		}
	}
}
