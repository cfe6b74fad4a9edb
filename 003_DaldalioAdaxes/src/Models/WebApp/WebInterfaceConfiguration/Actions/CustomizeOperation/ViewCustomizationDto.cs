/*
 * A customized directory-object view with a flag for overriding defaults; the derived-type
 * attributes let JSON carry either this type or the form variant, tagged by class name.
 */
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation
{
	[JsonDerivedType(typeof(ViewCustomizationDto), "ViewCustomizationDto")]
	[JsonDerivedType(typeof(FormCustomizationDto), "FormCustomizationDto")]
	public class ViewCustomizationDto
	{
		public bool OverrideDefaults { get; set; }

		public DirectoryObjectViewDto CustomizedView { get; set; }
	}
}
