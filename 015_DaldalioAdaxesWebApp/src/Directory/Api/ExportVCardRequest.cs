/*
 * Identifies the directory object to export as a vCard and adds nothing beyond the object key held
 * by the base.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	public class ExportVCardRequest : DirectoryObjectRequestBase
	{
		public ExportVCardRequest(DirectoryObjectKey directoryObject)
			: base(directoryObject)
		{ }
	}
}
