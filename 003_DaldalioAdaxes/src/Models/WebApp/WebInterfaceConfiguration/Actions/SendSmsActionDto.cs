/*
 * An action that sends an SMS to a target object with default text that can be forced; the action
 * type is fixed and is not serialized.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class SendSmsActionDto : TargetObjectActionDtoBase
	{
		[JsonIgnore(Condition = JsonIgnoreCondition.Always)]
		public override ActionType Type => ActionType.SendSms;

		public string DefaultText { get; set; }

		public bool ForceDefaultText { get; set; }
	}
}
