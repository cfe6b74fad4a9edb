/*
 * An action that unlocks a target object's account; its type is fixed in code and kept out of
 * JSON.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class UnlockAccountActionDto : TargetObjectActionDtoBase
	{
		[JsonIgnore(Condition = JsonIgnoreCondition.Always)]
		public override ActionType Type => ActionType.UnlockAccount;
	}
}
