/*
 * Entra ID e-mail authentication with a required app credential and the national cloud to use;
 * TypeName is its JSON discriminator value.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class EmailSettingsAuthEntraIdDto : EmailSettingsAuthDto
	{
		public const string TypeName = "EntraId";

		[Required]
		public EntraAppCredentialDto Credential { get; set; }

		public EntraNationalCloud NationalCloud { get; set; }
	}
}
