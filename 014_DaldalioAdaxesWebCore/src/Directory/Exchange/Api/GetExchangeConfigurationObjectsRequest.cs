/*
 * Generic MediatR request returning an array of T configuration objects. Subclasses fix T, and
 * DirectoryObjects is optional.
 */
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExchangeConfigurationObjectsRequest<T> : IRequest<T[]>
    where T : ExchangeConfigurationObjectDto
{
    public DirectoryObjectKey[] DirectoryObjects { get; set; }
}
