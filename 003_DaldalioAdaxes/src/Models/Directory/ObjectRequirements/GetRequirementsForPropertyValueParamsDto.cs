/*
 * Optional parameter carrying an Entra ID group type; null means none is given.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Models.Directory.ObjectRequirements
{
	public class GetRequirementsForPropertyValueParamsDto
	{
		public AzureADGroupType? EntraIdGroupType { get; set; }
	}
}
