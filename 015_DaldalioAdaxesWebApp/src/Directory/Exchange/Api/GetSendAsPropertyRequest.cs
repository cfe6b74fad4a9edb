/*
 * A send-as read with the same result shape as the mailbox members request: directory object
 * references.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class GetSendAsPropertyRequest : GetExchangePropertiesRequest<DirectoryObjectReferenceDto[]>
{
}
