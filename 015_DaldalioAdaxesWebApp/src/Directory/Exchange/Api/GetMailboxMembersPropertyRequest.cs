/*
 * A read of mailbox members, typed so that the result holds an array of directory object
 * references.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class GetMailboxMembersPropertyRequest : GetExchangePropertiesRequest<DirectoryObjectReferenceDto[]>
{
}
