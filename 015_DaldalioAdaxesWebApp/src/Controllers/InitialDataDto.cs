using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.Web.App.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Core.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;


namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Represents initial WebUI data.
	/// </summary>
	public class InitialDataDto
	{
		/// <summary>
		/// WebUI service configuration
		/// </summary>
		public AdaxesServiceDto? AdaxesService { get; set; }

		/// <summary>
		/// General WebUI configuration.
		/// </summary>
		public BootstrapWebInterfaceConfigurationBaseDto? Configuration { get; set; }

		/// <summary>
		/// Public key used for encryption.
		/// </summary>
		public RsaPublicKeyDto? EncryptPublicKey { get; set; }

		/// <summary>
		/// Gets Adaxes WebUI message locale.
		/// </summary>
		public ClientLocaleInfo? Locale { get; set; }
	}
}
