/*
 * A view customization that also presets form fields with predefined directory values for named
 * properties.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation
{
	public class FormCustomizationDto : ViewCustomizationDto
	{
		public PredefinedFieldDto[] PredefinedFields { get; set; }
	}
}
