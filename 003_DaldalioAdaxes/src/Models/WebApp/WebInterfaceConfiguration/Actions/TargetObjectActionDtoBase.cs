/*
 * Base for actions aimed at a directory object; it adds the settings for how that object is
 * selected.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public abstract class TargetObjectActionDtoBase : ActionDtoBase
	{
		public TargetObjectSelectionDto ObjectSelection { get; set; }
	}
}
