/*
 * Holds the settings of the edit-Exchange-properties operation as an array of per-recipient-type
 * entries, added to the shared base data. ReplaceCustomizations builds a new instance with new
 * visibility data and a new enabled flag, and keeps the group, the order and that array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using System.Diagnostics.CodeAnalysis;


namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  /// <summary>
  /// Settings for the edit-Exchange-properties operation. A null recipient type array becomes an
  /// empty one, so RecipientTypeSettings is never null.
  /// </summary>
  public class EditExchangePropertiesOperationConfiguration : OperationConfiguration
  {
    private ExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

    public EditExchangePropertiesOperationConfiguration(
      bool enabled, 
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
      int? groupIndex, 
      int? orderPriority, 
      ExchangePropertiesSettingsRecipientType[] recipientTypeSettings)
      : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      // The array is stored as a plain array, not a read-only wrapper, so callers can replace its
      // elements.
      this.recipientTypeSettings = recipientTypeSettings ?? new ExchangePropertiesSettingsRecipientType[] { };
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_EXCHANGE_PROPERTIES;
    
    public override OperationConfiguration ReplaceCustomizations(
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations,
      bool enabled)
    {
      // The same array instance is passed on, so this object and its copy share it, and a change
      // made through either shows in both.
      return new EditExchangePropertiesOperationConfiguration(
        enabled,
        objectTypeVisibilityCustomizations,
        gridViewVisibilityCustomizations,
        GroupIndex,
        OrderPriority,
        RecipientTypeSettings);
    }

    public ExchangePropertiesSettingsRecipientType[] RecipientTypeSettings
    {
      // Returns the stored array itself, not a copy.
      get { return recipientTypeSettings; }
    }
  }
}
