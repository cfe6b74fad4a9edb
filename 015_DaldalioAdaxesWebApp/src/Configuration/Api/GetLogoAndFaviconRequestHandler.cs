/*
 * Serves the logo and favicon bytes of a web-interface configuration that is looked up by name. A
 * configuration that is missing or disabled raises ItemNotFoundException. The logo's MIME type is
 * detected from its bytes. The favicon falls back to an icon embedded in the assembly when none is
 * configured, and is always labelled image/x-icon. Both responses go through ToFileResult, which
 * sets an ETag derived from the content.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.App.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Configuration.Api
{
	[ServiceRegistration(typeof(IRequestHandler<GetLogoRequest, FileResult>))]
	[ServiceRegistration(typeof(IRequestHandler<GetFaviconRequest, FileResult>))]
	public class GetLogoAndFaviconRequestHandler :
		IRequestHandler<GetLogoRequest, FileResult>,
		IRequestHandler<GetFaviconRequest, FileResult>
	{
		private readonly IWebUIConfigurationProvider configurationProvider;
		private readonly IMimeParser mimeParser;

		public GetLogoAndFaviconRequestHandler(
			IWebUIConfigurationProvider configurationProvider,
			IMimeParser mimeParser)
		{
			this.configurationProvider = configurationProvider;
			this.mimeParser = mimeParser;
		}

		public Task<FileResult> Handle(GetLogoRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			WebInterfaceConfigurationBase configuration = GetConfiguration(request.ConfigurationName);

			// The content type comes from sniffing the bytes, so the served type matches the
			// stored image whatever its format.
			byte[] fileBinary = configuration.Logo.LogoBytes;

			string fileFormat = MimeTypes.ConvertToString(
				this.mimeParser.Detect(fileBinary));

			return Task.FromResult(ToFileResult(fileBinary, fileFormat));
		}

		public async Task<FileResult> Handle(
			GetFaviconRequest request,
			CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			WebInterfaceConfigurationBase configuration = GetConfiguration(request.ConfigurationName);

			byte[] iconBytes = configuration.Favicon.FaviconBytes;
			// Both null and empty favicon bytes take the fallback. If the embedded resource is not
			// found, the request fails with ItemNotFoundException.
			if (iconBytes.IsNullOrEmpty())
			{
				// Return standard icon
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

				using Stream? stream = assembly.GetManifestResourceStream(
					$"{nameof(Daldalio)}.{nameof(Adaxes)}.{nameof(Web)}.{nameof(App)}.Resources.WebInterface.ico");

				if (stream == null)
				{
					throw new ItemNotFoundException();
				}

				// The buffer is sized from the resource stream's length.
				iconBytes = new byte[stream.Length];
				await stream.ReadAsync(iconBytes, cancellationToken);
			}

			// The same content type is sent for configured and embedded icons alike, whatever
			// their actual format.
			string fileFormat = "image/x-icon";

			return ToFileResult(iconBytes, fileFormat);
		}

		public WebInterfaceConfigurationBase GetConfiguration(string configurationName)
		{
			WebInterfaceConfigurationBase configuration =
				this.configurationProvider.GetConfiguration(configurationName, GetConfigurationOptions.None);

			// A disabled configuration is treated exactly like a missing one, so the client cannot
			// tell the two cases apart.
			if (configuration == null || !configuration.Enabled)
			{
				throw new ItemNotFoundException();
			}

			return configuration;
		}

		/// <summary>
		/// The ETag is the FNV-64 hash of the bytes, written as an invariant-culture decimal in
		/// quotes. Identical bytes therefore always give the same tag, which lets ASP.NET Core
		/// answer a matching If-None-Match request with 304.
		/// </summary>
		public static FileResult ToFileResult(byte[] fileBinary, string fileFormat)
		{
			var result = new FileContentResult(fileBinary, fileFormat)
			{
				EntityTag = new EntityTagHeaderValue(
					new StringSegment(
						$"\"{Fnv64.GetHash(fileBinary).ToString(System.Globalization.CultureInfo.InvariantCulture)}\"")),
			};

			return result;
		}
	}
}
