/*
 * Request to convert one directory object's mailbox to a regular mailbox; it carries only the
 * object key.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
  public class ConvertToRegularMailboxRequest
    : DirectoryObjectRequestBase
  {
    public ConvertToRegularMailboxRequest(DirectoryObjectKey directoryObject)
      : base(directoryObject)
    {
    }
  }
}
