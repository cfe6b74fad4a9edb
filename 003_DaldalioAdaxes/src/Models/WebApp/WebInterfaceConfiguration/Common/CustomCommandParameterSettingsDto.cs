/*
 * Settings for one custom command parameter, matched by Id: an optional overriding default value
 * plus read-only and visibility flags.
 */
using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class CustomCommandParameterSettingsDto
	{
		public string Id
		{
			get;
			set;
		}

		public bool OverrideDefaults
		{
			get;
			set;
		}

		public ParameterValueDtoBase DefaultValue
		{
			get;
			set;
		}

		public bool ReadOnly
		{
			get;
			set;
		}

		public bool Visible
		{
			get;
			set;
		}
	}
}
