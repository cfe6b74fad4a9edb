/*
 * Models how each web UI operation is configured and rebuilt from JSON. OperationConfiguration
 * keeps the options every operation shares: an enabled flag, per-object-type and per-grid-view
 * display modes, a group index and an order priority. Each subclass fixes or stores its
 * OperationType and may add its own settings. Instances are not changed after construction;
 * ReplaceCustomizations returns a copy with new visibility data instead.
 * OperationConfigurationJsonConverter reads an operation-type value and picks the concrete
 * subclass for it, and many plain operation types share SimpleOperationConfiguration.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
  /// <summary>
  /// Abstract base for all operation configurations. Subclasses must pass the shared options to the
  /// protected constructor and implement OperationType and ReplaceCustomizations.
  /// </summary>
  public abstract class OperationConfiguration
  {
    private readonly bool enabled;
    /// <summary>
    /// Not readonly, but assigned only in the constructor here; both lists are non-null after
    /// construction.
    /// </summary>
    private ReadOnlyCollection<OperationObjectTypeCustomization> objectTypeVisibilityCustomizations;
    private ReadOnlyCollection<OperationGridViewCustomization> gridViewVisibilityCustomizations;
    /// <summary>
    /// Both nullable values are stored and returned unchanged; nothing here supplies a default for
    /// null.
    /// </summary>
    private readonly int? groupIndex;
    private readonly int? orderPriority;

    public abstract ADM_WEBUI_OPERATION_TYPE_ENUM OperationType { get; }

    /// <summary>
    /// Each override returns a new object of its own class, taking enabled and both lists from the
    /// arguments and every other value from the current instance, so the original stays as it was.
    /// </summary>
    public abstract OperationConfiguration ReplaceCustomizations(
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
      bool enabled);

    protected OperationConfiguration(bool enabled, 
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
      OperationGridViewCustomization[] gridViewVisibilityCustomizations, 
      int? groupIndex,
      int? orderPriority)
    {
      this.enabled = enabled;
      // ReadOnlyCollection throws on a null list, so a null array is turned into an empty one
      // first; for example, passing null for both arrays gives two collections with Count 0. A
      // non-null array is wrapped, not copied.
      this.objectTypeVisibilityCustomizations = new ReadOnlyCollection<OperationObjectTypeCustomization>(objectTypeVisibilityCustomizations ?? new OperationObjectTypeCustomization[]{});
      this.gridViewVisibilityCustomizations = new ReadOnlyCollection<OperationGridViewCustomization>(gridViewVisibilityCustomizations ?? new OperationGridViewCustomization[]{});
      this.groupIndex = groupIndex;
      this.orderPriority = orderPriority;
    }

    public bool Enabled
    {
      get { return enabled; }
    }

    public ReadOnlyCollection<OperationObjectTypeCustomization> ObjectTypeVisibilityCustomizations
    {
      get { return objectTypeVisibilityCustomizations; }
    }

    public ReadOnlyCollection<OperationGridViewCustomization> GridViewVisibilityCustomizations
    {
      get { return gridViewVisibilityCustomizations; }
    }

    public int? GroupIndex
    {
      get { return groupIndex; }
    }

    public int? OrderPriority
    {
      get { return orderPriority; }
    }
  }

  /// <summary>
  /// Pairs one grid view component with the display mode the operation uses there; both values are
  /// set once in the constructor.
  /// </summary>
  public class OperationGridViewCustomization
  {
    private readonly ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent;
    private readonly ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode;

    public OperationGridViewCustomization(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent, ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode)
    {
      this.gridViewComponent = gridViewComponent;
      this.displayMode = displayMode;
    }

    public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent
    {
      get { return gridViewComponent; }
    }

    public ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode
    {
      get { return displayMode; }
    }
  }

  /// <summary>
  /// Pairs an object type string with the display mode the operation uses for objects of that type;
  /// the string is stored as given, including null.
  /// </summary>
  public class OperationObjectTypeCustomization
  {
    private readonly string objectType;
    private readonly ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode;

    public OperationObjectTypeCustomization(string objectType, ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode)
    {
      this.objectType = objectType;
      this.displayMode = displayMode;
    }

    public string ObjectType
    {
      get { return objectType; }
    }

    public ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode
    {
      get { return displayMode; }
    }
  }

  /// <summary>
  /// Configuration of the reset-password operation; OperationType is fixed to the reset-password
  /// value and it carries reset-password settings and a custom message. Note that the constructor
  /// takes settings before the message, the reverse of the change-password class.
  /// </summary>
  public class ResetPasswordOperationConfiguration : OperationConfiguration
  {
    private readonly Base.ResetPasswordSettings parameters;
    private readonly Base.CustomMessage customMessage;

    public ResetPasswordOperationConfiguration(
        bool enabled,
        OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
        OperationGridViewCustomization[] gridViewVisibilityCustomizations,
        int? groupIndex,
        int? orderPriority,
        Base.ResetPasswordSettings parameters,
        Base.CustomMessage customMessage)
        : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.parameters = parameters;
      this.customMessage = customMessage;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_PASSWORD;

    public override OperationConfiguration ReplaceCustomizations(
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations,
      bool enabled)
    {
      // Keeps group index, order priority, settings and message, replacing only the enabled flag
      // and the visibility lists.
      return new ResetPasswordOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, Parameters, CustomMessage);
    }

    public Base.ResetPasswordSettings Parameters => parameters;

    public Base.CustomMessage CustomMessage => customMessage;
  }

  /// <summary>
  /// Configuration of the restore-deleted-object operation, adding one restore settings object to
  /// the shared options.
  /// </summary>
  public class RestoreObjectOperationConfiguration : OperationConfiguration
  {
    private readonly Base.RestoreObjectSettings parameters;

    public RestoreObjectOperationConfiguration(
        bool enabled,
        OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
        OperationGridViewCustomization[] gridViewVisibilityCustomizations,
        int? groupIndex,
        int? orderPriority,
        Base.RestoreObjectSettings parameters)
        : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.parameters = parameters;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESTORE_DELETED_OBJECT;

    public override OperationConfiguration ReplaceCustomizations(
      OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, 
      OperationGridViewCustomization[] gridViewVisibilityCustomizations,
      bool enabled)
    {
      // Carries over group index, order priority and the restore settings, and takes the enabled
      // flag and visibility lists from the arguments.
      return new RestoreObjectOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, Parameters);
    }

    public Base.RestoreObjectSettings Parameters => parameters;
  }

  /// <summary>
  /// Configuration for operations with no extra settings; unlike the other subclasses it stores its
  /// operation type, so one class serves many types.
  /// </summary>
  public class SimpleOperationConfiguration : OperationConfiguration
  {
    private readonly ADM_WEBUI_OPERATION_TYPE_ENUM operationType;

    public SimpleOperationConfiguration(ADM_WEBUI_OPERATION_TYPE_ENUM operationType, bool enabled, 
        OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations,
        int? groupIndex, int? orderPriority)
        : base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
    {
      this.operationType = operationType;
    }

    public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType => operationType;

    /// <summary>
    /// Passes the stored OperationType into the copy, so a copy of a delete configuration is still
    /// a delete configuration.
    /// </summary>
    public override OperationConfiguration ReplaceCustomizations(OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations, OperationGridViewCustomization[] gridViewVisibilityCustomizations, bool enabled)
    {
      return new SimpleOperationConfiguration(OperationType, enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority);
    }
  }

#region ===== OperationConfigurationJsonConverter ==============

  /// <summary>
  /// JSON converter for the abstract OperationConfiguration, keyed by the operation-type enum, that
  /// supplies the concrete class to create for each type value.
  /// </summary>
  public class OperationConfigurationJsonConverter
    : AbstractClassConverter<OperationConfiguration, ADM_WEBUI_OPERATION_TYPE_ENUM>
  {
    /// <summary>
    /// Gives the name of the OperationType property, built with nameof so it follows a rename of
    /// that property.
    /// </summary>
    protected override string PropertyName => nameof(OperationConfiguration.OperationType);

    /// <summary>
    /// Maps an operation-type value to the class to build. For example,
    /// ADM_WEBUI_OPERATION_TYPE_CUSTOM gives CustomCommandOperationConfiguration, while DELETE,
    /// MOVE and RENAME all give SimpleOperationConfiguration.
    /// </summary>
    protected override Type TryDetermineType(ADM_WEBUI_OPERATION_TYPE_ENUM typeId)
    {
      switch (typeId)
      {
        // The view operation has no settings of its own and uses the simple class.
        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_VIEW:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_MEMBERS:
          return typeof(AddMembersOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_TO_GROUP:
          return typeof(AddToGroupOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE_PASSWORD:
          return typeof(ChangePasswordOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY:
          return typeof(CopyOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE:
          return typeof(CreateOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CUSTOM:
          return typeof(CustomCommandOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DELETE:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DISABLE_ACCOUNT:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ENABLE_ACCOUNT:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_GRANTADMINPERMISSIONS:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_INITIALIZECONTAINER:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_REFRESH:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_ACCOUNT:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_RESETEXPIRATION:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_UNLOCK_ACCOUNT:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_PASSWORD:
          return typeof(ResetPasswordOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_RESTARTMANAGEMENTSERVICE:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_RESTARTREFRESHSERVICE:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_RESTARTSERVICES:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESTORE_DELETED_OBJECT:
          return typeof(RestoreObjectOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_REVOKEADMINPERMISSIONS:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SEND_MAIL:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_SHOWDEPENDENCIES:
          return typeof(SimpleOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_MAILBOX:
          return typeof(CreateMailboxOperationConfiguration);

        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE_MAILBOX:
          return typeof(MoveMailboxOperationConfiguration);

        // Exchange operations with their own settings map to dedicated classes; the remaining
        // mailbox operations below share the simple class.
        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_EXCHANGE_PROPERTIES:
          return typeof(EditExchangePropertiesOperationConfiguration);

        // These six values fall through to one return, so each of them gives
        // SimpleOperationConfiguration.
        case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DELETE_MAILBOX:
        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_DELETEMAILBOXANDUSER:
        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_ENABLEMAILBOX:
        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_DISABLEMAILBOX:
        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_SHOWMAILBOXPERMISSIONS:
        case ADM_WEBUI_OPERATION_TYPE_ENUM.WEBUI_OPERATION_TYPE_STATISTICSSEARCH:
					return typeof(SimpleOperationConfiguration);

        // Any value not listed, including one added to the enum later, gives null instead of a
        // type.
        default:
          return null;
      }
    }
  }
#endregion ===== OperationConfigurationJsonConverter ===========
}
