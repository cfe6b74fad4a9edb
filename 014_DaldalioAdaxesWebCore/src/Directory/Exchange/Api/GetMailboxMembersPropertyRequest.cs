/*
 * Requests an object's mailbox members property as a directory-objects value.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetMailboxMembersPropertyRequest : GetExchangePropertiesRequest<ExchangeDirectoryObjectsValueDto>
{
}
