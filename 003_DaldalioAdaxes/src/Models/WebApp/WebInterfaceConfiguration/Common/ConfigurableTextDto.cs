/*
 * An optional text value paired with a switch that enables it.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class ConfigurableTextDto
	{
		public bool Enabled
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}
	}
}
