using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Microsoft365;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

/// <summary>
/// Configuration settings for section shown when the user
/// views and, optionally, edits M365 properties.
/// </summary>
public class M365PropertiesSection : DirectoryObjectViewSection
{
  private bool isEditable;
  private M365PropertiesSettings parameters;

  #region Construction

  public M365PropertiesSection()
  {
  }

  public M365PropertiesSection(string title, string description, bool hiddenByDefault, bool isEditable)
      : base(title, description, hiddenByDefault)
  {
    this.isEditable = isEditable;
  }

  #endregion

  #region Public members

  #region Properties

  /// <summary>
  /// Gets or sets whether the section is editable.
  /// </summary>
  [XmlAttribute("IsEditable")]
  public bool IsEditable
  {
    get { return isEditable; }
    set { isEditable = value; }
  }

  /// <summary>
  /// Gets or sets the settings controlling the visibility of M365 features
  /// in the web interface and their behavior.
  /// </summary>
  [XmlIgnore]
  public M365PropertiesSettings Parameters
  {
    // Created on first read so ToDto and FromDto can call it without a null check; this also makes
    // it appear in the XML afterwards.
    get { return parameters ?? (parameters = new M365PropertiesSettings()); }
    set { parameters = value; }
  }

  #endregion

  #region XmlProperties

  /// <summary>
  /// Gets or sets the section parameters. For internal use.
  /// </summary>
  [XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
  public M365PropertiesSettings ParametersInternal
  {
    // Returns the raw field so an unset value is left out of the XML instead of writing empty
    // settings.
    get { return parameters; }
    set { parameters = value; }
  }

  #endregion

  #endregion

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.SectionType SectionType => Models.WebApp.WebInterfaceConfiguration.FormsAndViews.SectionType.M365Properties;

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options) {
    return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.M365PropertiesSectionDto() {
      Id = Id,
      Title = Title,
      Description = Description,
      HiddenByDefault = HiddenByDefault,
      Editable = IsEditable,
      Parameters = Parameters.ToDto(),
    };
  }

  public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems) {
    FromDtoCore(dto);
    var m365PropertiesSection = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.M365PropertiesSectionDto)dto;
    IsEditable = m365PropertiesSection.Editable;
    // A null in the DTO leaves the current settings as they are; otherwise they are updated in
    // place rather than replaced.
    if (m365PropertiesSection.Parameters is not null) {
      Parameters.FromDto(m365PropertiesSection.Parameters);
    }
  }
}
