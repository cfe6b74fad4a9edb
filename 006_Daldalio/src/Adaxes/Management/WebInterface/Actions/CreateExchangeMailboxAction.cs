/*
 * Represents a web-interface action that creates an Exchange mailbox for a target object and
 * carries one block of parameter customization. Code gets that block read-only, while
 * XmlSerializer can set it, and a null element is replaced with defaults. The block is also added
 * to the list of child containers, after whatever the base adds. ToDto and FromDto map the target
 * selection and the parameters to and from CreateExchangeMailboxActionDto.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


#nullable enable
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
  public class CreateExchangeMailboxAction : TargetObjectAction
  {
    private CreateExchangeMailboxSettingsCustomization parametersCustomization = new CreateExchangeMailboxSettingsCustomization();

    public CreateExchangeMailboxAction()
    {
    }

    public CreateExchangeMailboxAction(
      Guid id,
      string displayName,
      string description,
      string confirmation,
      bool enabled)
      : base(id, displayName, description, confirmation, enabled)
    {
    }

    protected override void AddChildContainers(
      IList<ConfigurationSettingsContainer> children)
    {
      // The guard runs before the base call, so a null list fails here and the exception names
      // this method's argument.
      if (children == null)
        throw new ArgumentNullException(nameof (children));
      base.AddChildContainers(children);
      // Added after the base's entries, so the parameters container follows any containers the
      // base puts in the list.
      children.Add((ConfigurationSettingsContainer) this.parametersCustomization);
    }

    [XmlElement("parametersCustomization", Namespace = "http://daldalio.com/adaxes")]
    public CreateExchangeMailboxSettingsCustomization ParametersCustomizationInternal
    {
      get
      {
        return this.parametersCustomization;
      }
      set
      {
        // Null becomes defaults, which keeps the field non-null for ParametersCustomization and
        // FromDto.
        this.parametersCustomization = value ?? new CreateExchangeMailboxSettingsCustomization();
      }
    }

    [XmlIgnore]
    public CreateExchangeMailboxSettingsCustomization ParametersCustomization
    {
      get
      {
        return this.parametersCustomization;
      }
    }

    [XmlIgnore]
    public override ActionType ActionType
    {
      get
      {
        return ActionType.CreateExchangeMailbox;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      CreateExchangeMailboxActionDto mailboxActionDto = new CreateExchangeMailboxActionDto();
      this.FillDtoCore((ActionDtoBase) mailboxActionDto, options);
      ((TargetObjectActionDtoBase) mailboxActionDto).ObjectSelection = this.TargetObjectSelection.ToDto(options);
      mailboxActionDto.ParametersCustomization = this.ParametersCustomization?.ToDto(options);
      return (ActionDtoBase) mailboxActionDto;
    }

    public override void FromDto(
      ActionDtoBase dto,
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
    {
      base.FromDto(dto, customCommandsInfo);
      CreateExchangeMailboxActionDto mailboxActionDto = (CreateExchangeMailboxActionDto) dto;
      // If the DTO has no parameters, the current customization stays as it is.
      if (mailboxActionDto.ParametersCustomization == null)
        return;
      // Writes into the existing instance instead of replacing it, so the object that
      // AddChildContainers hands out is still the one holding the data.
      this.parametersCustomization.FromDto(mailboxActionDto.ParametersCustomization);
    }
  }
}
