/*
 * Carries a directory object key together with the key of a mailbox storage database. The Storage
 * key is settable and marked required for model validation.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
  public class NotifyMailBoxStorageDataBaseIsUsedRequest
    : DirectoryObjectRequestBase
  {
    private DirectoryObjectKey storage;

    public NotifyMailBoxStorageDataBaseIsUsedRequest(DirectoryObjectKey directoryObject,
      DirectoryObjectKey storage)
      : base(directoryObject)
    {
      this.storage = storage;
    }

    [Required]
    public DirectoryObjectKey Storage
    {
      get { return storage; }
      set { storage = value; }
    }
  }
}
