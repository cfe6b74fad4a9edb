/*
 * Delegate that builds DTO creation parameters from the properties to copy and a thumbnail photo
 * flag.
 */
namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
	public delegate CreateDirectoryObjectDtoParameters CreateDirectoryObjectDtoParametersFactory(
		string[] propertiesToCopy,
		bool fetchThumbnailPhoto);
}
