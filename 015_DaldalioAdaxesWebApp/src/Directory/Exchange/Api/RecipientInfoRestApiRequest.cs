using MediatR;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api
{
    /// <summary>
    /// Represents a request that a new <see cref="ExchangeRecipientInfoRestApiDto"/> object should be created.
    /// </summary>
    public class RecipientInfoRestApiRequest : DirectoryObjectRequestBase, IRequest<ExchangeRecipientInfoRestApiDto>
    {
    }
}
