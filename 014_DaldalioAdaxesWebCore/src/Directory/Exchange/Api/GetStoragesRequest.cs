/*
 * Requests one directory object's mailbox storages, answered with an ExchangeMailboxStorages
 * result.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetStoragesRequest : DirectoryObjectRequestBase, IRequest<ExchangeMailboxStorages>
{
}
