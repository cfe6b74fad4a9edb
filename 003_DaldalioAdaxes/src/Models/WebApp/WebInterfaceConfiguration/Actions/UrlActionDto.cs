/*
 * An action that opens a URL, in a new window if that flag is set; its action type is fixed and
 * never serialized.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	public class UrlActionDto : ActionDtoBase
	{
		[JsonIgnore(Condition = JsonIgnoreCondition.Always)]
		public override ActionType Type => ActionType.Url;

		public string Url { get; set; }

		public bool NewWindow { get; set; }
	}
}
