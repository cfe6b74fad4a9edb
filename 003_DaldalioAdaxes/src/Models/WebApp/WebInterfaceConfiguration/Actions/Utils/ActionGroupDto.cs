/*
 * A group of actions with a display name and an enabled flag.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils
{
	public class ActionGroupDto
	{
		public bool Enabled { get; set; }

		public string DisplayName { get; set; }

		public ActionDtoBase[] Actions { get; set; }
	}
}
