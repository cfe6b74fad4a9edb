/*
 * Customizes DTO creation with the properties used to build display names and a property that
 * holds a custom user image.
 */
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface ICreateDirectoryObjectDtoCustomization
	{
		string[] DisplayNameProperties { get; }
		string CustomUserImageProperty { get; }
	}
}
