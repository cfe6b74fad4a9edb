namespace Daldalio.Adaxes.Web.Common.Utils.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Net;
	using System.Web.Http;

	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Common.Utils.Http;
	using Daldalio.Adaxes.Web.Common.Utils.Localization;

	/// <summary>
	/// A controller that handles requests to localization resources
	/// </summary>
	public class I18nController : ApiController
	{
		private IResourceProvider resourceProvider;


		/// <summary>
		/// Initializes a new instance of the <see cref="I18nController"/> class.
		/// </summary>
		/// <param name="resourceProvider">
		/// Provider for localization resources
		/// </param>
		/// <exception cref ="ArgumentNullException">
		/// <paramref name="resourceProvider"/> is <see langword="null"/>.
		/// </exception>
		public I18nController(IResourceProvider resourceProvider)
		{
			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}

			this.resourceProvider = resourceProvider;
		}


		/// <summary>
		/// Returns information about supported languages
		/// </summary>
		/// <returns>
		/// Supported languages info
		/// </returns>
		[HttpGet]
		public LanguageInfo[] Languages()
		{
			return this.resourceProvider.GetAvailableLanguages();
		}


		/// <summary>
		/// Returns strings resources for the language requested
		/// </summary>
		/// <param name="language">
		/// Language, e.g. "RUS", "ukr-UA"       
		/// </param>
		/// <returns>
		/// List of strings
		/// </returns>
		[HttpGet]
		public IDictionary<string, string> Strings(string language)
		{
			return this.resourceProvider.GetClientStrings(language);
		}


		/// <summary>
		/// Returns date and time formatting information for the specified culture.
		/// </summary>
		/// <param name="cultureName">
		/// Culture name, e.g. en-US
		/// </param>
		/// <returns>
		/// A class containing formatting information for the date and time.
		/// </returns>
		[HttpGet]
		public ClientLocaleInfo LocaleInfo(string cultureName)
		{
			// A null or empty name is rejected before culture lookup.
			ExceptionHelper.ThrowIfNullOrEmpty(cultureName, "cultureName");

			CultureInfo ci;
			try
			{
				// CreateSpecificCulture maps a neutral name to a specific culture, for example
				// "en" gives "en-US".
				ci = CultureInfo.CreateSpecificCulture(cultureName);
				// A culture that exists in .NET but has no portal language is treated as not
				// found, so the client receives 404 instead of formats for a language it cannot
				// show.
				if (!this.resourceProvider.IsLanguageForCultureAvailable(ci))
				{
					// ignore returning default cultureInfo (like CreateSpecificCulture(".default") does)
					throw new CultureNotFoundException();
				}
			}
			catch (CultureNotFoundException ex)
			{
				throw new WebApiException(ex.Message, HttpStatusCode.NotFound);
			}

			return new ClientLocaleInfo(ci);
		}
	}
}
