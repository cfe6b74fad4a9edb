/*
 * Represents a web-interface action that creates a new object of a set type in a selected
 * container through a form, and converts it to and from CreateObjectActionDto. It stores the
 * object type, a flag for showing the object after creation, and a summary customization; the
 * container selection and the form come from the base. FromDto lets the base read its part first,
 * then copies the scalar values. It merges the location, form and summary into their existing
 * instances only when the DTO carries them.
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
  public class CreateObjectAction : TargetContainerFormAction
  {
    /// <summary>
    /// Stays null until it is set, because nothing here gives it a default, so ToDto can pass null
    /// on to the DTO.
    /// </summary>
    private string objectType;
    private bool isDisplayNewObject;
    private SummarySettingsCustomization summary = new SummarySettingsCustomization();

    [XmlAttribute("objectType")]
    public string ObjectType
    {
      get
      {
        return this.objectType;
      }
      set
      {
        this.objectType = value;
      }
    }

    [XmlAttribute("isDisplayNewObject")]
    public bool IsDisplayNewObject
    {
      get
      {
        return this.isDisplayNewObject;
      }
      set
      {
        this.isDisplayNewObject = value;
      }
    }

    [XmlIgnore]
    public SummarySettingsCustomization Summary
    {
      get
      {
        // Creates a summary when the field is null, so ToDto and FromDto always work on an
        // instance.
        return this.summary ?? (this.summary = new SummarySettingsCustomization());
      }
      set
      {
        this.summary = value;
      }
    }

    [XmlElement("summary", Namespace = "http://daldalio.com/adaxes")]
    public SummarySettingsCustomization SummaryInternal
    {
      get
      {
        // Raw field for XmlSerializer; when it is null, no summary element is written.
        return this.summary;
      }
      set
      {
        this.summary = value;
      }
    }

    [XmlIgnore]
    public override ActionType ActionType
    {
      get
      {
        return ActionType.Create;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      CreateObjectActionDto createObjectActionDto = new CreateObjectActionDto();
      this.FillDtoCore((ActionDtoBase) createObjectActionDto, options);
      // Unlike the copy action, this action has no object selection, only the target container.
      createObjectActionDto.LocationSelection = this.TargetContainerSelection.ToDto(options);
      createObjectActionDto.FormCustomization = this.FormCustomization.ToDto(options);
      createObjectActionDto.ObjectType = this.ObjectType;
      createObjectActionDto.ShowObjectAfterCreation = this.IsDisplayNewObject;
      createObjectActionDto.Summary = this.Summary.ToDto(options);
      return (ActionDtoBase) createObjectActionDto;
    }

    public override void FromDto(
      ActionDtoBase dto,
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
    {
      base.FromDto(dto, customCommandsInfo);
      CreateObjectActionDto createObjectActionDto = (CreateObjectActionDto) dto;
      this.ObjectType = createObjectActionDto.ObjectType;
      this.IsDisplayNewObject = createObjectActionDto.ShowObjectAfterCreation;
      // Each nested part is merged only when present, so a partial DTO leaves the missing parts
      // unchanged.
      if (createObjectActionDto.LocationSelection != null)
        this.TargetContainerSelection.FromDto(createObjectActionDto.LocationSelection);
      if (createObjectActionDto.FormCustomization != null)
        this.FormCustomization.FromDto(createObjectActionDto.FormCustomization);
      if (createObjectActionDto.Summary == null)
        return;
      this.Summary.FromDto(createObjectActionDto.Summary);
    }
  }
}
