/*
 * Carries the key of a directory account to enable and passes it to the shared directory-object
 * request base, adding no other data.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	public class EnableAccountRequest : DirectoryObjectRequestBase
	{
		public EnableAccountRequest(DirectoryObjectKey directoryObject)
			: base(directoryObject)
		{ }
	}
}
