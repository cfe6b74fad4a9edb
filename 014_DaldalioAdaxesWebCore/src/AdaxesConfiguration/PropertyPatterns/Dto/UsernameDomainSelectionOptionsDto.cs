using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;

/// <summary>
/// Represents information about domains that can be selected for the username property.
/// </summary>
public class UsernameDomainSelectionOptionsDto
{
    /// <summary>
    /// Gets or sets the distinguished name of a subject AD domain the username is scoped to.
    /// </summary>
    public string Domain { get; set; }

    /// <summary>
    /// Gets or sets the mode of the Domain property.
    /// </summary>
    public UsernameDomainSelectionMode Mode { get; set; }

    /// <summary>
    /// Gets or sets the distinguished names of specific subject AD domains the username is scoped to.
    /// </summary>
    public string[] SpecificDomains { get; set; }

    /// <summary>
    /// Gets or sets the distinguished name of the default AD domain property patterns is scoped to.
    /// </summary>
    public string DefaultDomain { get; set; }
}
