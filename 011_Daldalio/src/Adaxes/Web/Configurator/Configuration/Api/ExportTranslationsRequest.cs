/*
 * Turns a set of resource items into a translation file in XLIFF, JSON or CSV form and publishes
 * the bytes as a blob. It returns the blob id string, which the caller uses to fetch the file. The
 * switch picks the exporter from Type, and every exporter gets the same items and source and
 * target language codes. A Type with no case leaves fileData null and ends in
 * NotSupportedException.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.Utils.Translations;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

public class ExportTranslationsRequest : IRequest<string>
{
    [Required]
    public ResourceItemDto[] Items { get; set; } = default!;

    [Required]
    public string SrcLang { get; set; } = default!;

    [Required]
    public string TrgLang { get; set; } = default!;

    [Required]
    public ExportTranslationsType Type { get; set; }
}

[ServiceRegistration(typeof(IRequestHandler<ExportTranslationsRequest, string>))]
public class ExportTranslationsRequestHandler : IRequestHandler<ExportTranslationsRequest, string>
{
    private readonly IBlobPublisher blobPublisher;

    public ExportTranslationsRequestHandler(
        IBlobPublisher blobPublisher)
    {
        this.blobPublisher = blobPublisher;
    }

    public Task<string> Handle(ExportTranslationsRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        // A null or empty item array is rejected before any export is attempted.
        ExceptionHelper.ThrowIfNullOrEmpty(request.Items, "items");

        // Null here means that no exporter ran.
        byte[]? fileData = default;

        switch (request.Type)
        {
            case ExportTranslationsType.Xliff:
                fileData = XliffDocument.Export(request.Items, request.SrcLang, request.TrgLang);
                break;

            case ExportTranslationsType.Json:
                fileData = JsonDocument.Export(request.Items, request.SrcLang, request.TrgLang);
                break;

            case ExportTranslationsType.Csv:
                fileData = CsvDocument.Export(request.Items, request.SrcLang, request.TrgLang);
                break;
        }

        if (fileData == null)
        {
            throw new NotSupportedException();
        }

        // Publishing and exporting are synchronous, so the id is wrapped with Task.FromResult.
        string blobId = this.blobPublisher.Publish(fileData, false);
        return Task.FromResult(blobId);
    }
}
