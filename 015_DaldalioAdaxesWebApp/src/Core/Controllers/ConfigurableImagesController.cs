using System;
using System.Web.Mvc;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

namespace Daldalio.Adaxes.Web.App.Core.Controllers
{
	/// <summary>
	/// The controller handles requests according to configurable images (for example, an application logo).
	/// </summary>
	public class ConfigurableImagesController : Controller
	{
		private readonly IWebUIConfigurationProvider configurationProvider;
		private readonly IMimeParser mimeParser;

		public ConfigurableImagesController(IWebUIConfigurationProvider provider, IMimeParser mimeParser)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			if (mimeParser == null)
			{
				throw new ArgumentNullException("mimeParser");
			}

			this.configurationProvider = provider;
			this.mimeParser = mimeParser;
		}

		/// <summary>
		/// Returns a configurable logo.
		/// The URL of method is: /{configurationName}/logo.
		/// </summary>
		/// <returns><see cref="FileResult"/> with a configurable logo.</returns>
		[ActionName("Logo")]
		[ETagCache]
		[HttpGet]
		public ActionResult GetLogo(string configurationName)
		{
			// Disabled and unknown configurations both give 404, so the image requests do not show
			// which names exist.
			var configuration = this.configurationProvider.GetConfiguration(configurationName);
			if (configuration == null || !configuration.Enabled)
			{
				return HttpNotFound();
			}
			
			byte[] logoBytes = configuration.Logo.LogoBytes;
			// The MIME type is sniffed from the stored bytes, because the logo can be in any image
			// format.
			MimeTypeEnum mimeType = this.mimeParser.Detect(logoBytes);
			return File(logoBytes, MimeTypes.ConvertToString(mimeType));
		}

		/// <summary>
		/// Returns a configurable favicon.
		/// The URL of method is: /{configurationName}/favicon.ico.
		/// </summary>
		/// <returns><see cref="FileResult"/> with a configurable favicon.</returns>
		[ActionName("Favicon")]
		[ETagCache]
		[HttpGet]
		public ActionResult GetFavicon(string configurationName)
		{
			var configuration = this.configurationProvider.GetConfiguration(configurationName);
			if (configuration == null || !configuration.Enabled)
			{
				return HttpNotFound();
			}

			// The favicon is always served as image/x-icon, whatever the bytes hold. The home page
			// links here only when the bytes are non-empty.
			byte[] faviconBytes = configuration.Favicon.FaviconBytes;
			return File(faviconBytes, "image/x-icon");
		}
	}
}
