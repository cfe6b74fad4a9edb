/*
 * Base for target-object actions that also need a location, which adds location selection settings
 * on top of the object selection.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public abstract class TargetObjectContainerActionDtoBase : TargetObjectActionDtoBase
	{
		public LocationSelectionDto LocationSelection { get; set; }
	}
}
