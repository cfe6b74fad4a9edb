/*
 * Exports one directory object as a vCard. The handler checks that the ExportVCard operation is
 * allowed, then loads the object and renders it with VCard, passing in the configured user image
 * property. It encodes the text as UTF-8, publishes the bytes through the blob publisher and
 * returns a success result whose ExtraData holds the URL from Publish.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Text;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class ExportVCardRequest
        : DirectoryObjectRequestBase, IRequest<OperationResult>
    { }

    [ServiceRegistration(typeof(IRequestHandler<ExportVCardRequest, OperationResult>))]
    public class ExportVCardRequestHandler
        : DirectoryObjectRequestHandlerBase,
        IRequestHandler<ExportVCardRequest, OperationResult>
    {
        private readonly IBlobPublisher blobPublisher;

        public ExportVCardRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IBlobPublisher blobPublisher)
            : base(context)
        {
            this.blobPublisher = blobPublisher;
        }

        public async Task<OperationResult> Handle(ExportVCardRequest request, CancellationToken cancellationToken)
        {
            // Runs before the object lookup, so a disabled operation never touches the directory.
            EnsureOperationIsAllowed(HostAppOperationsSettings.ExportVCard);

            // Sits outside the try, so a missing or unreadable object reaches the caller as an
            // exception, not as a failed OperationResult.
            var directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);

            OperationResult result;
            try
            {
                var userImageProperty = Context.HostAppOperationsSettings.UserImageProperty;
                var vCard = new VCard(directoryObject, userImageProperty);
                var vCardText = vCard.ToString();
                var data = Encoding.UTF8.GetBytes(vCardText);
                var url = blobPublisher.Publish(data, true);

                result = new OperationResult(OperationResultType.Success, null, null, string.Empty)
                {
                    ExtraData = url
                };
            }
            catch (Exception ex)
            {
                // Failures while building the vCard or publishing it become a result built from
                // the exception instead of propagating.
                result = new OperationResult(ex);
            }

            return result;
        }
    }
}
