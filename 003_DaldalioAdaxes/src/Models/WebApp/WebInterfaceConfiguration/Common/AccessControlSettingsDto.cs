/*
 * Same allow and deny access-control shape as the server variant, but each entry is a plain
 * directory object reference; the legacy JSON converter maps between the two.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class AccessControlSettingsDto
	{
		public AccessControlType Type
		{
			get;
			set;
		}

		public DirectoryObjectReferenceDto[] AllowedSpecificItems
		{
			get;
			set;
		}

		public DirectoryObjectReferenceDto[] DeniedSpecificItems
		{
			get;
			set;
		}
	}
}
