using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Management.WebInterface.Common;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

/// <summary>
/// A directory object view section used to display the groups a directory object is a member of.
/// </summary>
public class MemberOfSection : DirectoryObjectViewSection
{
  private ManageMemberOfSettings manageMemberOfSettings;

  #region Construction

  /// <summary>
  /// Initializes a new instance of the class.
  /// </summary>
  public MemberOfSection()
  {
  }


  /// <summary>
  /// Initializes a new instance of the class using the specified values.
  /// </summary>
  /// <param name="title">The value to assign to the property.</param>
  /// <param name="description">The value to assign to the property.</param>
  /// <param name="hiddenByDefault">The value to assign to the property.</param>
  /// <param name="manageMemberOfSettings">The value to assign to the property.</param>
  /// <seealso cref="DirectoryObjectViewSection.Title"/>
  /// <seealso cref="DirectoryObjectViewSection.Description"/>
  /// <seealso cref="DirectoryObjectViewSection.HiddenByDefault"/>
  public MemberOfSection(string title, string description, bool hiddenByDefault, ManageMemberOfSettings manageMemberOfSettings)
      : base(title, description, hiddenByDefault)
  {
    this.manageMemberOfSettings = manageMemberOfSettings;
  }

  #endregion

  #region Public members

  #region Properties

  /// <summary>
  /// Gets or sets settings that control viewing users groups.
  /// </summary>
  [XmlIgnore]
  public ManageMemberOfSettings ManageMemberOfSettings
  {
    // Created on first read so callers never get null; the Internal property still returns null
    // until then, leaving the element out of the XML.
    get { return manageMemberOfSettings ?? (manageMemberOfSettings = new ManageMemberOfSettings()); }
    set { manageMemberOfSettings = value; }
  }

  #endregion // Properties

  #endregion

  #region XmlProperties

  /// <summary>
  /// Gets or sets manage member of Settings. For internal use.
  /// </summary>
  [XmlElement("manageMemberOfSettings", Namespace = "http://daldalio.com/adaxes")]
  public ManageMemberOfSettings ManageMemberOfSettingsInternal
  {
    // Raw field so an unset value is not serialized as an empty element.
    get { return manageMemberOfSettings; }
    set { manageMemberOfSettings = value; }
  }

  #endregion

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.SectionType SectionType => Models.WebApp.WebInterfaceConfiguration.FormsAndViews.SectionType.MemberOf;

  /// <summary>
  /// Adds the member-of settings as a child container after the base children.
  /// </summary>
  protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children) {
    if (children == null)
      throw new ArgumentNullException(nameof(children));

    base.AddChildContainers(children);


    // Uses the field, not the lazy property, so this adds null when the settings were never set or
    // read.
    children.Add((ConfigurationSettingsContainer)manageMemberOfSettings);
  }

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options) {
    return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.MemberOfSectionDto() {
      Id = Id,
      Title = Title,
      Description = Description,
      HiddenByDefault = HiddenByDefault,
      ManageMemberOfSettings = ManageMemberOfSettings?.ToDto(options)
    };
  }

  public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems) {
    FromDtoCore(dto);
    var memberOfSectionDto = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.MemberOfSectionDto)dto;
    // A null in the DTO keeps the current settings; otherwise they are updated in place.
    if (memberOfSectionDto.ManageMemberOfSettings is not null) {
      ManageMemberOfSettings.FromDto(memberOfSectionDto.ManageMemberOfSettings);
    }
  }
}
