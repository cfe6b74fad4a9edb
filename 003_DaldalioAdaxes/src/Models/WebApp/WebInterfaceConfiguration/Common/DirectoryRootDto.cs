/*
 * A selectable root container with an optional selection ban and its own display name, which the
 * legacy converter folds into the container reference.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
    public class DirectoryRootDto
	{
		public DirectoryObjectReferenceDto Container
		{
			get;
			set;
		}

		public bool? DisallowSelecting
		{
			get;
			set;
		}

		public string DisplayName
		{
			get;
			set;
		}
	}
}
