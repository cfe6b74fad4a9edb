/*
 * A placeholder action whose type is always Unknown; the type is computed in code and never
 * serialized.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class UnknownActionDto : ActionDtoBase
	{
		[JsonIgnore(Condition = JsonIgnoreCondition.Always)]
		public override ActionType Type => ActionType.Unknown;
	}
}
