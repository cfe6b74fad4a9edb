/*
 * Keeps a parameters XML element whose kind is not recognized, so it can be written back
 * unchanged. None of its content reaches the DTO model, and nothing from a DTO changes it.
 */
using System.Xml;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

#pragma warning disable format

/// <summary>
/// Instances are created from the raw element that the holder's UknownElements setter receives.
/// </summary>
internal class DirectoryPropertiesSectionItemUnknownParams : DirectoryPropertiesSectionItemParams
{
  /// <summary>
  /// Readonly, and set only by the constructor. It is null if the constructor was given null.
  /// </summary>
  private readonly XmlElement xmlElement;

  #region Construction

  public DirectoryPropertiesSectionItemUnknownParams(XmlElement xmlElement)
  {
    this.xmlElement = xmlElement;
  }

  #endregion

  #region Members

  #region Properties

  public XmlElement XmlElement => xmlElement;

  #endregion

  #endregion

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType => Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.Unknown;

  /// <summary>
  /// Returns an empty unknown-type DTO. The preserved element's content is not carried over.
  /// </summary>
  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options) {
    return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemUnknownParamsDto();
  }

  /// <summary>
  /// Deliberately does nothing, so applying a DTO never changes the preserved element.
  /// </summary>
  public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto) {
  }
}
