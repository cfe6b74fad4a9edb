/*
 * Password-change field settings: a template string plus read-only, generate and spell-out
 * switches.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class ChangePasswordSettingsDto
	{
		public string Template
		{
			get;
			set;
		}

		public bool ReadOnly
		{
			get;
			set;
		}

		public bool GenerateEnabled
		{
			get;
			set;
		}

		public bool SpelloutEnabled
		{
			get;
			set;
		}
	}
}
