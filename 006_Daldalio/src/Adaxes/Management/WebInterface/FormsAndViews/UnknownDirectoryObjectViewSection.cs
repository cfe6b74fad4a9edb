using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
  /// <summary>
  /// Stores section unknown to the Web Interface.
  /// </summary>
  internal class UnknownDirectoryObjectViewSection : DirectoryObjectViewSection
  {
    /// <summary>
    /// Holds the whole original element so a section type this code does not recognise can be kept
    /// as it was.
    /// </summary>
    private readonly XmlElement xmlElement;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnknownDirectoryObjectViewSection"/> class.
    /// </summary>
    /// <param name="title">The section title.</param>
    /// <param name="description">The section description.</param>
    /// <param name="hiddenByDefault">Determines whether the section should be hidden by default.</param>
    /// <param name="xmlElement">The XML element that stores section data.</param>
    public UnknownDirectoryObjectViewSection(
      string title,
      string description,
      bool hiddenByDefault,
      XmlElement xmlElement)
      : base(title, description, hiddenByDefault)
    {
      this.xmlElement = xmlElement;
    }

    /// <summary>
    /// Gets the XML element that stores the section data.
    /// </summary>
    public XmlElement XmlElement
    {
      get { return xmlElement; }
    }

    /// <summary>
    /// Creates an instance of the <see cref="UnknownDirectoryObjectViewSection"/> class using the specified XML element.
    /// </summary>
    /// <param name="xmlElement">The element with all section settings.</param>
    /// <returns>The section object.</returns>
    public static UnknownDirectoryObjectViewSection Create(XmlElement xmlElement)
    {
      Guid id;
      // A missing or malformed id attribute falls back to Guid.Empty rather than failing the load.
      if (!Guid.TryParse(xmlElement.GetAttribute(IdAttrName), out id))
      {
        id = Guid.Empty;
      }

      // GetAttribute returns an empty string, not null, when the attribute is absent.
      string title = xmlElement.GetAttribute(TitleAttrName);

      string description = xmlElement.GetAttribute(DescriptionAttrName);

      bool hiddenByDefault;
      // Anything other than a parseable boolean, including a missing attribute, counts as not
      // hidden.
      if (!Boolean.TryParse(xmlElement.GetAttribute(HiddenByDefaultAttrName), out hiddenByDefault))
      {
        hiddenByDefault = false;
      }

      return new UnknownDirectoryObjectViewSection(title, description, hiddenByDefault, xmlElement)
      {
        IdInternal = id,
      };
    }

    public override SectionType SectionType
    {
      get { return SectionType.Unknown; }
    }

    public override DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
    {
      // Only the common fields are sent; the section body stays in the stored XML element.
      UnknownDirectoryObjectViewSectionDto dto = new UnknownDirectoryObjectViewSectionDto();
      dto.Id = Id;
      dto.Title = Title;
      dto.Description = Description;
      dto.HiddenByDefault = HiddenByDefault;
      return dto;
    }

    public override void FromDto(
      DirectoryObjectViewSectionDtoBase dto,
      List<DirectoryPropertiesSectionItem> unknownPropertyItems)
    {
      // Only the common fields can be edited; the stored XML element is never touched.
      this.FromDtoCore(dto);
    }
  }
}
