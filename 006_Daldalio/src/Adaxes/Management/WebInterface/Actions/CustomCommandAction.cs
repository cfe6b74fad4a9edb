/*
 * Represents a web-interface action that runs a custom command on a target object, with the
 * command identified by a GUID string. Its settings customization can only be converted to or from
 * a DTO together with the command's info. For that reason, both ToDto and FromDto look the command
 * up in the supplied dictionary by the parsed GUID. The typed getter creates the settings object
 * lazily, while the XML twin exposes the raw field.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;


#nullable enable
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
  public class CustomCommandAction : TargetObjectAction
  {
    /// <summary>
    /// Kept as text for the XML attribute. ToDto and FromDto parse it with new Guid, so it must
    /// hold a GUID string when they run.
    /// </summary>
    private string customCommandId;
    private CustomCommandSettingsCustomization settingsCustomization;

    [XmlAttribute("customCommandId")]
    public string CustomCommandId
    {
      get
      {
        return this.customCommandId;
      }
      set
      {
        this.customCommandId = value;
      }
    }

    [XmlIgnore]
    public CustomCommandSettingsCustomization SettingsCustomization
    {
      get
      {
        return this.settingsCustomization ?? (this.settingsCustomization = new CustomCommandSettingsCustomization());
      }
      set
      {
        this.settingsCustomization = value;
      }
    }

    [XmlElement("settingsCustomization", Namespace = "http://daldalio.com/adaxes")]
    public CustomCommandSettingsCustomization SettingsCustomizationInternal
    {
      get
      {
        return this.settingsCustomization;
      }
      set
      {
        this.settingsCustomization = value;
      }
    }

    [XmlIgnore]
    public override ActionType ActionType
    {
      get
      {
        return ActionType.CustomCommand;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      ExceptionHelper.ThrowIfNull<Dictionary<Guid, AdmCustomCommandInfo>>(customCommandsInfo, nameof (customCommandsInfo));
      AdmCustomCommandInfo customCommandInfo;
      // If the command is not in the dictionary, the method returns null instead of a DTO, so
      // callers have to handle a null result. Example: an id whose command is absent from
      // customCommandsInfo returns null before any DTO is built.
      if (!customCommandsInfo.TryGetValue(new Guid(this.CustomCommandId), out customCommandInfo))
        return (ActionDtoBase) null;
      CustomCommandActionDto customCommandActionDto = new CustomCommandActionDto();
      this.FillDtoCore((ActionDtoBase) customCommandActionDto, options);
      ((TargetObjectActionDtoBase) customCommandActionDto).ObjectSelection = this.TargetObjectSelection.ToDto(options);
      customCommandActionDto.CustomCommandId = new Guid(this.CustomCommandId);
      // The settings conversion receives the command info that was looked up, passed through its
      // interface.
      customCommandActionDto.SettingsCustomization = this.SettingsCustomization.ToDto((IAdmCustomCommandInfo) customCommandInfo);
      return (ActionDtoBase) customCommandActionDto;
    }

    public override void FromDto(
      ActionDtoBase dto,
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
    {
      base.FromDto(dto, customCommandsInfo);
      CustomCommandActionDto customCommandActionDto = (CustomCommandActionDto) dto;
      // Formats the GUID as "D" (hyphenated, with no braces) in the invariant culture, so the
      // stored text parses again through new Guid here and in ToDto.
      this.CustomCommandId = customCommandActionDto.CustomCommandId.ToString("D", (IFormatProvider) CultureInfo.InvariantCulture);
      AdmCustomCommandInfo customCommandInfo;
      // Settings are merged only when the DTO has them and the command is in the dictionary;
      // otherwise the existing settings stay.
      if (customCommandActionDto.SettingsCustomization == null || !customCommandsInfo.TryGetValue(new Guid(this.CustomCommandId), out customCommandInfo))
        return;
      this.SettingsCustomization.FromDto(customCommandActionDto.SettingsCustomization, (IAdmCustomCommandInfo) customCommandInfo);
    }
  }
}
