/*
 * Answers GET ping.txt, with or without a configuration-name segment, with a fixed plain-text
 * string and ignores the segment's value.
 */
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.App.Controllers
{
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
