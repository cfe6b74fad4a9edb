/*
 * Phone-number parameters for a section item. They reuse the primary/secondary display flag from
 * the base class and add a link prefix string. ToDto and FromDto move both the flag and the prefix
 * to and from a phone-specific DTO, replacing the base class conversion entirely.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

#pragma warning disable format

public class DirectoryPropertiesSectionItemPhoneParams : DirectoryPropertiesSectionItemPrimarySecondaryParams
{
  private string linkPrefix;

  #region Construction

  public DirectoryPropertiesSectionItemPhoneParams()
  {
  }

  /// <summary>
  /// The base constructor stores the flag. The prefix is stored exactly as given, and null is
  /// accepted.
  /// </summary>
  public DirectoryPropertiesSectionItemPhoneParams(bool displaySecondaryPropertyEnabled, string linkPrefix)
    : base(displaySecondaryPropertyEnabled)
  {
    this.linkPrefix = linkPrefix;
  }

  #endregion

  #region Members

  #region Properties

  /// <summary>
  /// XmlSerializer leaves out the LinkPrefix attribute when the value is null. Reading it back then
  /// leaves linkPrefix null.
  /// </summary>
  [XmlAttribute("LinkPrefix")]
  public string LinkPrefix
  {
    get => linkPrefix;
    set => linkPrefix = value;
  }
  #endregion

  #endregion

  /// <summary>
  /// Overrides the base tag, so phone items report PhoneNumber rather than PrimarySecondary.
  /// </summary>
  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType =>
    Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.PhoneNumber;

  /// <summary>
  /// Builds the phone DTO instead of the base class DTO, so the prefix is carried along. The
  /// options argument is not used.
  /// </summary>
  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options)
  {
    return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemPhoneParamsDto()
    {
      DisplaySecondaryProperty = DisplaySecondaryPropertyEnabled,
      LinkPrefix = LinkPrefix,
    };
  }

  public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto)
  {
    // Casts to the phone DTO, which throws for any other DTO subtype. The base FromDto is not
    // called, so both values are assigned here.
    var phoneParamsDto = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemPhoneParamsDto)dto;
    DisplaySecondaryPropertyEnabled = phoneParamsDto.DisplaySecondaryProperty;
    LinkPrefix = phoneParamsDto.LinkPrefix;
  }
}
