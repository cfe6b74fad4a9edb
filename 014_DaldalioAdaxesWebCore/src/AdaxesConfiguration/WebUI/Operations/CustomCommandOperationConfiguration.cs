/*
 * Holds the web UI configuration of an operation that runs a custom command: the shared options of
 * OperationConfiguration plus the command's id, its descriptive data, its settings and a flag to
 * reset those settings to default. OperationType is always the custom value, so the converter maps
 * every custom operation to this class, and each instance tells its command apart by
 * CustomCommandId.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  public class CustomCommandOperationConfiguration : OperationConfiguration
  {
    private readonly Guid customCommandId;
    private readonly CustomCommandDto customCommandInfo;
    private readonly CustomCommandSettings settings;
    private readonly bool resetSettingsToDefault;

    public CustomCommandOperationConfiguration(
      bool enabled, 
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
      int? groupIndex, 
      int? orderPriority,
      Guid customCommandId, 
      CustomCommandDto customCommandInfo, 
      CustomCommandSettings settings, 
      bool resetSettingsToDefault)
      : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.customCommandId = customCommandId;
      this.customCommandInfo = customCommandInfo;
      // A null settings argument is replaced by a CustomCommandSettings built from null, so
      // Settings is never null.
      this.settings = settings ?? new CustomCommandSettings(null);
      this.resetSettingsToDefault = resetSettingsToDefault;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CUSTOM;

    /// <summary>
    /// Creates a new instance with the new enabled flag and visibility lists; id, command data,
    /// settings and the reset flag are passed on from this object, and because Settings is already
    /// non-null the fallback above is not hit again.
    /// </summary>
    public override OperationConfiguration ReplaceCustomizations(OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled)
    {
      return new CustomCommandOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, CustomCommandId, CustomCommandInfo, Settings, ResetSettingsToDefault);
    }

    public Guid CustomCommandId => customCommandId;

    /// <summary>
    /// Serialized under the JSON name "$$customCommandInfo" instead of the property name.
    /// </summary>
    [JsonProperty("$$customCommandInfo")]
    public CustomCommandDto CustomCommandInfo => customCommandInfo;

    public CustomCommandSettings Settings => settings;
    
    public bool ResetSettingsToDefault => resetSettingsToDefault;
  }
}
