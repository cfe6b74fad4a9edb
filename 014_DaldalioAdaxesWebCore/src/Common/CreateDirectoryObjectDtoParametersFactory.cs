/*
 * Delegate that builds CreateDirectoryObjectDtoParameters from the names of the properties to copy
 * and a thumbnail fetch mode, so callers can pass that construction step as a value.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Notifications;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Accounts;
using Daldalio.Adaxes.Web.Core.Directory.Computers;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public delegate CreateDirectoryObjectDtoParameters
		CreateDirectoryObjectDtoParametersFactory(
			string[] propertiesToCopy,
			FetchDirectoryObjectThumbnailMode fetchThumbnailPhotoMode);
}
