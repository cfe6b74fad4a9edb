/*
 * Holds filter settings for a property listing: a directory type, capability requirements (column,
 * write on create, write), flags to exclude custom or calculated attributes, and optional
 * comma-separated name lists and property-type collections to exclude or include.
 */
#nullable enable


using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

public class PropertiesFilterParamsDto
{
    public DirectoryTypes DirectoryType { get; set; }

    public bool CanBeColumn { get; set; }

    public bool CanWriteOnCreate { get; set; }

    public bool CanWrite { get; set; }

    public bool ExcludeAdaxesCustom { get; set; }

    public bool ExcludeAdaxesCalculated { get; set; }

    public CommaSeparatedStringCollection? PropertiesToExclude { get; set; }

    public CommaSeparatedStringCollection? ObjectTypes { get; set; }

    public DirectoryPropertyTypeCollection? TypesToInclude { get; set; }

    public DirectoryPropertyTypeCollection? TypesToExclude { get; set; }
}
