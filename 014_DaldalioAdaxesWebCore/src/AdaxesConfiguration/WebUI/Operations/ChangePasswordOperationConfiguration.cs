/*
 * Holds the web UI configuration of the change-password operation: the shared options kept by
 * OperationConfiguration plus a custom message and change-password settings. OperationType is
 * fixed to the change-password value, which OperationConfigurationJsonConverter maps back to this
 * class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using System.Diagnostics.CodeAnalysis;


namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  public class ChangePasswordOperationConfiguration : OperationConfiguration
  {
    private readonly CustomMessage customMessage;
    private readonly ChangePasswordSettings parameters;

    public ChangePasswordOperationConfiguration(
        bool enabled, 
        OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
        OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
        int? groupIndex, 
        int? orderPriority, 
        CustomMessage customMessage,
        ChangePasswordSettings parameters)
        : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.customMessage = customMessage;
      this.parameters = parameters;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE_PASSWORD;

    /// <summary>
    /// Returns a new instance instead of changing this one. Only the enabled flag and the two
    /// visibility lists come from the arguments; group index, order priority, custom message and
    /// settings are taken from this object, so passing null lists yields empty ones while
    /// everything else is kept.
    /// </summary>
    public override OperationConfiguration ReplaceCustomizations(
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
      bool enabled)
    {
      return new ChangePasswordOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, CustomMessage, Parameters);
    }

    public CustomMessage CustomMessage => customMessage;

    public ChangePasswordSettings Parameters => parameters;
  }
}
