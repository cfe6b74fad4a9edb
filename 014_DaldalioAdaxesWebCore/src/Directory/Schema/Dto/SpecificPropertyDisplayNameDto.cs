/*
 * A display name together with the scope (object type, directory type or both) it applies to.
 */
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

public class SpecificPropertyDisplayNameDto
{
    public PropertyDisplayNameScopeDto AppliesTo { get; set; }

    public string DisplayName { get; set; }
}
