/*
 * Extends the update properties with the user principal name and display name used when creating a
 * user.
 */
using Microsoft.Graph;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Directory.Connectors.Azure;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	internal class CreateM365UserAccountProperties : UpdateM365UserAccountProperties
	{
		public string UserPrincipalName { get; set; }
		public string DisplayName { get; set; }
	}
}
