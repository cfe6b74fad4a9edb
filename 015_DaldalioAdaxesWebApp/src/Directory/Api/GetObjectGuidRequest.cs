/*
 * Request naming one directory object whose GUID is wanted; it carries only the object key.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class GetObjectGuidRequest
    : DirectoryObjectRequestBase
  {
    public GetObjectGuidRequest(DirectoryObjectKey directoryObject)
      : base(directoryObject)
    {
    }
  }
}
