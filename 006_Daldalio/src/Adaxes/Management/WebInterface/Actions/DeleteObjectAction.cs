/*
 * Represents a web-interface action that deletes the selected target object. It has no settings of
 * its own, so its DTO holds only the shared base fields and the object selection, and FromDto is
 * left to the base.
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
  public class DeleteObjectAction : TargetObjectAction
  {
    [XmlIgnore]
    public override ActionType ActionType
    {
      get
      {
        return ActionType.Delete;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      DeleteObjectActionDto deleteObjectActionDto = new DeleteObjectActionDto();
      this.FillDtoCore((ActionDtoBase) deleteObjectActionDto, options);
      ((TargetObjectActionDtoBase) deleteObjectActionDto).ObjectSelection = this.TargetObjectSelection.ToDto(options);
      return (ActionDtoBase) deleteObjectActionDto;
    }
  }
}
