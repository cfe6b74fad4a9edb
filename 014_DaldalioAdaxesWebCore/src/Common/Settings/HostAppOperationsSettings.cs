/*
 * Records which directory operations, object types and properties the host application permits.
 * Each permission lives in a restrictor object that a derived class configures from the web
 * interface configuration. The derived class calls InitFromOperations. Each enabled operation
 * either calls SetIsAllowed on its restrictor directly or goes to a virtual or abstract InitFrom
 * hook, which may also consult the configuration. Callers then query the result through the
 * explicit IHostAppOperationsSettings properties and through IsPropertyAllowed and
 * IsObjectTypeReadable. HostAppSettingsExtensions.ReadableOnly uses that readability check to
 * filter an array of directory objects.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Core.Common.Settings;

// should be derived
public abstract class HostAppOperationsSettings : IHostAppOperationsSettings
{
    /// <summary>
    /// Object types accepted by IsObjectTypeReadable, compared without regard to case.
    /// AddReadableObjectType fills it and also adds inetOrgPerson whenever user is added.
    /// </summary>
    protected readonly HashSet<string> ReadableObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Property names accepted by IsPropertyAllowed, also compared without regard to case. Only
    /// derived classes add to it.
    /// </summary>
    protected readonly PropertyNameHashSet AllowedProperties = new PropertyNameHashSet();
    /// <summary>
    /// One restrictor per operation. The fields are readonly and created here, so the interface
    /// properties always return these same instances. Initialization only changes their state.
    /// AddMember is switched on by both the AddMembers and the AddToGroup operations.
    /// </summary>
    protected readonly ConfigurationRestrictorOperation AddMember = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation RemoveMember = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation ChangePassword = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation ResetPassword = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation Copy = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation Export = new ConfigurationRestrictorOperation();
    /// <summary>
    /// Create, Modify, ExecuteCustomCommand, ConvertMailbox and ExchangeProperties use restrictor
    /// types that hold more than an allowed flag. ExecuteCustomCommand collects command
    /// identifiers, and ConvertMailbox collects allowed conversion types.
    /// </summary>
    protected readonly ConfigurationRestrictorCreateOperation Create = new ConfigurationRestrictorCreateOperation();
    protected readonly ConfigurationRestrictorOperation EnableAccount = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation DisableAccount = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation Delete = new ConfigurationRestrictorOperation();

    protected readonly ConfigurationRestrictorCustomCommandOperation ExecuteCustomCommand =
        new ConfigurationRestrictorCustomCommandOperation();

    protected readonly ConfigurationRestrictorModifyOperation Modify = new ConfigurationRestrictorModifyOperation();
    /// <summary>
    /// Switched on by the AdvancedParameters operation type, separately from Modify. Modify is left
    /// to the derived Edit hook.
    /// </summary>
    protected readonly ConfigurationRestrictorOperation ModifyUserAdvancedParams = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation CreateMailbox = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation DeleteMailbox = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation MoveMailbox = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation EnableEmailAddress = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation DeleteEmailAddress = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorConvertMailboxOperation ConvertMailbox =
        new ConfigurationRestrictorConvertMailboxOperation();

    /// <summary>
    /// This class never configures ExchangeProperties. Only the derived
    /// InitFromEditExchangePropertiesConfiguration hook can, and IsMailboxStoragesAllowed reads its
    /// MailboxStorages part.
    /// </summary>
    protected readonly ConfigurationRestrictorExchangePropertiesOperation ExchangeProperties =
        new ConfigurationRestrictorExchangePropertiesOperation();

    protected readonly ConfigurationRestrictorOperation Move = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation ResetAccount = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation SendMail = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation SendSms = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation UnlockAccount = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation RestoreDeletedObjects = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation ExportVCard = new ConfigurationRestrictorOperation();
    protected readonly ConfigurationRestrictorOperation AddToBasket = new ConfigurationRestrictorOperation();

    protected readonly ConfigurationRestrictorOperation ResetMfa = new ConfigurationRestrictorOperation();

    /// <summary>
    /// Name of the directory property used for user pictures. It is thumbnailPhoto unless a derived
    /// class assigns another name.
    /// </summary>
    protected string UserImageProperty = "thumbnailPhoto";
    /// <summary>
    /// ReportsSettings and the feature flags below are never set in this class. They keep the
    /// language defaults, null and false, until a derived class assigns them.
    /// </summary>
    protected IConfigurationRestrictorReportsSettings ReportsSettings;
    protected bool PasswordSelfServiceEnabled;
    protected bool ReportsEnabled;
    protected bool BasketEnabled;
    protected bool FavoritesEnabled;
    protected bool ApprovalsEnabled;
    protected bool ServiceNotificationsEnabled;

    /// <summary>
    /// Field initializers run before any constructor body, so every restrictor already exists when
    /// a derived constructor starts reading configuration.
    /// </summary>
    protected HostAppOperationsSettings()
    {
    }

    #region Operation initing

    /// <summary>
    /// Abstract hooks for operations whose settings depend on the configuration. InitFromOperations
    /// calls each one for an enabled operation of the matching type, and the derived class decides
    /// what to configure. The Create and Exchange-properties hooks receive the operation already
    /// cast to its specific DTO class.
    /// </summary>
    protected abstract void InitFromCopyOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration);
    protected abstract void InitFromCreateOperation(CreateOperationDto operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration);
    protected abstract void InitFromModifyOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration);
    protected abstract void InitFromEditExchangePropertiesConfiguration(
        EditExchangePropertiesOperationDto operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration);
    protected abstract void InitFromRenameOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration);

    /// <summary>
    /// Walks the operations in list order and switches on the restrictors for each enabled one. It
    /// then allows every enabled custom command whose info is present and not itself disabled. Both
    /// arguments must be non-null. The Operations and CustomCommands.Items collections are read
    /// without null checks.
    /// </summary>
    protected void InitFromOperations(OperationsSettingsDto operationsSettings,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operationsSettings == null)
        {
            throw new ArgumentNullException("operationsSettings");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        foreach (OperationDtoBase operation in operationsSettings.Operations)
        {
            // A disabled operation grants nothing, so a disabled entry has the same effect as a
            // missing one.
            if (!operation.Enabled)
                continue;

            switch (operation.Type)
            {
                // Operations that need only an on switch call SetIsAllowed directly. The rest go
                // through a virtual or abstract hook, so a derived class can make the grant depend
                // on the operation or configuration.
                case OperationType.AddMembers:
                    InitFromAddMemberOperation(operation, configuration);
                    break;
                case OperationType.RemoveMembers:
                    InitFromRemoveMemberOperation(operation, configuration);
                    break;
                // Adding an object to a group ends in the same AddMember.SetIsAllowed call as
                // adding members.
                case OperationType.AddToGroup:
                    InitFromAddToGroupOperation(operation, configuration);
                    break;
                case OperationType.ChangePassword:
                    // This case and the other direct cases below grant permission just by being
                    // present and enabled. Nothing in their operation DTOs is read.
                    ChangePassword.SetIsAllowed();
                    break;
                case OperationType.Copy:
                    InitFromCopyOperation(operation, configuration);
                    break;
                case OperationType.Create:
                    // The casts for Create, EditExchangeProperties and ConvertMailbox assume the
                    // operation type matches the DTO class. A mismatch throws InvalidCastException
                    // and ends the whole initialization partway through.
                    var aOperation = (CreateOperationDto) operation;
                    InitFromCreateOperation(aOperation, configuration);
                    break;
                case OperationType.Delete:
                    InitFromDeleteOperation(operation, configuration);
                    break;
                case OperationType.Export:
                    Export.SetIsAllowed();
                    break;
                case OperationType.DisableAccount:
                    InitFromDisableAccountOperation(operation, configuration);
                    break;
                case OperationType.Edit:
                    InitFromModifyOperation(operation, configuration);
                    break;
                case OperationType.AdvancedParameters:
                    ModifyUserAdvancedParams.SetIsAllowed();
                    break;
                case OperationType.EnableAccount:
                    InitFromEnableAccountOperation(operation, configuration);
                    break;
                case OperationType.CreateMailbox:
                    InitFromCreateMailboxOperation(operation, configuration);
                    break;
                case OperationType.MoveMailbox:
                    MoveMailbox.SetIsAllowed();
                    break;
                case OperationType.DeleteMailbox:
                    DeleteMailbox.SetIsAllowed();
                    break;
                // The email-address variants for users and for groups share the EnableEmailAddress
                // restrictor.
                case OperationType.EstablishEmailAddress:
                case OperationType.EstablishEmailAddressOnGroup:
                    InitFromEnableEmailAddressOperation(operation, configuration);
                    break;
                case OperationType.DeleteEmailAddress:
                    DeleteEmailAddress.SetIsAllowed();
                    break;
                case OperationType.EditExchangeProperties:
                    var exchangePropertiesOperation = (EditExchangePropertiesOperationDto)operation;
                    InitFromEditExchangePropertiesConfiguration(exchangePropertiesOperation, configuration);
                    break;
                case OperationType.Move:
                    Move.SetIsAllowed();
                    break;
                case OperationType.Rename:
                    InitFromRenameOperation(operation, configuration);
                    break;
                case OperationType.ResetAccount:
                    ResetAccount.SetIsAllowed();
                    break;
                case OperationType.ResetPassword:
                    ResetPassword.SetIsAllowed();
                    break;
                case OperationType.SendEmail:
                    SendMail.SetIsAllowed();
                    break;
                case OperationType.SendSms:
                    SendSms.SetIsAllowed();
                    break;
                case OperationType.UnlockAccount:
                    UnlockAccount.SetIsAllowed();
                    break;
                case OperationType.RestoreDeletedObject:
                    RestoreDeletedObjects.SetIsAllowed();
                    break;
                // View switches on no restrictor in this class.
                case OperationType.View:
                    break;
                case OperationType.ExportVCard:
                    ExportVCard.SetIsAllowed();
                    break;
                case OperationType.AddToBasket:
                    AddToBasket.SetIsAllowed();
                    break;
                case OperationType.ConvertMailbox:
                    // Only the Settings part of a convert-mailbox operation is used, and the
                    // configuration is not passed on. InitFromConvertMailboxSettings throws if
                    // Settings is null.
                    var settings = ((ConvertMailboxOperationDto) operation).Settings;
                    InitFromConvertMailboxSettings(settings);
                    break;
                case OperationType.ResetMfa:
                    ResetMfa.SetIsAllowed();
                    break;
                // Operation types not listed above are ignored, not rejected.
                default:
                    break;
            }
        }

        // Custom commands are allowed one at a time by identifier. A command counts only if its
        // entry is enabled and its CustomCommandInfo exists and is not disabled.
        foreach (CustomCommandOperationDto customCommand in operationsSettings.CustomCommands.Items)
        {
            if (customCommand.Enabled && customCommand.CustomCommandInfo != null &&
                !customCommand.CustomCommandInfo.Disabled)
            {
                ExecuteCustomCommand.AddAllowedCustomCommand(customCommand.CustomCommandId);
            }
        }
    }

    /// <summary>
    /// The virtual single-operation hooks below share one pattern: reject null arguments, then
    /// switch on one restrictor. An override can replace the grant with its own logic, or call the
    /// base to keep it.
    /// </summary>
    protected virtual void InitFromAddMemberOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        AddMember.SetIsAllowed();
    }

    protected virtual void InitFromRemoveMemberOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        RemoveMember.SetIsAllowed();
    }

    /// <summary>
    /// Grants the same restrictor as InitFromAddMemberOperation. Overriding only one of the two
    /// still leaves the other path granting AddMember.
    /// </summary>
    protected virtual void InitFromAddToGroupOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        AddMember.SetIsAllowed();
    }

    protected virtual void InitFromDeleteOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        Delete.SetIsAllowed();
    }

    protected virtual void InitFromCreateMailboxOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        CreateMailbox.SetIsAllowed();
    }

    protected virtual void InitFromEnableEmailAddressOperation(OperationDtoBase operation,
        Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        EnableEmailAddress.SetIsAllowed();
    }

    protected virtual void InitFromEnableAccountOperation(OperationDtoBase operation,
                                                          Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration
                                                              configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        EnableAccount.SetIsAllowed();
    }

    protected virtual void InitFromDisableAccountOperation(OperationDtoBase operation,
                                                           Web.Core.AdaxesConfiguration.WebInterface.
                                                               WebInterfaceConfiguration
                                                               configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException("operation");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        DisableAccount.SetIsAllowed();
    }

    /// <summary>
    /// When AllTypes is set, every value of ConvertMailboxType is allowed and SpecificTypes is
    /// ignored. Otherwise only the listed types are added, and a null list adds nothing. Throws
    /// when settings is null.
    /// </summary>
    protected void InitFromConvertMailboxSettings(ConvertMailboxSettingsDto settings)
    {
        ExceptionHelper.ThrowIfNull(settings, "settings");

        if (settings.AllTypes)
        {
            ConvertMailbox.AddAllowedTypes(((ConvertMailboxType[]) Enum.GetValues(typeof (ConvertMailboxType))).Cast<ConvertMailboxType>());
        }
        else if (settings.SpecificTypes != null)
        {
            ConvertMailbox.AddAllowedTypes(settings.SpecificTypes);
        }
    }

    #endregion

    /// <summary>
    /// The match ignores case because AllowedProperties uses an ordinal ignore-case comparer. For
    /// example, if displayName was added, DISPLAYNAME is allowed.
    /// </summary>
    public bool IsPropertyAllowed(string propertyName)
    {
        return AllowedProperties.Contains(propertyName);
    }

    /// <summary>
    /// Virtual so a derived class can widen or narrow readability. The base answer comes only from
    /// ReadableObjectTypes, matched without regard to case.
    /// </summary>
    public virtual bool IsObjectTypeReadable(string objectType)
    {
        return ReadableObjectTypes.Contains(objectType);
    }

    /// <summary>
    /// True when moving or creating mailboxes is allowed, or when the MailboxStorages part of
    /// ExchangeProperties is allowed.
    /// </summary>
    public virtual bool IsMailboxStoragesAllowed()
    {
        return MoveMailbox.IsAllowed ||
               CreateMailbox.IsAllowed ||
               ExchangeProperties.MailboxStorages.IsAllowed;
    }

    /// <summary>
    /// Rejects null or empty names. Adding user, in any casing, also adds inetOrgPerson through one
    /// recursive call. The recursion stops there because inetOrgPerson does not match user.
    /// Repeated names are absorbed by the set.
    /// </summary>
    protected void AddReadableObjectType(string objectType)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

        ReadableObjectTypes.Add(objectType);

        if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "user"))
        {
            AddReadableObjectType("inetOrgPerson");
        }
    }

    /// <summary>
    /// Returns a new array, so callers cannot change ReadableObjectTypes through it. The order
    /// comes from the HashSet and is not guaranteed.
    /// </summary>
    public virtual string[] GetReadableObjectTypes()
    {
        return ReadableObjectTypes.ToArray();
    }

    /// <summary>
    /// Case-insensitive set of property names. The new Add hides HashSet.Add only when the static
    /// type is PropertyNameHashSet.
    /// </summary>
    protected class PropertyNameHashSet : HashSet<string>
    {
        public PropertyNameHashSet()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public new bool Add(string propertyName)
        {
            return base.Add(propertyName);
        }

        /// <summary>
        /// A null collection is treated as empty. Names that differ only in case are stored once;
        /// for example, cn and CN give one entry.
        /// </summary>
        public void Add(ICollection<string> propertyNames)
        {
            foreach (string propertyName in propertyNames ?? Enumerable.Empty<string>())
            {
                Add(propertyName);
            }
        }
    }

    #region IHostAppOperationsSettings

    /// <summary>
    /// Explicit implementations, so these members are reachable only through an
    /// IHostAppOperationsSettings reference. Derived classes use the protected fields directly.
    /// </summary>
    IConfigurationRestrictorOperation IHostAppOperationsSettings.AddMember
    {
        get { return AddMember; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.RemoveMember
    {
        get { return RemoveMember; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.ChangePassword
    {
        get { return ChangePassword; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.ResetPassword
    {
        get { return ResetPassword; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.Copy
    {
        get { return Copy; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.Export
    {
        get { return Export; }
    }

    IConfigurationRestrictorCreateOperation IHostAppOperationsSettings.Create
    {
        get { return Create; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.EnableAccount
    {
        get { return EnableAccount; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.DisableAccount
    {
        get { return DisableAccount; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.Delete
    {
        get { return Delete; }
    }

    IConfigurationRestrictorModifyOperation IHostAppOperationsSettings.Modify
    {
        get { return Modify; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.ModifyUserAdvancedParams
    {
        get { return ModifyUserAdvancedParams; }
    }

    IConfigurationRestrictorCustomCommandOperation IHostAppOperationsSettings.ExecuteCustomCommand
    {
        get { return ExecuteCustomCommand; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.CreateMailbox
    {
        get { return CreateMailbox; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.DeleteMailbox
    {
        get { return DeleteMailbox; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.MoveMailbox
    {
        get { return MoveMailbox; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.EnableEmailAddress
    {
        get { return EnableEmailAddress; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.DeleteEmailAddress
    {
        get { return DeleteEmailAddress; }
    }

    IConfigurationRestrictorConvertMailboxOperation IHostAppOperationsSettings.ConvertMailbox
    {
        get { return ConvertMailbox; }
    }

    IConfigurationRestrictorExchangePropertiesOperation IHostAppOperationsSettings.ExchangeProperties
    {
        get { return ExchangeProperties; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.Move
    {
        get { return Move; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.ResetAccount
    {
        get { return ResetAccount; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.SendMail
    {
        get { return SendMail; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.SendSms
    {
        get { return SendSms; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.UnlockAccount
    {
        get { return UnlockAccount; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.RestoreDeletedObjects
    {
        get { return RestoreDeletedObjects; }
    }
    IConfigurationRestrictorOperation IHostAppOperationsSettings.ExportVCard
    {
        get { return ExportVCard; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.AddToBasket
    {
        get { return AddToBasket; }
    }

    IConfigurationRestrictorOperation IHostAppOperationsSettings.ResetMfa
    {
        get { return ResetMfa; }
    }

    /// <summary>
    /// These read the protected fields on every call. A value a derived class assigns later shows
    /// up here immediately.
    /// </summary>
    bool IHostAppOperationsSettings.PasswordSelfServiceEnabled
    {
        get { return PasswordSelfServiceEnabled; }
    }

    bool IHostAppOperationsSettings.ReportsEnabled
    {
        get { return ReportsEnabled; }
    }

    bool IHostAppOperationsSettings.BasketEnabled
    {
        get { return BasketEnabled; }
    }
    
    bool IHostAppOperationsSettings.FavoritesEnabled
    {
        get { return FavoritesEnabled; }
    }

    bool IHostAppOperationsSettings.ApprovalsEnabled
    {
        get { return ApprovalsEnabled; }
    }

    bool IHostAppOperationsSettings.ServiceNotificationsEnabled
    {
        get { return ServiceNotificationsEnabled; }
    }

    IConfigurationRestrictorReportsSettings IHostAppOperationsSettings.ReportsSettings
    {
        get { return ReportsSettings; }
    }

    string IHostAppOperationsSettings.UserImageProperty
    {
        get { return UserImageProperty; }
    }
    
    #endregion
}   // end of class HostAppOperationsSettings

/// <summary>
/// Works on any IHostAppOperationsSettings, not only on this base class, and relies only on
/// IsObjectTypeReadable.
/// </summary>
public static class HostAppSettingsExtensions
{
    /// <summary>
    /// Returns the readable objects in their original order and allocates only when something is
    /// dropped. If every object is readable, the input array itself is returned, so callers must
    /// not assume a copy. Both arguments must be non-null.
    /// </summary>
    public static DirectoryObjectDto[] ReadableOnly(
        this IHostAppOperationsSettings instance, DirectoryObjectDto[] objects)
    {
        ExceptionHelper.ThrowIfNull(instance, "instance");
        ExceptionHelper.ThrowIfNull(objects, "objects");

        // Stays null while every object seen so far is readable. It is created at the first
        // unreadable object.
        List<DirectoryObjectDto> result = null;
        for (int i = 0; i < objects.Length; i++)
        {
            if (instance.IsObjectTypeReadable(objects[i].ObjectType))
            {
                // A readable object is added here only once the list exists. Readable objects
                // before that point are covered by the prefix copy made at the first unreadable
                // one.
                if (result != null)
                {
                    result.Add(objects[i]);
                }
            }
            else
            {
                if (result == null)
                {
                    // A single unreadable object leaves nothing, so the shared empty array is
                    // returned without building a list.
                    if (objects.Length == 1)
                    {
                        return Array.Empty<DirectoryObjectDto>();
                    }

                    // The capacity is Length - 1 because at least the current object is dropped.
                    // Everything before index i was readable and is copied in one step. Example:
                    // for user, computer, group with computer unreadable, the list is created at i
                    // = 1 holding user, then group is added at i = 2, giving user, group.
                    result = new List<DirectoryObjectDto>(objects.Length - 1);
                    if (i > 0)
                    {
                        result.AddRange(new ArraySegment<DirectoryObjectDto>(objects, 0, i));
                    }
                }
            }
        }

        // A null list means nothing was dropped, so the original array is returned as is.
        return result == null ? objects : result.ToArray();
    }
} // end of class HostAppSettingsExtensions
