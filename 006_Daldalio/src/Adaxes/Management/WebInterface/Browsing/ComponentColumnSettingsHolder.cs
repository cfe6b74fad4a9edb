using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

/// <summary>
/// A holder type for serializing an Adm component id with its AdmColumnSettings to the config xml file.
/// </summary>
public class ComponentColumnSettingsHolder
{
    // Parameterless ctor for XmlSerializer
    public ComponentColumnSettingsHolder()
    {
    }

    /// <summary>
    /// Pairs a component id with column settings. Neither argument is validated, and settings may
    /// be null.
    /// </summary>
    public ComponentColumnSettingsHolder(int component, AdmColumnSettings settings)
    {
        this.component = component;
        this.settings = settings;
    }

    [XmlAttribute("component")]
    public int Component
    {
        get { return this.component; }
        set { this.component = value; }
    }

    [XmlElement("settings", Namespace = AdaxesXml.NamespaceUri)]
    public AdmColumnSettings Settings
    {
        get { return this.settings; }
        set { this.settings = value; }
    }

    /// <summary>
    /// Fields are declared after the properties. Attribute order in the XML comes from the
    /// properties.
    /// </summary>
    private int component;
    private AdmColumnSettings settings;
}
