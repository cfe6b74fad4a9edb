/*
 * Groups an access-control type with the server entries that are explicitly allowed and explicitly
 * denied.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class AccessControlForServersSettingsDto
	{
		public AccessControlType Type
		{
			get;
			set;
		}

		public AccessControlForServersItemDto[] AllowedSpecificItems
		{
			get;
			set;
		}

		public AccessControlForServersItemDto[] DeniedSpecificItems
		{
			get;
			set;
		}
	}
}
