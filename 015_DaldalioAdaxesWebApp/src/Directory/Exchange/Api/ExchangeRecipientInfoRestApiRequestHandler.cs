using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api
{
    /// <summary>
    /// Represents exchange recipient information rest API request handler.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<RecipientInfoRestApiRequest, ExchangeRecipientInfoRestApiDto>))]
    public class ExchangeRecipientInfoRestApiRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<RecipientInfoRestApiRequest, ExchangeRecipientInfoRestApiDto>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ExchangeRecipientInfoRestApiRequestHandler"/> class.
        /// </summary>
        /// <param name="context">The directory object request handler context</param>
        public ExchangeRecipientInfoRestApiRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
        {
        }

        /// <inheritdoc />
        public async Task<ExchangeRecipientInfoRestApiDto> Handle(RecipientInfoRestApiRequest request, CancellationToken cancellationToken)
        {
            // Loading goes through the handler base, so the context's read checks apply before any
            // Exchange data is read.
            var directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
            // The loaded object is viewed through the recipient operations interface and asked for
            // its recipient info.
            var exchangeOps = directoryObject.As<Daldalio.Adaxes.Web.Core.Directory.Exchange.IExchangeRecipientOps>();
            var info = exchangeOps.GetRecipientInfo();
            return new ExchangeRecipientInfoRestApiDto(info);
        }
    }
}
