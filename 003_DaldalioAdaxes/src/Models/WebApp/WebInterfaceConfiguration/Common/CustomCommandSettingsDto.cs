/*
 * Holds the list of parameter settings for a custom command.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class CustomCommandSettingsDto
	{
		public CustomCommandParameterSettingsDto[] Parameters
		{
			get;
			set;
		}
	}
}
