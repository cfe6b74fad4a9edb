/*
 * Describes a web-interface action that copies a selected object into a selected container through
 * a form, and maps it to and from CopyObjectActionDto. The object type and the flag for showing
 * the new object are plain XML attributes. The copy settings and the summary each have a typed
 * property and an XML-facing twin, and each pair shares one field. The twins handle null
 * differently: the copy settings twin swaps null for defaults, while the summary stays null until
 * the typed Summary getter creates it. FromDto lets the base read its fields first, then
 * overwrites the type and flag and merges each nested part only when the DTO carries it.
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
  public class CopyObjectAction : TargetObjectContainerFormAction
  {
    private string objectType = (string) null;
    private bool isDisplayNewObject = false;
    private CopyObjectSettings copyObjectSettings = new CopyObjectSettings();
    private SummarySettingsCustomization summary = new SummarySettingsCustomization();

    public CopyObjectAction()
    {
    }

    /// <summary>
    /// Sets only the copy-specific attributes; the copy settings and summary keep the defaults from
    /// their field initializers.
    /// </summary>
    public CopyObjectAction(
      Guid id,
      string displayName,
      string description,
      string confirmation,
      bool enabled,
      string objectType,
      bool isDisplayNewObject)
      : base(id, displayName, description, confirmation, enabled)
    {
      this.objectType = objectType;
      this.isDisplayNewObject = isDisplayNewObject;
    }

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

    /// <summary>
    /// Shares its field with CopyObjectSettingsInternal, but only the XML-facing setter replaces
    /// null with defaults.
    /// </summary>
    [XmlIgnore]
    public CopyObjectSettings CopyObjectSettings
    {
      get
      {
        return this.copyObjectSettings;
      }
      set
      {
        this.copyObjectSettings = value;
      }
    }

    [XmlElement("copyObjectSettings", Namespace = "http://daldalio.com/adaxes")]
    public CopyObjectSettings CopyObjectSettingsInternal
    {
      get
      {
        return this.copyObjectSettings;
      }
      set
      {
        this.copyObjectSettings = value ?? new CopyObjectSettings();
      }
    }

    [XmlIgnore]
    public SummarySettingsCustomization Summary
    {
      get
      {
        // Creates a new summary if the field has been cleared, for example by a null assignment,
        // so callers such as ToDto always get an instance.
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
        // Returns the raw field, which may be null, and XmlSerializer then leaves out the summary
        // element.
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
        return ActionType.Copy;
      }
    }

    public override ActionDtoBase ToDto(
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
      WebInterfaceConvertToDtoOptions options)
    {
      CopyObjectActionDto copyObjectActionDto = new CopyObjectActionDto();
      this.FillDtoCore((ActionDtoBase) copyObjectActionDto, options);
      ((TargetObjectActionDtoBase) copyObjectActionDto).ObjectSelection = this.TargetObjectSelection.ToDto(options);
      ((TargetObjectContainerActionDtoBase) copyObjectActionDto).LocationSelection = this.TargetContainerSelection.ToDto(options);
      copyObjectActionDto.ObjectType = this.ObjectType;
      copyObjectActionDto.FormCustomization = this.FormCustomization.ToDto(options);
      copyObjectActionDto.ShowObjectAfterCreation = this.IsDisplayNewObject;
      // Copy settings convert without the options, unlike the other nested parts.
      copyObjectActionDto.CopyObjectSettings = this.CopyObjectSettings.ToDto();
      copyObjectActionDto.Summary = this.Summary.ToDto(options);
      return (ActionDtoBase) copyObjectActionDto;
    }

    public override void FromDto(
      ActionDtoBase dto,
      Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
    {
      base.FromDto(dto, customCommandsInfo);
      CopyObjectActionDto copyObjectActionDto = (CopyObjectActionDto) dto;
      this.ObjectType = copyObjectActionDto.ObjectType;
      this.IsDisplayNewObject = copyObjectActionDto.ShowObjectAfterCreation;
      // Each nested part is merged into its existing instance only when the DTO has it, so parts
      // missing from the DTO keep their current values.
      if (copyObjectActionDto.CopyObjectSettings != null)
        this.CopyObjectSettings.FromDto(copyObjectActionDto.CopyObjectSettings);
      if (copyObjectActionDto.FormCustomization != null)
        this.FormCustomization.FromDto(copyObjectActionDto.FormCustomization);
      if (copyObjectActionDto.Summary == null)
        return;
      this.Summary.FromDto(copyObjectActionDto.Summary);
    }
  }
}
