/*
 * Serves SPML requests through the shared router as a reusable ASP.NET handler; any exception
 * becomes a 500 status whose description is the exception message.
 */
using System;
using System.Web;

namespace Daldalio.Spml2Library.Transport
{
	public class SpmlHttpHandler : IHttpHandler
	{
		#region IHttpHandler Members

		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			try
			{
				RpcRouter.Instance.ProcessRequest(context);
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.StatusDescription = ex.Message;
			}
		}

		public bool IsReusable
		{
			get { return true; }
		}

		#endregion
	}
}
