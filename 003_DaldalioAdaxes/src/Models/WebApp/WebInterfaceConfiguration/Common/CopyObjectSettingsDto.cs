/*
 * Copy-object checkbox settings. Group membership and M365 licenses start with every option on,
 * while group members stays null until it is assigned.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class CopyObjectSettingsDto
	{
		public CheckboxDisplayOptionsDto GroupMembers
		{
			get;
			set;
		}

		public CheckboxDisplayOptionsDto GroupMembership
		{
			get;
			set;
		} = new()
		{
			DefaultValue = true,
			Visible = true,
			PreviewAndSelect = true,
		};

		public CheckboxDisplayOptionsM365Dto M365Licenses
		{
			get;
			set;
		} = new()
		{
			DefaultValue = true,
			Visible = true,
			PreviewAndSelect = true,
			SelectApps = true,
		};
	}
}
