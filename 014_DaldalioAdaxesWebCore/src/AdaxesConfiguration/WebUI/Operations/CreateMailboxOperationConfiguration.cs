/*
 * Holds the web UI configuration of the create-mailbox operation: the shared options of
 * OperationConfiguration plus one Exchange mailbox creation settings object. OperationType is
 * fixed to the create-mailbox value, which OperationConfigurationJsonConverter maps back to this
 * class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  public class CreateMailboxOperationConfiguration : OperationConfiguration
  {
    /// <summary>
    /// Assigned only in the constructor and exposed through CreateMailboxSettings; a null argument
    /// is stored as null.
    /// </summary>
    private CreateExchangeMailboxSettings createMailboxSettings;

    public CreateMailboxOperationConfiguration(bool enabled,
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
      OperationGridViewCustomization[] gridViewVisibilityCustomizations,
      int? groupIndex,
      int? orderPriority,
      CreateExchangeMailboxSettings createMailboxSettings)
      : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.createMailboxSettings = createMailboxSettings;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_MAILBOX;

    /// <summary>
    /// Builds a new instance with the given enabled flag and visibility lists, carrying over group
    /// index, order priority and the mailbox settings from this object.
    /// </summary>
    public override OperationConfiguration ReplaceCustomizations(OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled)
    {
      return new CreateMailboxOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, CreateMailboxSettings);
    }

    public CreateExchangeMailboxSettings CreateMailboxSettings => createMailboxSettings;
  }
}
