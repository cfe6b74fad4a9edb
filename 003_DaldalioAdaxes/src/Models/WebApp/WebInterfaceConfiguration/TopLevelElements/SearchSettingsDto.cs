using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Object search settings.</summary>
public class SearchSettingsDto
{
    /// <summary>Gets object types searched by quick search feature (in the name field).</summary>
    public SearchObjectTypeDto[] QuickSearchObjectTypes { get; set; }

    /// <summary>Gets object types searched by advanced search feature.</summary>
    public SearchObjectTypeDto[] AdvancedSearchObjectTypes { get; set; }

    /// <summary>Gets attributes searched by advanced search feature.</summary>
    public string[] AdvancedSearchProperties { get; set; }
}
