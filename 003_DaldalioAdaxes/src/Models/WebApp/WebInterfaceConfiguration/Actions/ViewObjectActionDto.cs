/*
 * An action that views a target object of the given object type with an optional view
 * customization; its action type is fixed in code and is always left out of JSON.
 */
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class ViewObjectActionDto : TargetObjectActionDtoBase
	{
		[JsonIgnore(Condition = JsonIgnoreCondition.Always)]
		public override ActionType Type => ActionType.View;

		public string ObjectType { get; set; }

		public ViewCustomizationDto ViewCustomization { get; set; }
	}
}
