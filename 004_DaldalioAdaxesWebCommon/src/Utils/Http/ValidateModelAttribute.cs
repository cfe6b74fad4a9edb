/*
 * Action filter that stops any Web API action whose bound model failed validation by throwing a
 * WebApiException with status 400 and the model state as its additional data, which
 * WebApiExceptionFilterAttribute copies into the error response.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Utils.Http
{
    public class ValidateModelAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext context)
        {
            if (!context.ModelState.IsValid)
            {
                throw new WebApiException(
                    Strings.InvalidRequestParameters, HttpStatusCode.BadRequest, null, context.ModelState);
            }
        }
    }
}
