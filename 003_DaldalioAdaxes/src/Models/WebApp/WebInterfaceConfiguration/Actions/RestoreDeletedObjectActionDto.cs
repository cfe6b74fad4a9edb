/*
 * An action that restores a deleted target object with optional settings overrides; its action
 * type is fixed in code and is never written to or read from JSON.
 */
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class RestoreDeletedObjectActionDto : TargetObjectActionDtoBase
	{
		[JsonIgnore(Condition = JsonIgnoreCondition.Always)]
		public override ActionType Type => ActionType.RestoreDeletedObject;

		public RestoreObjectSettingsCustomizationDto SettingsCustomization { get; set; }
	}
}
