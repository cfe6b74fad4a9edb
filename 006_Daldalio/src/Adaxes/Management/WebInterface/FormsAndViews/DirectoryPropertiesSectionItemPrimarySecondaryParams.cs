/*
 * Parameters for a section item that shows a primary property with an optional secondary one. The
 * single boolean flag is stored as an XML attribute and mapped to and from a DTO's
 * DisplaySecondaryProperty. The phone parameters class derives from this one and overrides
 * ParametersType, ToDto and FromDto, so changes here affect phone items only through the flag and
 * the constructors.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

#pragma warning disable format

public class DirectoryPropertiesSectionItemPrimarySecondaryParams : DirectoryPropertiesSectionItemParams
{
  private bool displaySecondaryPropertyEnabled;

  #region Construction

  /// <summary>
  /// Parameterless constructor for XmlSerializer. The flag starts out false.
  /// </summary>
  public DirectoryPropertiesSectionItemPrimarySecondaryParams()
  {
  }

  public DirectoryPropertiesSectionItemPrimarySecondaryParams(bool displaySecondaryPropertyEnabled)
  {
    this.displaySecondaryPropertyEnabled = displaySecondaryPropertyEnabled;
  }

  #endregion

  #region Members

  #region Properties

  /// <summary>
  /// This attribute is written for both true and false, so a stored configuration always states the
  /// flag explicitly.
  /// </summary>
  [XmlAttribute("DisplaySecondaryPropertyEnabled")]
  public bool DisplaySecondaryPropertyEnabled
  {
    get { return displaySecondaryPropertyEnabled; }
    set { displaySecondaryPropertyEnabled = value; }
  }

  #endregion

  #endregion

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType => Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.PrimarySecondary;

  /// <summary>
  /// The options argument is not used. The DTO carries only the flag.
  /// </summary>
  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options) {
    return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemPrimarySecondaryParamsDto() {
      DisplaySecondaryProperty = DisplaySecondaryPropertyEnabled ,
    };
  }

  public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto) {
    // A direct cast, so passing a DTO of another subtype throws InvalidCastException.
    var primarySecondaryParamsDto = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemPrimarySecondaryParamsDto)dto;
    DisplaySecondaryPropertyEnabled = primarySecondaryParamsDto.DisplaySecondaryProperty;
  }
}
