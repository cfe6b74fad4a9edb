/*
 * Adds an app-selection switch to the base checkbox display options.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class CheckboxDisplayOptionsM365Dto : CheckboxDisplayOptionsDto
	{
		public bool SelectApps
		{
			get;
			set;
		}
	}
}
