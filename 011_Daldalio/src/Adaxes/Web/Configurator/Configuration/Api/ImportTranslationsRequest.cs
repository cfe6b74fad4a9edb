using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Utils;
using MediatR;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

/// <summary>
/// Represents request to import config translations from temp file.
/// </summary>
public class ImportTranslationsRequest : IRequest<List<ResourceItemDto>>
{
    /// <summary>
    /// Gets or sets the id of blob-file to import translations from.
    /// </summary>
    [Required]
    public string BlobId { get; set; } = default!;
}
