using System.Net.Http;
using System.Web.Http.Filters;

using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Http
{
	/// <summary>
	/// Modifies an HTTP response message if its content holds an 
	/// instance of the <see cref="ProtectableOperationResult"/> type.
	/// </summary>
	public class ProtectableOperationResultFilterAttribute : ActionFilterAttribute
	{
		/// <summary>
		/// Occurs after the controller action is invoked.
		/// </summary>
		/// <param name="actionExecutedContext">
		/// The action executed context.
		/// </param>
		public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
		{
			// Without a response there is nothing to rewrite, so the base filter runs with the
			// context untouched.
			if (actionExecutedContext.Response != null)
			{
				ObjectContent objectContent = actionExecutedContext.Response.Content as ObjectContent;
				// Only responses whose object content is a ProtectableOperationResult are
				// rewritten; any other content passes through unchanged.
				var operationResult = objectContent != null ? objectContent.Value as ProtectableOperationResult : null;

				if (operationResult != null)
				{
					// replacing of the response's content...
					actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(
						actionExecutedContext.Response.StatusCode,
						operationResult.OperationResult);

					// and adding an additional header containing a temporary ticket
					if (operationResult.TemporaryTicket != null)
					{
						// The ticket travels in a header, so the rewritten body holds only the
						// unwrapped operation result.
						actionExecutedContext.Response.Headers.Add(
							"Adm-Brute-Force-Protection-Temporary-Ticket",
							operationResult.TemporaryTicket);
					}
				}
			}

			base.OnActionExecuted(actionExecutedContext);
		}
	}
}
