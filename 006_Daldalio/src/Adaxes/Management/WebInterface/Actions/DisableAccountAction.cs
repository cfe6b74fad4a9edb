/*
 * Represents a web-interface action that disables the account of a target object. It adds no
 * settings, so conversion to DisableAccountActionDto fills only the shared base fields and the
 * object selection. Reading a DTO back is left to the base.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


#nullable enable
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
  public class DisableAccountAction : TargetObjectAction
  {
    public DisableAccountAction()
    {
    }

    /// <summary>
    /// Passes every argument to the base, since this class has no state of its own to set.
    /// </summary>
    public DisableAccountAction(
      Guid id,
      string displayName,
      string description,
      string confirmation,
      bool enabled)
      : base(id, displayName, description, confirmation, enabled)
    {
    }

    [XmlIgnore]
    public override ActionType ActionType
    {
      get
      {
        return ActionType.DisableAccount;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      DisableAccountActionDto disableAccountActionDto = new DisableAccountActionDto();
      this.FillDtoCore((ActionDtoBase) disableAccountActionDto, options);
      ((TargetObjectActionDtoBase) disableAccountActionDto).ObjectSelection = this.TargetObjectSelection.ToDto(options);
      return (ActionDtoBase) disableAccountActionDto;
    }
  }
}
