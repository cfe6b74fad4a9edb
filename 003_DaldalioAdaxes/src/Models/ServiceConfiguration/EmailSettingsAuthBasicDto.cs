/*
 * Basic e-mail authentication with a required user credential; TypeName is the JSON discriminator
 * value for this subtype.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	public class EmailSettingsAuthBasicDto : EmailSettingsAuthDto
	{
		public const string TypeName = "Basic";

		[Required]
		public UserCredentialDto Credential { get; set; }
	}
}
