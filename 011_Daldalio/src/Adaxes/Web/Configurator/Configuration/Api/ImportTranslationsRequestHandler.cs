/*
 * Turns an uploaded translations file into a list of resource items. The request carries a blob
 * id, which is parsed and then used to load the stored bytes from the binary data provider. The
 * detected content type then picks the parser. Plain text is read as JSON when it passes the JSON
 * check and as CSV otherwise, and XML is read as XLIFF. Any other type is rejected as an invalid
 * request.
 */
using System.Runtime.CompilerServices;
using MediatR;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Configurator.Utils.Translations;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

/// <summary>
/// Parses translations from file
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<ImportTranslationsRequest, List<ResourceItemDto>>))]
public class ImportTranslationsRequestHandler(
    IBinaryDataProvider binaryDataProvider,
    IMimeParser mimeParser)
    : IRequestHandler<ImportTranslationsRequest, List<ResourceItemDto>>
{
    private readonly IBinaryDataProvider binaryDataProvider = binaryDataProvider;
    private readonly IMimeParser mimeParser = mimeParser;


    public async Task<List<ResourceItemDto>> Handle(
        ImportTranslationsRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // Check delivered Blob Id
        if (!BinaryDataProviderId.TryParse(request.BlobId, out BinaryDataProviderId binaryId))
        {
            // A malformed id is rejected before any data lookup takes place.
            throw new ArgumentException("Invalid Blob Id.", request.BlobId);
        }

        byte[] fileContent;
        try
        {
            // extract data from blob
            fileContent = await binaryDataProvider.GetDataAsync(binaryId, false);
        }
        catch (BinaryDataNotExistException ex)
        {
            // The provider's missing-data exception is rethrown as an invalid-request error
            // carrying the same message.
            throw new InvalidRequestException(ex.Message);
        }

        // recognize
        MimeTypeEnum fileType = mimeParser.Detect(fileContent);

        // parse
        List<ResourceItemDto> content = [];
        // The empty list is replaced in every branch that returns, so it never reaches the caller
        // as is.
        switch (fileType)
        {
            // JSON and CSV are both detected as plain text; the content is probed for JSON and
            // otherwise read as CSV.
            case MimeTypeEnum.GenericText:
                if (JsonDocument.EnshureJson(fileContent))
                {
                    content = JsonDocument.Import(fileContent);
                }
                else
                {
                    content = CsvDocument.Import(fileContent);
                }

                break;
            case MimeTypeEnum.Xml:
                content = XliffDocument.Import(fileContent);
                break;
            default:
                // Every type other than generic text and XML ends here with a localized
                // unsupported-format message.
                throw new InvalidRequestException(Strings.ErrorUnsupportedFileFormat);
        }

        // result
        return content;
    }
}
