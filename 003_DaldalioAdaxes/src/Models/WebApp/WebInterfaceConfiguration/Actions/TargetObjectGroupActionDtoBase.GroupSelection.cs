/*
 * Part of the partial group-action base that adds how the target group is selected, on top of the
 * inherited target-object selection.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public abstract partial class TargetObjectGroupActionDtoBase : TargetObjectActionDtoBase
	{
		public TargetGroupSelectionDto GroupSelection { get; set; }
	}
}
