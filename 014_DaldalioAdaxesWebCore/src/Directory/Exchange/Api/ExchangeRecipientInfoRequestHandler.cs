/*
 * Resolves the requested directory object through the shared base-class lookup and returns its
 * Exchange recipient information as is. There is no feature switch and no session cache.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api
{
    [ServiceRegistration(typeof(IRequestHandler<RecipientInfoRequest, ExchangeRecipientInfoDto>))]
    public class ExchangeRecipientInfoRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<RecipientInfoRequest, ExchangeRecipientInfoDto>
    {
        public ExchangeRecipientInfoRequestHandler(IDirectoryObjectRequestHandlerContext context)
            : base(context)
        {
        }

        public async Task<ExchangeRecipientInfoDto> Handle(RecipientInfoRequest request, CancellationToken cancellationToken)
        {
            var userObject = await GetDirectoryObjectAsync(request.DirectoryObject);
            // Views the object as Exchange recipient ops and returns its recipient info directly
            // as the response.
            return userObject.As<IExchangeRecipientOps>().GetRecipientInfo();
        }
    }
}
