/*
 * Declares the handler signature that deletes an object's mailbox, given the object's key.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Api;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
 public delegate ApiResult<ObjectOperationResultDto> DeleteMailboxRequestHandler(DirectoryObjectKey directoryObjectKey);
}
