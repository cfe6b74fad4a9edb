/*
 * Defines Web UI sections for directory object views and the collection that holds them. The
 * members and Office 365 sections use the same pattern as the operation classes: a nullable
 * settings field behind an [XmlIgnore] interface property with a default fallback, plus a concrete
 * *Internal property for XmlSerializer. The collection keeps concrete sections in insertion order
 * and builds new empty sections by type through Create. It also reports its sections as child
 * containers after the base's own children, and converts to and from holder wrappers. The unknown
 * section rebuilds the common id, title, description and hidden flag from a raw XmlElement and
 * keeps that element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.O365;

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
  public class AdmWebUIMembersSection : AdmWebUIDirectoryObjectViewSection, IAdmWebUIMembersSection
  {
    private AdmWebUIManageGroupMembersSettings manageMembersSettings;

    public AdmWebUIMembersSection()
    {
    }

    /// <summary>
    /// Stores the given settings reference as is. If the argument is null, ManageMembersSettings
    /// reports a fresh default object that is not kept.
    /// </summary>
    public AdmWebUIMembersSection(string title, string description, bool hiddenByDefault, AdmWebUIManageGroupMembersSettings manageMembersSettings)
      : base(title, description, hiddenByDefault)
    {
      this.manageMembersSettings = manageMembersSettings;
    }

    [XmlIgnore]
    public IAdmWebUIManageGroupMembersSettings ManageMembersSettings
    {
      get { return this.manageMembersSettings ?? new AdmWebUIManageGroupMembersSettings(); }
      set { this.manageMembersSettings = (AdmWebUIManageGroupMembersSettings)value; }
    }

    public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
    {
      get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_MEMBERS; }
    }

    [XmlElement("manageMembersSettings", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUIManageGroupMembersSettings ManageMembersSettingsInternal
    {
      get { return this.manageMembersSettings; }
      set { this.manageMembersSettings = value; }
    }
  }

  public class AdmWebUIO365PropertiesSection : AdmWebUIDirectoryObjectViewSection, IAdmWebUIO365PropertiesSection
  {
    private bool isEditable;
    private AdmWebUIO365PropertiesSettings parameters;

    public AdmWebUIO365PropertiesSection()
    {
    }

    /// <summary>
    /// Takes only isEditable, so parameters stays null until assigned and its element is not
    /// written.
    /// </summary>
    public AdmWebUIO365PropertiesSection(string title, string description, bool hiddenByDefault, bool isEditable)
      : base(title, description, hiddenByDefault)
    {
      this.isEditable = isEditable;
    }

    [XmlAttribute("IsEditable")]
    public bool IsEditable
    {
      get { return this.isEditable; }
      set { this.isEditable = value; }
    }

    [XmlIgnore]
    public IAdmWebUIO365PropertiesSettings Parameters
    {
      get { return this.parameters ?? new AdmWebUIO365PropertiesSettings(); }
      set { this.parameters = (AdmWebUIO365PropertiesSettings)value; }
    }

    public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
    {
      get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_O365PROPERTIES; }
    }

    [XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
    public AdmWebUIO365PropertiesSettings ParametersInternal
    {
      get { return this.parameters; }
      set { this.parameters = value; }
    }
  }

  public class AdmWebUIDirectoryObjectViewSectionCollection : AdmWebUIConfigurationSettingsContainer,
    IAdmWebUIDirectoryObjectViewSectionCollection
  {
    /// <summary>
    /// Holds the concrete type so that sections can be handed to child-container listing and
    /// holders without casts. Order is insertion order, and the same section may appear more than
    /// once.
    /// </summary>
    readonly List<AdmWebUIDirectoryObjectViewSection> container = new List<AdmWebUIDirectoryObjectViewSection>();

    public IEnumerator GetEnumerator()
    {
      return container.GetEnumerator();
    }

    public int Count
    {
      get { return container.Count; }
    }

    /// <summary>
    /// Rejects null, then casts, so only AdmWebUIDirectoryObjectViewSection instances are stored
    /// and other interface implementations throw InvalidCastException.
    /// </summary>
    public void Add(IAdmWebUIDirectoryObjectViewSection itemArg)
    {
      if (itemArg == null)
      {
        throw new ArgumentNullException("itemArg");
      }
      container.Add((AdmWebUIDirectoryObjectViewSection)itemArg);
    }

    public void Clear()
    {
      container.Clear();
    }

    public IAdmWebUIDirectoryObjectViewSection GetItem(int indexArg)
    {
      // Valid indexes run from 0 to Count - 1. Anything else, including any index on an empty
      // collection, is reported as a COM exception built from this HRESULT rather than as
      // ArgumentOutOfRangeException.
      if ((indexArg < 0) || (indexArg >= container.Count))
      {
        throw new ComExceptionBuilder(unchecked((int) 0x80005008)).CreateException();
      }

      return container[indexArg];
    }

    public void Remove(int index)
    {
      // Same bounds rule and error as GetItem. After removal, later items shift down by one index.
      if ((index < 0) || (index >= container.Count))
      {
        throw new ComExceptionBuilder(unchecked((int) 0x80005008)).CreateException();
      }

      container.RemoveAt(index);
    }

    /// <summary>
    /// Returns a new section that is not attached to the collection, so the caller must pass it to
    /// Add. ADM_WEBUI_SCT_UNKNOWN and any other value not listed here throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public IAdmWebUIDirectoryObjectViewSection Create(ADM_WEBUI_SECTION_TYPE_ENUM sectionTypeArg)
    {
      switch (sectionTypeArg)
      {
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_DIRECTORYPROPERTIES:
          return new AdmWebUIDirectoryPropertiesSection();
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_ADDITIONALPROPERTIES:
          return new AdmWebUIAdditionalPropertiesSection();
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_MEMBEROF:
          return new AdmWebUIMemberOfSection();
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_MEMBERS:
          return new AdmWebUIMembersSection();
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_EXCHANGEPROPERTIES:
          return new AdmWebUIExchangePropertiesSection();
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_O365PROPERTIES:
          return new AdmWebUIO365PropertiesSection();
        case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_CHILDOBJECTS:
          return new AdmWebUIChildObjectsSection();
        default:
          throw new ArgumentOutOfRangeException("sectionTypeArg");
      }
    }

    /// <summary>
    /// The base's children are added first, then each section in list order, so the resulting list
    /// keeps that sequence.
    /// </summary>
    protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
    {
      if (children == null)
      {
        throw new ArgumentNullException("children");
      }

      base.AddChildContainers(children);

      foreach (var child in container)
      {
        children.Add(child);
      }
    }

    /// <summary>
    /// Wraps each section in a new holder and keeps the order. An empty collection gives an empty
    /// array.
    /// </summary>
    internal AdmWebUIDirectoryObjectViewSectionHolder[] ToHolders()
    {
      return container.Select(x => new AdmWebUIDirectoryObjectViewSectionHolder(x)).ToArray();
    }

    /// <summary>
    /// Replaces the current contents: the list is cleared first, so a null array leaves the
    /// collection empty. Null holders and holders without a section are skipped rather than stored.
    /// </summary>
    internal void RestoreFromHolders(AdmWebUIDirectoryObjectViewSectionHolder[] holders)
    {
      container.Clear();

      if (holders == null)
        return;

      foreach (var holder in holders)
      {
        if (holder != null && holder.Section != null)
          container.Add(holder.Section);
      }
    }
  }

  public class AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams
    : AdmWebUIDirectoryPropertiesSectionItemParams, IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams
  {
    private bool displaySecondaryPropertyEnabled;

    public AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams()
    {
    }

    public AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams(bool displaySecondaryPropertyEnabled)
    {
      DisplaySecondaryPropertyEnabled = displaySecondaryPropertyEnabled;
    }

    [XmlAttribute("DisplaySecondaryPropertyEnabled")]
    public bool DisplaySecondaryPropertyEnabled
    {
      get { return displaySecondaryPropertyEnabled; }
      set { displaySecondaryPropertyEnabled = value; }
    }

    public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
    {
      get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_PRIMARY_SECONDARY_PROP; }
    }
  }
}

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
  /// <summary>
  /// Represents a section with no dedicated class by keeping its XmlElement unchanged alongside the
  /// common title, description, hidden flag and id.
  /// </summary>
  internal class AdmWebUIUnknownDirectoryObjectViewSection : AdmWebUIDirectoryObjectViewSection
  {
    private XmlElement xmlElement;

    public AdmWebUIUnknownDirectoryObjectViewSection(string title, string description, bool hiddenByDefault, XmlElement xmlElement)
      : base(title, description, hiddenByDefault)
    {
      this.xmlElement = xmlElement;
    }

    public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
    {
      get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SCT_UNKNOWN; }
    }

    public XmlElement XmlElement
    {
      get { return this.xmlElement; }
    }

    /// <summary>
    /// XmlElement.GetAttribute returns an empty string for a missing attribute, so each value has a
    /// fallback. A missing or malformed id becomes Guid.Empty, and hiddenByDefault is true only for
    /// text that bool.TryParse accepts as true, so "1" or an absent attribute gives false. Title
    /// and description stay empty strings when absent. A null element throws
    /// NullReferenceException.
    /// </summary>
    public static AdmWebUIUnknownDirectoryObjectViewSection Create(XmlElement xmlElement)
    {
      Guid id;
      if (!Guid.TryParse(xmlElement.GetAttribute(AdmWebUIDirectoryObjectViewSection.IdAttrName), out id))
        id = Guid.Empty;
      string title = xmlElement.GetAttribute(AdmWebUIDirectoryObjectViewSection.TitleAttrName);
      string description = xmlElement.GetAttribute(AdmWebUIDirectoryObjectViewSection.DescriptionAttrName);
      bool hiddenByDefault;
      if (!bool.TryParse(xmlElement.GetAttribute(AdmWebUIDirectoryObjectViewSection.HiddenByDefaultAttrName), out hiddenByDefault))
        hiddenByDefault = false;

      // IdInternal is set in the object initializer, after the base constructor has run.
      return new AdmWebUIUnknownDirectoryObjectViewSection(title, description, hiddenByDefault, xmlElement) { IdInternal = id };
    }
  }
}
