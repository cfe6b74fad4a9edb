/*
 * Names the directory object whose allowed operations are queried; the object key, held in the
 * base, is its only data.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	public class GetAllowedOperationRequest : DirectoryObjectRequestBase
	{
		public GetAllowedOperationRequest(DirectoryObjectKey directoryObject)
			: base(directoryObject)
		{ }
	}
}
