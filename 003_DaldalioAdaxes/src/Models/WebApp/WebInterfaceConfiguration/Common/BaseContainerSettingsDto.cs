/*
 * Turns use of a base container on or off and names that container by reference.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class BaseContainerSettingsDto
	{
		public bool Enabled { get; set; }
		public DirectoryObjectReferenceDto BaseContainer { get; set; }
	}
}
