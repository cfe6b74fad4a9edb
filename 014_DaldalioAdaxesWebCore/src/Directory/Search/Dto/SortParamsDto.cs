using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

/// <summary>
/// Object containing description of a property to sort by
/// </summary>
public class SortParamsDto
{
    /// <summary>
    /// Property name
    /// </summary>
    [Required]
    public string Property { get; set; }

    /// <summary>
    /// Sort direction
    /// </summary>
    public SortDirection Direction { get; set; }
}
