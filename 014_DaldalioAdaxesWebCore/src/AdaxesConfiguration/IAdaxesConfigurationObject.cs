/*
 * Base for configuration objects: a directory object with a parameterless SetInfo call.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public interface IAdaxesConfigurationObject : IDirectoryObject
	{
		void SetInfo();
	}
}
