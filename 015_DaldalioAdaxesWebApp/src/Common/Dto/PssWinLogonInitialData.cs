using Daldalio.Adaxes.Web.App.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Core.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.App.Common.Dto
{
	/// <summary>
	/// Everything the logon client needs at startup in one response: service, encryption key,
	/// configuration and locale.
	/// </summary>
	public class PssWinLogonInitialData
	{
		public AdaxesServiceDto AdaxesService { get; set; }

		public RsaPublicKeyDto EncryptPublicKey { get; set; }
		
		public BootstrapWebInterfaceConfigurationBaseDto Configuration { get; set; }

		public PssWinLogonClientLocaleInfoDto Locale { get; set; }
	}
}
