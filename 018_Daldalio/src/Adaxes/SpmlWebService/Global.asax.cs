/*
 * Calls Initializer.Init at the start of each request, sends a FatalErrorException from it to
 * Error.aspx, and then gives the request a new ExecutionContext. Before any handler runs,
 * unauthenticated requests are answered with 403 and ended. Initializer.Shutdown runs when the
 * application ends.
 */
using System;

using Daldalio.Adaxes.SpmlWebService.Common;

namespace Daldalio.Adaxes.SpmlWebService
{
	/// <summary>
	/// ASP.NET Application class.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		private const int forbiddenStatusCode = 403;

		protected void Application_BeginRequest(object sender, EventArgs e)
		{
			try
			{
				Initializer.Init();
			}
			catch (FatalErrorException ex)
			{
				// This check keeps a request already handled by the error page from being
				// transferred to it again.
				if (!(Context.Handler is Error))
				{
					Context.AddError(ex);
					Server.Transfer("~/Error.aspx");
				}
			}

			ExecutionContext.Current = new ExecutionContext();
		}

		protected void Application_End(object sender, EventArgs e)
		{
			Initializer.Shutdown();
		}

		protected void Application_PreRequestHandlerExecute(Object sender, EventArgs e)
		{
			if (!Context.User.Identity.IsAuthenticated)
			{
				SendForbidden(Context);
			}
		}

		private static void SendForbidden(System.Web.HttpContext context)
		{
			context.Response.Clear();
			context.Response.StatusCode = forbiddenStatusCode;
			context.Response.StatusDescription = "Forbidden";
			// Response.End stops processing, so the requested handler does not run.
			context.Response.End();
		}
	}
}
