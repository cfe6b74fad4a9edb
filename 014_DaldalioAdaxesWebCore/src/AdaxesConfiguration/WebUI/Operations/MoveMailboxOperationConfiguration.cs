/*
 * Holds the web UI configuration of the move-mailbox operation: the shared options of
 * OperationConfiguration plus one Exchange mailbox move settings object. OperationType is fixed to
 * the move-mailbox value, which OperationConfigurationJsonConverter maps back to this class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  public class MoveMailboxOperationConfiguration : OperationConfiguration
  {
    /// <summary>
    /// Assigned only in the constructor and exposed through MoveMailboxSettings; null is stored as
    /// null.
    /// </summary>
    private MoveExchangeMailboxSettings moveMailboxSettings;

    public MoveMailboxOperationConfiguration(bool enabled,
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
      OperationGridViewCustomization[] gridViewVisibilityCustomizations,
      int? groupIndex,
      int? orderPriority,
      MoveExchangeMailboxSettings moveMailboxSettings)
      : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.moveMailboxSettings = moveMailboxSettings;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE_MAILBOX;

    /// <summary>
    /// Returns a new instance with the given enabled flag and visibility lists, keeping group
    /// index, order priority and the move settings of this object.
    /// </summary>
    public override OperationConfiguration ReplaceCustomizations(OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled)
    {
      return new MoveMailboxOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, MoveMailboxSettings);
    }

    public MoveExchangeMailboxSettings MoveMailboxSettings => moveMailboxSettings;
  }
}
