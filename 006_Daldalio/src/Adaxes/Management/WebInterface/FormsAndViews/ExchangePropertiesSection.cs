/*
 * Settings for the Exchange mail properties section, which support two XML forms: one legacy
 * parameters element, and an array of per-recipient-type settings. ToDto uses the array when it
 * has entries. Otherwise it expands the legacy parameters into one enabled entry for each
 * recipient type other than None. FromDto fills only the array and leaves the legacy parameters
 * untouched. The public properties add behavior over the raw fields, while the Internal properties
 * expose the fields directly for the serializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

#pragma warning disable format

/// <summary>
/// Configuration settings for section shown when the user
/// views and, optionally, edits exchange mail properties.
/// </summary>
public class ExchangePropertiesSection : DirectoryObjectViewSection
{
  private bool isEditable;
  /// <summary>
  /// Null when no legacy parameters element was read and Parameters has never been read.
  /// </summary>
  private ExchangePropertiesSettings parameters;
  /// <summary>
  /// Null means never set, which is kept apart from an empty array here. RecipientTypeSettings
  /// hides that difference by returning an empty array for null.
  /// </summary>
  private ExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

  #region Construction

  public ExchangePropertiesSection()
  {
  }

  public ExchangePropertiesSection(string title, string description, bool hiddenByDefault, bool isEditable)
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
  /// Gets or sets the settings controlling the visibility of Exchange features
  /// in the web interface and their behavior.
  /// </summary>
  [XmlIgnore]
  [Obsolete("Property Parameters is deprecated, use IAdmWebUIExchangePropertiesSection2.RecipientTypeSettings instead.")]
  public ExchangePropertiesSettings Parameters
  {
    // Reading this creates empty settings the first time. After that, ParametersInternal is
    // non-null, so a later serialization writes a parameters element.
    get { return parameters ?? (parameters = new ExchangePropertiesSettings()); }
    set { parameters = value; }
  }

  [XmlIgnore]
  public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettings
  {
    get { return GetRecipientTypeSettings(); }
    set { SetRecipientTypeSettings(value); }
  }

  #endregion

  #region XmlProperties

  /// <summary>
  /// Gets or sets the section parameters. For internal use.
  /// </summary>
  [XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
  public ExchangePropertiesSettings ParametersInternal
  {
    // Exposes the raw field with no lazy creation, so a section without legacy parameters writes
    // no parameters element.
    get { return parameters; }
    set { parameters = value; }
  }

  [XmlArray("recipientTypeSettings", Namespace = "http://daldalio.com/adaxes")]
  [XmlArrayItem("add", Type = typeof(ExchangePropertiesSettingsRecipientType))]
  public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettingsInternal
  {
    // Exposes the raw field with no null filtering, unlike the public setter.
    get { return recipientTypeSettings; }
    set { recipientTypeSettings = value; }
  }
  #endregion

  #endregion

  private ExchangePropertiesSettingsRecipientType[] GetRecipientTypeSettings() {
    // Never returns null. ToDto and FromDto depend on this when they read Length.
    if (recipientTypeSettings == null)
      return Array.Empty<ExchangePropertiesSettingsRecipientType>();
    return recipientTypeSettings;
  }

  private void SetRecipientTypeSettings(ExchangePropertiesSettingsRecipientType[] items) {
    //if the collection is set to null, then it is considered to be never initialized.
    if (items == null) {
      recipientTypeSettings = null;
    } else {
      //remove null items.
      recipientTypeSettings = Array.FindAll<ExchangePropertiesSettingsRecipientType>(
       items, delegate (ExchangePropertiesSettingsRecipientType item) {
         return item is not null;
       });
    }
  }

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.SectionType SectionType => Models.WebApp.WebInterfaceConfiguration.FormsAndViews.SectionType.ExchangeProperties;

  public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSectionDtoBase ToDto(WebInterfaceConvertToDtoOptions options) {
    var recipientTypeSettingsDtos = new List<Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesSettingsRecipientTypeDto>();

    // Any non-empty array takes priority, and the legacy parameters are then ignored completely.
    if (RecipientTypeSettings.Length > 0) {
      foreach (var recipientTypeSetting in RecipientTypeSettings) {
        // An entry with no settings passes null settings to CreateExchangeSettingsRecipientType.
        var exchangePropertiesSettingsDto = recipientTypeSetting.ExchangePropertiesSettings?.ToDto(recipientTypeSetting.RecipientType);
        recipientTypeSettingsDtos.Add(ExchangePropertiesSettings.CreateExchangeSettingsRecipientType(
            recipientTypeSetting.Enabled,
            recipientTypeSetting.RecipientType,
            exchangePropertiesSettingsDto));
      }
    }
    else if (Parameters != null) {
      // Handle old configuration format
      recipientTypeSettingsDtos = ToDtoLegacy();
    }

    return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.ExchangePropertiesSectionDto() {
      Id = Id,
      Title = Title,
      Description = Description,
      HiddenByDefault = HiddenByDefault,
      Editable = IsEditable,
      RecipientTypeSettings = recipientTypeSettingsDtos.ToArray()
    };
  }

  public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSectionDtoBase dto, List<DirectoryPropertiesSectionItem> unknownPropertyItems) {
    // Copies the fields shared by all sections before reading the Exchange-specific ones.
    FromDtoCore(dto);
    var exchangePropertiesSection = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.ExchangePropertiesSectionDto)dto;
    IsEditable = exchangePropertiesSection.Editable;
    // A null or empty array in the DTO leaves the current RecipientTypeSettings unchanged rather
    // than clearing them.
    if (!exchangePropertiesSection.RecipientTypeSettings.IsNullOrEmpty()) {
      // The current length is used only as a starting capacity. The list grows to the DTO's count.
      var list = new List<ExchangePropertiesSettingsRecipientType>(RecipientTypeSettings.Length);
      foreach (var recipientTypeSetting in exchangePropertiesSection.RecipientTypeSettings) {
        var exchangeParameters = new ExchangePropertiesSettings();
        // Each entry gets its own new settings object, filled from the DTO settings as they stand.
        exchangeParameters.FromDto(recipientTypeSetting.ExchangePropertiesSettings);
        list.Add(new ExchangePropertiesSettingsRecipientType(recipientTypeSetting.Enabled, recipientTypeSetting.RecipientType, exchangeParameters));
      }
      // Goes through the setter, which filters out nulls. The entries built above are never null.
      RecipientTypeSettings = list.ToArray();
    }
  }

  private List<Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesSettingsRecipientTypeDto> ToDtoLegacy() {
    var recipientTypeSettingsItems = new List<Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesSettingsRecipientTypeDto>();
    // Enum.GetValues returns the members sorted by value, which sets the order of the legacy
    // entries.
    var recipientTypes = Enum.GetValues(typeof(Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesRecipientType));

    foreach (Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesRecipientType recipientType in recipientTypes) {
      // None is skipped. Every other recipient type gets an entry that is always enabled and built
      // from the same legacy parameters.
      if (recipientType != Models.WebApp.WebInterfaceConfiguration.Exchange.ExchangePropertiesRecipientType.None) {
        var exchangePropertiesSettingsDto = Parameters?.ToDto(recipientType);
        recipientTypeSettingsItems.Add(ExchangePropertiesSettings.CreateExchangeSettingsRecipientType(
            true,
            recipientType,
            exchangePropertiesSettingsDto));
      }
    }
    return recipientTypeSettingsItems;
  }
}
