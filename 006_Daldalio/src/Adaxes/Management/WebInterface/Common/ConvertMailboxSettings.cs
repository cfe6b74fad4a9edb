using System.Xml.Serialization;
using Daldalio.Adaxes.Models.Directory.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Common;

/// <summary>
/// Contains the settings of the ConvertMailboxControl.
/// </summary>
public class ConvertMailboxSettings
{
    private ConvertMailboxType[] specificTypes;

    /// <summary>
    /// Gets or sets a value indicating whether new mailbox would be always displayed.
    /// </summary>
    [XmlAttribute("allTypes")]
    public bool AllTypes { get; set; }

    /// <summary>
    /// Gets or sets a collection of specific types displayed.
    /// </summary>
    [XmlArray("specificTypes", Namespace = AdaxesXml.NamespaceUri)]
    [XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
    public ConvertMailboxType[] SpecificTypes
    {
        // An absent array is reported as empty and never null, and that empty array is cached.
        get => specificTypes ??= [];
        set => specificTypes = value;
    }

    public Models.WebApp.WebInterfaceConfiguration.Exchange.ConvertMailboxSettingsDto ToDto()
        => new()
        {
            AllTypes = AllTypes,
            SpecificTypes = SpecificTypes,
        };

    public void FromDto(Models.WebApp.WebInterfaceConfiguration.Exchange.ConvertMailboxSettingsDto dto)
    {
        AllTypes = dto.AllTypes;
        // A null from the DTO is stored, but the getter turns it into an empty array on the next
        // read.
        SpecificTypes = dto.SpecificTypes;
    }
 }
