/*
 * Holds the settings of a web-interface action that converts a target object's mailbox to another
 * type, in one form for XmlSerializer and in another for the DTO layer. The optional mailbox type
 * lives in one nullable field that two properties share: an int property for the XML attribute,
 * where -1 means no type, and a typed property for code. ToDto builds a ConvertMailboxActionDto
 * from the shared base fields, the target selection, the type and the settings. FromDto lets the
 * base read its part first and then reads the type and settings back.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


#nullable enable
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
  public class ConvertMailboxAction : TargetObjectAction
  {
    /// <summary>
    /// Null means no mailbox type has been chosen; in XML that is written as -1.
    /// </summary>
    private ADM_MAILBOXTYPEFORCONVERSION_ENUM? mailboxType;
    private ConvertMailboxSettingsCustomization settingsCustomization = new ConvertMailboxSettingsCustomization();

    /// <summary>
    /// Example: no chosen type reads as -1, and a type whose enum value is 2 reads as 2. Setting -1
    /// clears the type, and any other integer is cast to the enum as is.
    /// </summary>
    [XmlAttribute("mailboxType")]
    public int MailboxTypeInternal
    {
      get
      {
        return this.mailboxType.HasValue ? (int) this.mailboxType.Value : -1;
      }
      set
      {
        if (value == -1)
          this.mailboxType = new ADM_MAILBOXTYPEFORCONVERSION_ENUM?();
        else
          this.mailboxType = new ADM_MAILBOXTYPEFORCONVERSION_ENUM?((ADM_MAILBOXTYPEFORCONVERSION_ENUM) value);
      }
    }

    [XmlIgnore]
    public ADM_MAILBOXTYPEFORCONVERSION_ENUM? MailboxType
    {
      get
      {
        return this.mailboxType;
      }
      set
      {
        this.mailboxType = value;
      }
    }

    [XmlElement("settings", Namespace = "http://daldalio.com/adaxes")]
    public ConvertMailboxSettingsCustomization SettingsCustomization
    {
      get
      {
        return this.settingsCustomization;
      }
      set
      {
        // A missing settings element or a null assignment is replaced with defaults, so ToDto can
        // call ToDto on the settings without a null check.
        this.settingsCustomization = value ?? new ConvertMailboxSettingsCustomization();
      }
    }

    [XmlIgnore]
    public override ActionType ActionType
    {
      get
      {
        return ActionType.ConvertMailbox;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      ConvertMailboxActionDto convertMailboxActionDto = new ConvertMailboxActionDto();
      this.FillDtoCore((ActionDtoBase) convertMailboxActionDto, options);
      ((TargetObjectActionDtoBase) convertMailboxActionDto).ObjectSelection = this.TargetObjectSelection.ToDto(options);
      convertMailboxActionDto.MailboxType = this.MailboxType;
      convertMailboxActionDto.SettingsCustomization = this.SettingsCustomization.ToDto(options);
      return (ActionDtoBase) convertMailboxActionDto;
    }

    public override void FromDto(
      ActionDtoBase dto,
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
    {
      base.FromDto(dto, customCommandsInfo);
      ConvertMailboxActionDto convertMailboxActionDto = (ConvertMailboxActionDto) dto;
      this.MailboxType = convertMailboxActionDto.MailboxType;
      // A DTO without settings leaves the current settings as they are instead of resetting them.
      if (convertMailboxActionDto.SettingsCustomization == null)
        return;
      this.SettingsCustomization.FromDto(convertMailboxActionDto.SettingsCustomization);
    }
  }
}
