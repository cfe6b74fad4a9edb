using System;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
	/// <summary>
	/// Custom http handler for send exported file to browser.
	/// </summary>
	public class FileSenderHandler : IHttpHandler
	{
		/// <summary>When implemented by a class, gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler"></see> instance.</summary>
		/// <returns>true if the <see cref="T:System.Web.IHttpHandler"></see> instance is reusable; otherwise, false.</returns>
		public bool IsReusable
		{
			// The handler keeps no state of its own, so one instance can serve many requests.
			get { return true; }
		}

		/// <summary>
		/// Processes the request.
		/// </summary>
		/// <param name="context">The HTTP context.</param>
		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			try
			{
				ExportObjects(context);
			}
			catch (FatalErrorException ex)
			{
				context.AddError(ex);
				context.Server.Transfer("~/Error.aspx");
			}
		}

		/// <summary>
		/// Exports the objects.
		/// </summary>
		/// <param name="context">The context.</param>
		private static void ExportObjects(HttpContext context)
		{
			string fileKey = context.Request["key"];
			if (string.IsNullOrEmpty(fileKey))
				throw new FatalErrorException();

			// A missing or expired key yields null and is treated as a fatal error.
			FileInfo fileInfo = (FileInfo)context.Cache.Get(fileKey);
			if (fileInfo == null)
				throw new FatalErrorException();

			// The cache entry is removed before sending, so each key serves its file only once and
			// a repeated request fails with the error page.
			context.Cache.Remove(fileKey);

			FileSender sender = new FileSender(HttpContextImpl.GetCurrent(context));
			sender.Send(fileInfo);
		}
	}
}
