/*
 * Names an alias, together with its directory types and the array of property names it groups.
 */
#nullable enable


using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

public class PropertyAliasDto
{
    public string Name { get; set; }

    public DirectoryTypes DirectoryType { get; set; }

    public string[] Properties { get; set; } = null!;
}
