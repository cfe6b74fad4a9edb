/*
 * Abstract base for e-mail authentication settings; System.Text.Json uses a type discriminator to
 * read or write the Basic or EntraId subtype.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	[JsonPolymorphic]
	[JsonDerivedType(typeof(EmailSettingsAuthBasicDto), EmailSettingsAuthBasicDto.TypeName)]
	[JsonDerivedType(typeof(EmailSettingsAuthEntraIdDto), EmailSettingsAuthEntraIdDto.TypeName)]
	public abstract class EmailSettingsAuthDto
	{
	}
}
