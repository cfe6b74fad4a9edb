/*
 * One named block of client strings, with its start index.
 */
namespace Daldalio.Adaxes.Web.Core.Localization.Dto;

public class ClientLocaleResourceGroupDto
{
    public string? Name { get; set; }

    public int StartIndex { get; set; }

    public string[]? Strings { get; set; }
}
