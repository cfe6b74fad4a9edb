/*
 * Action filter that stops a request before the action runs when model binding left errors. It
 * throws InvalidRequestException carrying the model state, which ErrorResultCreator maps to 400
 * with that state attached.
 */
using System;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Http
{
	public sealed class ValidateModelAttribute : ActionFilterAttribute
	{
		public override void OnActionExecuting(HttpActionContext actionContext)
		{
			if ((object)actionContext == null)
				throw new ArgumentNullException("actionContext");

			if (!actionContext.ModelState.IsValid)
			{
				throw new InvalidRequestException(
					Strings.InvalidRequestParameters,
					actionContext.ModelState);
			}
		}
	}
}
