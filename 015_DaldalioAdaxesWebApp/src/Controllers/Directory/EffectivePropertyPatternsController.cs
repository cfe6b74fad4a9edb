/*
 * Exposes two GET endpoints under api/directoryObjects/effectivePropertyPatterns that validate
 * their arguments and pass a request to the mediator. Each returns the handler's dictionary of
 * property names to effective pattern items: one for the object itself, the other for a child
 * object type under it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.App.Controllers.Directory
{
	/// <summary>
	/// Authorization and the configuration-type filter naming SelfService apply to both actions.
	/// </summary>
	[AdmAuthorize]
	[RoutePrefix("api/directoryObjects/effectivePropertyPatterns")]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.SelfService)]
	public class EffectivePropertyPatternsController : MediatorApiController
	{
		[HttpGet]
		[Route("")]
		public Task<IDictionary<string, EffectivePropertyPatternItemDto>> GetForSelf(DirectoryObjectKey directoryObject)
		{
			if (directoryObject == null)
			{
				throw new System.ArgumentNullException(nameof(directoryObject));
			}
			var request = new GetEffectivePropertyPatternsRequest(directoryObject);
			// The mediator's task is returned without awaiting, so handler exceptions surface
			// through that task.
			return Mediator.Send(request);
		}

		[HttpGet]
		[Route("")]
		public Task<IDictionary<string, EffectivePropertyPatternItemDto>> GetForChild(DirectoryObjectKey directoryObject, string childObjectType)
		{
			if (directoryObject == null)
			{
				throw new System.ArgumentNullException(nameof(directoryObject));
			}
			if (childObjectType == null)
			{
				throw new System.ArgumentNullException(nameof(childObjectType));
			}
			var request = new GetEffectivePropertyPatternsForChildRequest()
			{
				DirectoryObject = directoryObject,
				ChildObjectType = childObjectType
			};
			return Mediator.Send(request);
		}
	}
}
