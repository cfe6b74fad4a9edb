/*
 * Request to convert one directory object's mailbox to a shared mailbox; it carries only the
 * object key.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
  public class ConvertToSharedMailboxRequest
    : DirectoryObjectRequestBase
  {
    public ConvertToSharedMailboxRequest(DirectoryObjectKey directoryObject)
      : base(directoryObject)
    {
    }
  }
}
