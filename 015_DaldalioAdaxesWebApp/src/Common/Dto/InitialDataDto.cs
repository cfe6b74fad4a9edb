/*
 * Initial data for a client: the Adaxes service, an RSA public key for encryption, and the locale
 * and configuration hashes.
 */
using Daldalio.Adaxes.Web.Core.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.App.Common.Dto
{
	public class InitialDataDto
	{
		public AdaxesServiceDto AdaxesService { get; set; }

		public RsaPublicKeyDto EncryptPublicKey { get; set; }
		
		public string LocaleHash { get; set; }

		public string ConfigurationHash { get; set; }
	}
}
