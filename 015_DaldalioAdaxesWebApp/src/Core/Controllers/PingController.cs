/*
 * Answers ping.txt, at the site root or under a configuration name, with a fixed plain-text string
 * that ignores the name; ErrorModel just holds a title and an exception for read-only access.
 */
using System.Web.Mvc;

namespace Daldalio.Adaxes.Web.App.Core.Controllers
{
	public class ErrorModel
	{
		private readonly string title;
		private readonly System.Exception exception;

		public ErrorModel(string title, System.Exception exception)
		{
			this.title = title;
			this.exception = exception;
		}

		public string Title
		{
			get
			{
				return this.title;
			}
		}

		public System.Exception Exception
		{
			get
			{
				return this.exception;
			}
		}
	}

	public class PingController : Controller
	{
		[Route("ping.txt")]
		[Route("{configurationName}/ping.txt")]
		[HttpGet]
		public ActionResult Index(string configurationName)
		{
			return Content("7f404533-82cc-4513-946c-cd7521031196", "text/plain");
		}
	}
}
