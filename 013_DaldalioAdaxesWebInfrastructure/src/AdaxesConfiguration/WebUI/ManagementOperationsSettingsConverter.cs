/*
 * Converts management-operation settings between the interop configuration objects (the IAdm*
 * interfaces) and the web layer's ManagementOperationsSettings model, in both directions. All
 * three read entry points lead into CreateManagementOperationsSettings. It walks every built-in
 * operation type, fills in Exchange-task defaults for operations that were never stored, and then
 * converts the custom-command operations that the converter context recognises. Writing goes
 * through ConvertToAdmConfiguration into WriteManagementOperationsSettings. That method rebuilds
 * the custom-command collection first, then hands each operation to a type-specific writer that
 * updates the interop object and assigns nested settings objects back. Newer optional interfaces
 * (the "2" variants) are detected with a cast plus a Ping call; when detection fails, the code
 * falls back to defaults or skips the extra data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Registered under three service interfaces, so one instance serves the generic configuration
    /// pipeline, REST API client configuration and direct conversion of a standalone settings
    /// object. Only the WebUI type configuration has a write path here; the REST API and standalone
    /// entry points only read.
    /// </summary>
    [ServiceRegistration(typeof(IConfigurationConverter))]
    [ServiceRegistration(typeof(IRestApiConfigurationConverter))]
    [ServiceRegistration(typeof(IManagementOperationsSettingsConverter))]
    public class ManagementOperationsSettingsConverter : WebUITypeConfigurationConverter, IRestApiConfigurationConverter, IManagementOperationsSettingsConverter
    {
        #region Constructors

        /// <summary>
        /// The context goes to the base class; the Context lookups used for custom commands below
        /// come from it.
        /// </summary>
        public ManagementOperationsSettingsConverter(ConfigurationConverterContext context)
            : base(context)
        {
        }

        #endregion

        #region IManagementOperationsSettingsConverter members

        /// <summary>
        /// Entry point for converting a standalone settings object. Unlike the other two read
        /// paths, it returns the model instead of assigning it to a target.
        /// </summary>
        public ManagementOperationsSettings ConvertFromAdmConfiguration(IAdmWebUIManagementOperationsSettings admSettings)
        {
            if (admSettings == null)
            {
                throw new ArgumentNullException("admSettings");
            }

            // Produces a fresh model on every call; nothing is cached between conversions.
            return CreateManagementOperationsSettings(admSettings);
        }

        #endregion

        #region IRestApiConfigurationConverter members

        /// <summary>
        /// Reads the operations settings held by a REST API client application into the same target
        /// property that the WebUI type path fills, so both sources produce models of the same
        /// shape.
        /// </summary>
        public void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // The client's OperationsSettings object goes through exactly the same conversion as a
            // WebUI type's ManagementOperationsSettings.
            target.ManagementOperationsSettings = CreateManagementOperationsSettings(source.OperationsSettings);
        }

        #endregion

        #region WebUITypeConfigurationConverter overrides

        /// <summary>
        /// Base-class hook for reading a WebUI type configuration. It replaces whatever
        /// ManagementOperationsSettings the target already held.
        /// </summary>
        protected override void ConvertFromAdmConfiguration(
            IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            target.ManagementOperationsSettings = CreateManagementOperationsSettings(source.ManagementOperationsSettings);
        }

        /// <summary>
        /// Base-class hook for writing. The real work, including the early exit when the model
        /// carries no settings, happens in WriteManagementOperationsSettings.
        /// </summary>
        protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            WriteManagementOperationsSettings(target, source);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the model in two parts: an array of built-in operations ordered by enum value,
        /// and a CustomCommandsSettings holding only the recognised custom commands plus their
        /// default enabled state. Built-in operations come either from their stored objects or,
        /// when an operation was never persisted or is missing, from defaults derived from the
        /// shared Exchange-tasks operation.
        /// </summary>
        private ManagementOperationsSettings CreateManagementOperationsSettings(IAdmWebUIManagementOperationsSettings admSettings)
        {
            var operations = new List<OperationConfiguration>();
            var customCommandOperations = new List<CustomCommandOperationConfiguration>();

            // Custom commands are excluded because they are not looked up by operation type. They
            // come from the separate CustomCommandOperations collection converted below.
            // Enum.GetValues returns the values sorted by underlying value, which fixes the order
            // of the resulting Operations array.
            var operationTypesForConversion = Enum.GetValues(typeof(ADM_WEBUI_OPERATION_TYPE_ENUM))
                                                  .Cast<ADM_WEBUI_OPERATION_TYPE_ENUM>()
                                                  .Except(new[] { ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCustomCommand })
                                                  .ToArray();

            // Fetched once and passed to every not-persisted conversion. All defaults built there
            // (enabled flags, visibility lists, mailbox and Exchange-properties settings) are
            // taken from this single Exchange-tasks operation.
            var admExchangeTaskOperation =
                (IAdmWebUIExchangeTasksOperation)admSettings.GetOperation(ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpExchangeTasks);

            foreach (var operationType in operationTypesForConversion)
            {
                OperationConfiguration operation = null;
                var admOperation = admSettings.GetOperation(operationType);
                if (admOperation != null)
                {
                    // Starts as true, so an operation whose object lacks IAdmWebUIOperation2 is
                    // treated as stored and converted from its own values. In that case either the
                    // cast or the ping throws, and the empty catch leaves the flag unchanged.
                    var persisted = true;
                    try
                    {
                        var admOperation2 = (IAdmWebUIOperation2)admOperation;
                        admOperation2.PingIAdmWebUIOperation2();
                        persisted = admOperation2.IsPersisted;
                    }
                    catch (Exception)
                    {
                    }

                    // A not-persisted operation keeps its stored group index and order priority,
                    // but every other value comes from the Exchange-tasks operation.
                    if (!persisted)
                    {
                        operation = CreateNotPersistedWebUIOperation(admOperation.OperationType,
                                                                     admOperation.GroupIndex, admOperation.OrderPriority, admExchangeTaskOperation);
                    }

                    // CreateNotPersistedWebUIOperation returns null for types outside its switch,
                    // so a not-persisted non-Exchange operation still gets a normal conversion
                    // from its own object.
                    if (operation == null)
                    {
                        operation = CreateWebUIOperation(admOperation);
                    }
                }
                else
                {
                    // With no stored operation, both positional values are null, so the per-type
                    // defaults apply. For example, a missing move-mailbox operation gets group 0
                    // and order priority 20.
                    operation = CreateNotPersistedWebUIOperation(
                        operationType, null, null, admExchangeTaskOperation);
                }

                // Null only for a missing operation whose type has no Exchange default. Such types
                // are left out of the array entirely rather than appearing as disabled entries.
                if (operation != null)
                {
                    operations.Add(operation);
                }
            }

            // Commands the context can't resolve (GetCustomCommandInfo returns null) are dropped
            // from the model but stay in the stored collection. WriteCustomCommands also leaves
            // such entries in place unless a reset item names them.
            foreach (IAdmWebUICustomCommandOperation admCommandOperation in admSettings.CustomCommandOperations)
            {
                var customCommandInfo = Context.GetCustomCommandInfo(admCommandOperation.CustomCommandId);
                if (customCommandInfo != null)
                {
                    // The cast holds because the two-argument overload always constructs a
                    // CustomCommandOperationConfiguration.
                    customCommandOperations.Add(
                        (CustomCommandOperationConfiguration)CreateWebUIOperation(admCommandOperation, customCommandInfo));
                }
            }

            // When the collection doesn't expose the newer interface, or its ping fails,
            // GetAdmCustomCommandCollection2 returns null and the default enabled state falls back
            // to true.
            var defaultActionsEnabledState = GetAdmCustomCommandCollection2(admSettings.CustomCommandOperations)?.DefaultEnabledState ?? true;
            var customCommandSettings = new CustomCommandsSettings(customCommandOperations.ToArray(), defaultActionsEnabledState);

            return new ManagementOperationsSettings(operations.ToArray(), customCommandSettings);
        }

        /// <summary>
        /// Builds an operation model for an Exchange task that has no stored object of its own,
        /// deriving it from the shared Exchange-tasks operation; it returns null for any other
        /// type. Each enabled flag requires both the master Enabled switch and the task's own flag.
        /// For example, with Enabled true and MoveMailboxEnabled false, the move-mailbox operation
        /// comes out disabled.
        /// </summary>
        private static OperationConfiguration CreateNotPersistedWebUIOperation(
            ADM_WEBUI_OPERATION_TYPE_ENUM operationType,
            int? groupIndex,
            int? orderPriority,
            IAdmWebUIExchangeTasksOperation admExchangeTaskOperation)
        {
            // Group index defaults to 0 for every type; order priority gets a per-type default in
            // each case below.
            groupIndex = groupIndex ?? 0;

            // These visibility lists are read from the Exchange-tasks operation before the switch,
            // so every operation built here gets the same object-type and grid-view visibility as
            // that operation.
            var objectTypeVisibilityCustomizations = CreateOperationObjectViewCustomizationItems(admExchangeTaskOperation);
            var gridViewVisibilityCustomizations = CreateOperationGridViewCustomizationItems(admExchangeTaskOperation);

            switch (operationType)
            {
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCreateMailbox:
                    // Default order priorities are: create mailbox 10, move mailbox 20, delete
                    // mailbox 30, establish e-mail address 40, establish on group 50, delete
                    // e-mail address 60, and edit Exchange properties 10. Create mailbox and edit
                    // properties therefore share priority 10 when both fall back to group 0.
                    orderPriority = orderPriority ?? 10;

                    // Mailbox creation settings come from the Exchange-tasks operation rather than
                    // from a dedicated create-mailbox object, since none was persisted.
                    var createMailboxSettings = ReadCreateExchangeMailboxSettings(admExchangeTaskOperation.CreateMailboxSettings);
                    return new CreateMailboxOperationConfiguration(
                        admExchangeTaskOperation.Enabled && admExchangeTaskOperation.CreateMailboxEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority,
                        createMailboxSettings);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpMoveMailbox:
                    orderPriority = orderPriority ?? 20;

                    var moveMailboxSettings = ReadMoveExchangeMailboxSettings(admExchangeTaskOperation.MoveMailboxSettings);
                    return new MoveMailboxOperationConfiguration(
                        admExchangeTaskOperation.Enabled && admExchangeTaskOperation.MoveMailboxEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority,
                        moveMailboxSettings);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpDeleteMailbox:
                    orderPriority = orderPriority ?? 30;

                    // Delete mailbox has no extra settings, so it becomes a
                    // SimpleOperationConfiguration tagged with its type.
                    var deleteMailboxEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.DeleteMailboxEnabled;
                    return new SimpleOperationConfiguration(
                        ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpDeleteMailbox,
                        deleteMailboxEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority);

                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpDeleteEMailAddress:
                    // Listed before the two "establish" cases, but its default priority of 60
                    // places it after both of them within the same group.
                    orderPriority = orderPriority ?? 60;

                    var deleteEMailAddressEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.DeleteEMailAddressEnabled;
                    return new SimpleOperationConfiguration(
                        ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpDeleteEMailAddress,
                        deleteEMailAddressEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEstablishEMailAddress:
                    orderPriority = orderPriority ?? 40;

                    var establishEMailAddressEnabled = admExchangeTaskOperation.Enabled && admExchangeTaskOperation.EstablishEMailAddressEnabled;
                    return new SimpleOperationConfiguration(
                        ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEstablishEMailAddress,
                        establishEMailAddressEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEstablishEMailAddressOnGroup:
                    orderPriority = orderPriority ?? 50;

                    var establishEMailAddressOnGroupEnabled =
                        admExchangeTaskOperation.Enabled && admExchangeTaskOperation.EstablishEMailAddressOnGroupEnabled;
                    return new SimpleOperationConfiguration(
                        ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEstablishEMailAddressOnGroup,
                        establishEMailAddressOnGroupEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEditExchangeProperties:
                    orderPriority = orderPriority ?? 10;

                    // Produces one entry per type in the fixed recipient list, each marked
                    // enabled. All entries are read from the single shared
                    // EditExchangePropertiesSettings object, with the recipient type passed to the
                    // reader.
                    var editExchangePropertiesRecipientTypeSettings = new List<ExchangePropertiesSettingsRecipientType>(exchangePropertiesRecipientTypes.Length);
                    foreach (var exchangePropertiesRecipientType in exchangePropertiesRecipientTypes)
                    {
                        var exchangePropertiesSettings = ReadExchangePropertiesSettings(
                            admExchangeTaskOperation.EditExchangePropertiesSettings, exchangePropertiesRecipientType);

                        editExchangePropertiesRecipientTypeSettings.Add(
                            CreateExchangeSettingsRecipientType(true, exchangePropertiesRecipientType, exchangePropertiesSettings));
                    }

                    return new EditExchangePropertiesOperationConfiguration(
                        admExchangeTaskOperation.Enabled && admExchangeTaskOperation.EditExchangePropertiesEnabled,
                        objectTypeVisibilityCustomizations,
                        gridViewVisibilityCustomizations,
                        groupIndex,
                        orderPriority,
                        editExchangePropertiesRecipientTypeSettings.ToArray());

                // Non-Exchange types return null. The caller then either converts the stored
                // object normally or omits the type.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Dispatches on the stored operation type to the overload that knows its settings
        /// interface. Each direct cast assumes the object implements the interface that matches its
        /// type. Restore and copy instead use helpers that fall back to default settings rather
        /// than casting.
        /// </summary>
        private OperationConfiguration CreateWebUIOperation(IAdmWebUIOperation webUIOperation)
        {
            switch (webUIOperation.OperationType)
            {
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpAddMembers:
                    return CreateWebUIOperation((IAdmWebUIAddMembersOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpAddToGroup:
                    return CreateWebUIOperation((IAdmWebUIAddToGroupOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCreate:
                    return CreateWebUIOperation((IAdmWebUICreateOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCustomCommand:
                    return CreateWebUIOperation((IAdmWebUICustomCommandOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpResetPassword:
                    return CreateWebUIOperation((IAdmWebUIResetPasswordOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpChangePassword:
                    return CreateWebUIOperation((IAdmWebUIChangePasswordOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpRestoreObject:
                    return CreateWebUIRestoreObjectOperation(webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCreateMailbox:
                    return CreateWebUIOperation((IAdmWebUICreateMailboxOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpMoveMailbox:
                    return CreateWebUIOperation((IAdmWebUIMoveMailboxOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEditExchangeProperties:
                    return CreateWebUIOperation((IAdmWebUIEditExchangePropertiesOperation)webUIOperation);
                case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCopyObject:
                    return CreateWebUICopyObjectOperation(webUIOperation);

                // Types with no extra settings, such as the persisted delete-mailbox and
                // e-mail-address tasks, become a SimpleOperationConfiguration carrying only the
                // common fields.
                default:
                    var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
                    var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
                    return new SimpleOperationConfiguration(
                        webUIOperation.OperationType,
                        webUIOperation.Enabled,
                        operationObjectTypeCustomizations,
                        operationGridViewCustomizations,
                        webUIOperation.GroupIndex,
                        webUIOperation.OrderPriority);
            }
        }

        /// <summary>
        /// Carries the filter flag, the member filter settings read through
        /// ReadMembersFilterSettings, and the auto-start search flag alongside the common fields.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIAddMembersOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var admOperationFilterSettings = ReadMembersFilterSettings(webUIOperation.FilterSettings);

            return new AddMembersOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                webUIOperation.FilterEnabled,
                admOperationFilterSettings,
                webUIOperation.AutoStartSearchEnabled);
        }

        /// <summary>
        /// Same shape as the add-members conversion, except that the filter is read through
        /// ReadGroupFilterSettings.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIAddToGroupOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var admOperationFilterSettings = ReadGroupFilterSettings(webUIOperation.FilterSettings);

            return new AddToGroupOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                webUIOperation.FilterEnabled,
                admOperationFilterSettings,
                webUIOperation.AutoStartSearchEnabled);
        }

        /// <summary>
        /// Passes the all-object-types flag and the specific object type list through as stored,
        /// with no further reading.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUICreateOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);

            return new CreateOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                webUIOperation.AllObjectTypesEnabled,
                webUIOperation.SpecificObjectTypes);
        }

        /// <summary>
        /// Reads the command's settings only when the object exposes
        /// IAdmWebUICustomCommandOperation2 and its ping succeeds. Otherwise the settings passed to
        /// the model stay null.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(
            IAdmWebUICustomCommandOperation webUIOperation, ICustomCommandInfo customCommandInfo)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            CustomCommandSettings firstClickParameters = null;
            var webUIOperationCustomCommandOperation2 = webUIOperation as IAdmWebUICustomCommandOperation2;
            if (webUIOperationCustomCommandOperation2 != null)
            {
                var isSupported = false;
                try
                {
                    webUIOperationCustomCommandOperation2.PingIAdmWebUICustomCommandOperation2();
                    isSupported = true;
                }
                catch (Exception)
                {
                }

                if (isSupported)
                {
                    firstClickParameters = ReadCustomCommandSettings(
                        webUIOperationCustomCommandOperation2.Settings, customCommandInfo);
                }
            }

            // CustomCommandId is parsed as a GUID string, so an ID that isn't a valid GUID throws
            // FormatException here and ends the whole conversion.
            return new CustomCommandOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                new Guid(webUIOperation.CustomCommandId),
                null,
                firstClickParameters,
                false);
        }

        /// <summary>
        /// Mailbox creation settings come from the operation's own object here, unlike the
        /// not-persisted path, which reads them from the Exchange-tasks operation.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUICreateMailboxOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var createOperationCreateMailboxSettings = ReadCreateExchangeMailboxSettings(webUIOperation.CreateMailboxSettings);

            return new CreateMailboxOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                createOperationCreateMailboxSettings);
        }

        /// <summary>
        /// Mirrors the create-mailbox conversion, using the operation's own move settings.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIMoveMailboxOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var moveOperationMoveMailboxSettings = ReadMoveExchangeMailboxSettings(webUIOperation.MoveMailboxSettings);

            return new MoveMailboxOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                moveOperationMoveMailboxSettings);
        }

        /// <summary>
        /// Keeps the common fields and adds the settings from CreateCopyObjectSettings, which also
        /// works for objects that lack the copy interface.
        /// </summary>
        private static OperationConfiguration CreateWebUICopyObjectOperation(IAdmWebUIOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var copyObjectSettings = CreateCopyObjectSettings(webUIOperation);

            return new CopyOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                copyObjectSettings);
        }

        private static CopyObjectSettings CreateCopyObjectSettings(IAdmWebUIOperation admOperation)
        {
            IAdmWebUICopyObjectOperation webUIOperation;
            // Both the cast and the ping sit inside the try. An object without the copy interface,
            // or one whose ping fails, therefore yields a default CopyObjectSettings instead of an
            // exception.
            try
            {
                webUIOperation = (IAdmWebUICopyObjectOperation)admOperation;
                webUIOperation.PingIAdmWebUICopyObjectOperation();
            }
            catch (Exception)
            {
                return new CopyObjectSettings();
            }

            return new CopyObjectSettings(
                CreateDisplayCheckboxOptions(webUIOperation.CopyObjectSettings.CopyGroupMembersOptions),
                CreateDisplayCheckboxOptions(webUIOperation.CopyObjectSettings.CopyGroupMembershipOptions));
        }

        /// <summary>
        /// Converts per-recipient-type settings into a list that always follows the fixed
        /// recipient-type order, filling gaps with disabled entries.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIEditExchangePropertiesOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);

            // Indexes the stored per-type settings by recipient type. Dictionary.Add throws
            // ArgumentException if two stored entries share a type.
            var webUISettingsByTypes = new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, IAdmWebUIExchangePropertiesSettingsRecipientType>(
                webUIOperation.RecipientTypeSettings.Length);
            foreach (var webUISettings in webUIOperation.RecipientTypeSettings)
            {
                webUISettingsByTypes.Add(webUISettings.RecipientType, webUISettings);
            }

            // The output always has one entry per element of exchangePropertiesRecipientTypes,
            // because both branches add exactly one. Stored types not in that list are dropped.
            var setting = new List<ExchangePropertiesSettingsRecipientType>(exchangePropertiesRecipientTypes.Length);
            foreach (var exchangePropertiesRecipientType in exchangePropertiesRecipientTypes)
            {
                IAdmWebUIExchangePropertiesSettingsRecipientType webUISettings;
                if (webUISettingsByTypes.TryGetValue(exchangePropertiesRecipientType, out webUISettings))
                {
                    var exchangePropertiesSettings = ReadExchangePropertiesSettings(
                        webUISettings.ExchangePropertiesSettings, exchangePropertiesRecipientType);

                    setting.Add(
                        CreateExchangeSettingsRecipientType(
                            webUISettings.Enabled, webUISettings.RecipientType, exchangePropertiesSettings));
                }
                else
                {
                    // A type with no stored entry comes out disabled with empty settings. The
                    // not-persisted path, by contrast, marks every type enabled.
                    setting.Add(CreateExchangeSettingsRecipientType(
                        false, exchangePropertiesRecipientType, new ExchangePropertiesSettings()));
                }
            }

            return new EditExchangePropertiesOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                setting.ToArray());
        }

        /// <summary>
        /// Reads the reset-password parameters and the custom message from the operation, alongside
        /// the common fields.
        /// </summary>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIResetPasswordOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var parameters = ReadResetPasswordSettings(webUIOperation.Parameters);
            var customMessage = ReadCustomMessage(webUIOperation.CustomMessage);

            return new ResetPasswordOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                parameters,
                customMessage);
        }

        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIChangePasswordOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var customMessage = ReadCustomMessage(webUIOperation.CustomMessage);
            var webUIOperationChangePasswordOperation2 = webUIOperation as IAdmWebUIChangePasswordOperation2;

            // The ping runs only when the as-cast produced an object, so only a real
            // IAdmWebUIChangePasswordOperation2 is probed. Without it, the model gets
            // CreateDefaultChangePasswordSettings instead of null.
            var isSupported = false;
            try
            {
                if (webUIOperationChangePasswordOperation2 != null)
                {
                    webUIOperationChangePasswordOperation2.PingAdmWebUIChangePasswordOperation2();
                    isSupported = true;
                }
            }
            catch (Exception)
            {
            }

            ChangePasswordSettings javascriptChangePasswordParameters;
            if (isSupported)
            {
                javascriptChangePasswordParameters = ReadChangePasswordSettings(webUIOperationChangePasswordOperation2.Parameters);
            }
            else
            {
                javascriptChangePasswordParameters = CreateDefaultChangePasswordSettings();
            }

            return new ChangePasswordOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                customMessage,
                javascriptChangePasswordParameters);
        }

        /// <summary>
        /// Reached only through CreateWebUIRestoreObjectOperation, after its as-cast has succeeded.
        /// </summary>
        private OperationConfiguration CreateWebUIOperation(IAdmWebUIRestoreObjectOperation webUIOperation)
        {
            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var operationParameters = ReadRestoreObjectSettings(webUIOperation.Parameters);

            return new RestoreObjectOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                operationParameters);
        }

        /// <summary>
        /// Uses as instead of a direct cast. An operation typed as restore that lacks the restore
        /// interface therefore still converts, with default parameters.
        /// </summary>
        private OperationConfiguration CreateWebUIRestoreObjectOperation(IAdmWebUIOperation webUIOperation)
        {
            var webUIRestoreOperation = webUIOperation as IAdmWebUIRestoreObjectOperation;
            if (webUIRestoreOperation != null)
            {
                return CreateWebUIOperation(webUIRestoreOperation);
            }

            var operationObjectTypeCustomizations = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var operationGridViewCustomizations = CreateOperationGridViewCustomizationItems(webUIOperation);
            var parameters = CreateDefaultRestoreObjectSettings();

            return new RestoreObjectOperationConfiguration(
                webUIOperation.Enabled,
                operationObjectTypeCustomizations,
                operationGridViewCustomizations,
                webUIOperation.GroupIndex,
                webUIOperation.OrderPriority,
                parameters);
        }

        /// <summary>
        /// Copies each stored grid-view customization into the model, keeping the stored order. An
        /// empty stored array yields an empty model array.
        /// </summary>
        private static OperationGridViewCustomization[] CreateOperationGridViewCustomizationItems(IAdmWebUIOperation webUIOperation)
        {
            var webUIOperationGridViewCustimizations = webUIOperation.GridViewVisibilityCustomizations;

            var count = webUIOperationGridViewCustimizations.Length;
            var operationGridViewCustomizations = new OperationGridViewCustomization[count];
            for (var i = 0; i < count; i++)
            {
                var gridViewCustomization = webUIOperationGridViewCustimizations[i];
                operationGridViewCustomizations[i] = new OperationGridViewCustomization(
                    gridViewCustomization.GridViewComponent, gridViewCustomization.DisplayMode);
            }

            return operationGridViewCustomizations;
        }

        /// <summary>
        /// Same element-by-element copy for object-type customizations, keeping the stored order.
        /// </summary>
        private static OperationObjectTypeCustomization[] CreateOperationObjectViewCustomizationItems(IAdmWebUIOperation webUIOperation)
        {
            var webUIOperationObjectTypeCustomizations = webUIOperation.ObjectTypeVisibilityCustomizations;

            var count = webUIOperationObjectTypeCustomizations.Length;
            var operationObjectTypeCustomizations = new OperationObjectTypeCustomization[count];
            for (var i = 0; i < count; i++)
            {
                var objectTypeCustomization = webUIOperationObjectTypeCustomizations[i];
                operationObjectTypeCustomizations[i] = new OperationObjectTypeCustomization(
                    objectTypeCustomization.ObjectType, objectTypeCustomization.DisplayMode);
            }

            return operationObjectTypeCustomizations;
        }

        /// <summary>
        /// Default restore settings are both flags false plus the default target container
        /// selection.
        /// </summary>
        private static RestoreObjectSettings CreateDefaultRestoreObjectSettings()
        {
            var targetContainerSelection = CreateDefaultTargetContainerSelection();

            return new RestoreObjectSettings(false, false, targetContainerSelection);
        }

        /// <summary>
        /// Writes the model back onto the stored WebUI type configuration, updating existing
        /// objects in place and rebuilding custom-command entries.
        /// </summary>
        private void WriteManagementOperationsSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            var managementOperationsSettings = parameters.ManagementOperationsSettings;
            // A null settings model leaves the stored configuration completely untouched,
            // including custom commands and the default enabled state.
            if (managementOperationsSettings == null)
            {
                return;
            }

            var javascriptManagementOperationsSettings = admConfiguration.ManagementOperationsSettings;

            var admCustomCommandOperations = javascriptManagementOperationsSettings.CustomCommandOperations;
            // Custom commands are written before the built-in operations; the two touch separate
            // parts of the settings object.
            WriteCustomCommands(admCustomCommandOperations, managementOperationsSettings.CustomCommandsSettings);

            foreach (var operation in managementOperationsSettings.Operations)
            {
                // Every operation in the model must already exist on the stored side, because this
                // path never creates built-in operations.
                var admOperation = javascriptManagementOperationsSettings.GetOperation(operation.OperationType);

                // An unsupported type throws here. Operations earlier in the array have already
                // been changed on the same settings object, while later ones are not written.
                if (admOperation == null)
                {
                    throw new NotSupportedException();
                }
                // Each case casts both sides to the pair that matches the type, so a model object
                // of the wrong class for its type throws InvalidCastException.
                switch (operation.OperationType)
                {
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpAddMembers:
                        WriteOperation((IAdmWebUIAddMembersOperation)admOperation, (AddMembersOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpAddToGroup:
                        WriteOperation((IAdmWebUIAddToGroupOperation)admOperation, (AddToGroupOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCreate:
                        WriteOperation((IAdmWebUICreateOperation)admOperation, (CreateOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpResetPassword:
                        WriteOperation((IAdmWebUIResetPasswordOperation)admOperation, (ResetPasswordOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpChangePassword:
                        WriteOperation((IAdmWebUIChangePasswordOperation)admOperation, (ChangePasswordOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpRestoreObject:
                        WriteRestoreObjectOperation(admOperation, (RestoreObjectOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCreateMailbox:
                        WriteOperation((IAdmWebUICreateMailboxOperation)admOperation, (CreateMailboxOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpMoveMailbox:
                        WriteOperation((IAdmWebUIMoveMailboxOperation)admOperation, (MoveMailboxOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpEditExchangeProperties:
                        WriteOperation((IAdmWebUIEditExchangePropertiesOperation)admOperation, (EditExchangePropertiesOperationConfiguration)operation);
                        break;
                    case ADM_WEBUI_OPERATION_TYPE_ENUM.admWebUIOpCopyObject:
                        WriteCopyObjectOperation(admOperation, (CopyOperationConfiguration)operation);
                        break;

                    // Types with no specialised writer, including the delete-mailbox and
                    // e-mail-address tasks, update only the common fields.
                    default:
                        WriteOperation(admOperation, operation);
                        break;
                }
            }

            // The modified settings object is assigned back to the configuration. Every writer
            // here follows this read-modify-assign pattern for nested objects.
            admConfiguration.ManagementOperationsSettings = javascriptManagementOperationsSettings;
        }

        /// <summary>
        /// Common fields are written first. Mailbox settings are written only when the model
        /// carries them, so null leaves the stored ones as they are.
        /// </summary>
        private static void WriteOperation(IAdmWebUICreateMailboxOperation admOperation, CreateMailboxOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);
            if (operation.CreateMailboxSettings != null)
            {
                var createOperationCreateExchangeMailboxSettings = admOperation.CreateMailboxSettings;
                WriteCreateExchangeMailboxSettings(createOperationCreateExchangeMailboxSettings, operation.CreateMailboxSettings);
                admOperation.CreateMailboxSettings = createOperationCreateExchangeMailboxSettings;
            }
        }

        /// <summary>
        /// Same pattern for move-mailbox settings: null in the model leaves the stored ones
        /// unchanged.
        /// </summary>
        private static void WriteOperation(IAdmWebUIMoveMailboxOperation admOperation, MoveMailboxOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);
            if (operation.MoveMailboxSettings != null)
            {
                var moveOperationMoveExchangeMailboxSettings = admOperation.MoveMailboxSettings;
                WriteMoveExchangeMailboxSettings(moveOperationMoveExchangeMailboxSettings, operation.MoveMailboxSettings);
                admOperation.MoveMailboxSettings = moveOperationMoveExchangeMailboxSettings;
            }
        }

        /// <summary>
        /// Writes copy object operation.
        /// </summary>
        private static void WriteCopyObjectOperation(IAdmWebUIOperation admOperation, CopyOperationConfiguration operation)
        {
            // Unlike the mailbox writers, copy settings are passed on even when null, because
            // WriteCopyObjectSettings treats null as a reset.
            WriteOperation(admOperation, operation);
            WriteCopyObjectSettings(admOperation, operation.CopyObjectSettings);
        }

        private static void WriteCopyObjectSettings(IAdmWebUIOperation admOperation, CopyObjectSettings copyObjectSettings)
        {
            IAdmWebUICopyObjectOperation admCopyObjectOperation;
            // If the object lacks the copy interface, or its ping fails, nothing beyond the common
            // fields already written is changed.
            try
            {
                admCopyObjectOperation = (IAdmWebUICopyObjectOperation)admOperation;
                admCopyObjectOperation.PingIAdmWebUICopyObjectOperation();
            }
            catch (Exception)
            {
                return;
            }

            // Null in the model replaces the stored settings with a fresh
            // AdmWebUICopyObjectSettings rather than leaving them as they were.
            if (copyObjectSettings == null)
            {
                admCopyObjectOperation.CopyObjectSettings = new AdmWebUICopyObjectSettings();
                return;
            }

            // Each option group is read, updated through WriteDisplayCheckboxOptions and assigned
            // back. The whole settings object is then assigned back to the operation.
            var javascriptAdmCopyObjectSettings = admCopyObjectOperation.CopyObjectSettings;
            var javascriptCopyGroupMembersOptions = javascriptAdmCopyObjectSettings.CopyGroupMembersOptions;
            WriteDisplayCheckboxOptions(javascriptCopyGroupMembersOptions, copyObjectSettings.CopyGroupMembersOptions);
            javascriptAdmCopyObjectSettings.CopyGroupMembersOptions = javascriptCopyGroupMembersOptions;

            var javascriptCopyGroupMembershipOptions = javascriptAdmCopyObjectSettings.CopyGroupMembershipOptions;
            WriteDisplayCheckboxOptions(javascriptCopyGroupMembershipOptions, copyObjectSettings.CopyGroupMembershipOptions);
            javascriptAdmCopyObjectSettings.CopyGroupMembershipOptions = javascriptCopyGroupMembershipOptions;

            admCopyObjectOperation.CopyObjectSettings = javascriptAdmCopyObjectSettings;
        }

        /// <summary>
        /// Rebuilds the stored per-recipient-type array from the model merged with the existing
        /// entries. It is skipped entirely when the model carries no recipient-type settings.
        /// </summary>
        private static void WriteOperation(IAdmWebUIEditExchangePropertiesOperation admOperation, EditExchangePropertiesOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);
            if (operation.RecipientTypeSettings != null)
            {
                // Incoming settings are keyed by recipient type, so a repeated type in the model
                // throws ArgumentException.
                var webUISettings = new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, ExchangePropertiesSettingsRecipientType>(
                    operation.RecipientTypeSettings.Length);
                foreach (var exchangePropertiesSettingsRecipientType in operation.RecipientTypeSettings)
                {
                    webUISettings.Add(exchangePropertiesSettingsRecipientType.RecipientType, exchangePropertiesSettingsRecipientType);
                }

                // Stored settings are keyed the same way, so types absent from the model can be
                // carried over unchanged.
                var admOldSettings = new Dictionary<
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, IAdmWebUIExchangePropertiesSettingsRecipientType>(
                    admOperation.RecipientTypeSettings.Length);
                foreach (var exchangePropertiesSettingsRecipientType in admOperation.RecipientTypeSettings)
                {
                    admOldSettings.Add(exchangePropertiesSettingsRecipientType.RecipientType, exchangePropertiesSettingsRecipientType);
                }

                var admNewSettings = new List<IAdmWebUIExchangePropertiesSettingsRecipientType>(admOperation.RecipientTypeSettings.Length);
                // Rebuilds the array in the fixed recipient-type order. A type present in the
                // model gets a freshly built entry, a type that is only stored keeps its old
                // object, and a type in neither is omitted. For example, model {User} with stored
                // {User, Contact} yields [new User, old Contact].
                foreach (var editExchangePropertiesRecipientType in exchangePropertiesRecipientTypes)
                {
                    ExchangePropertiesSettingsRecipientType settingsForType;
                    if (webUISettings.TryGetValue(editExchangePropertiesRecipientType, out settingsForType))
                    {
                        // A new settings object is filled instead of updating the stored one, so
                        // no stored values for this type are merged into the result.
                        var exchangePropertiesSettings = new AdmWebUIExchangePropertiesSettings();
                        WriteExchangePropertiesSettings(exchangePropertiesSettings, settingsForType.ExchangePropertiesSettings);

                        admNewSettings.Add(
                            new AdmWebUIExchangePropertiesSettingsRecipientType(
                                settingsForType.Enabled,
                                settingsForType.RecipientType,
                                exchangePropertiesSettings));
                    }
                    else
                    {
                        IAdmWebUIExchangePropertiesSettingsRecipientType exchangePropertiesSettingsForType;
                        if (admOldSettings.TryGetValue(editExchangePropertiesRecipientType, out exchangePropertiesSettingsForType))
                        {
                            admNewSettings.Add(exchangePropertiesSettingsForType);
                        }
                    }
                }

                // Stored types outside the fixed list are not carried into the new array, so
                // assigning it removes them.
                admOperation.RecipientTypeSettings = admNewSettings.ToArray();
            }
        }

        /// <summary>
        /// Brings the stored custom-command collection in line with the model by deleting entries
        /// and recreating them rather than editing them in place. It then writes each non-reset
        /// item and finally the default enabled state.
        /// </summary>
        private void WriteCustomCommands(
            IAdmWebUICustomCommandOperationCollection admCustomCommands, CustomCommandsSettings customCommandsSettings)
        {
            var guidsForDeleting = new List<Guid>();

            // Every stored command the context recognises is scheduled for removal, whether or not
            // the model mentions it. Commands the context can't resolve survive unless a reset
            // item names them. new Guid throws FormatException on a stored ID that isn't a valid
            // GUID.
            foreach (IAdmWebUICustomCommandOperation admCustomCommandOperation in admCustomCommands)
            {
                var customCommandOperationId = new Guid(admCustomCommandOperation.CustomCommandId);

                var customCommandInfo = Context.GetCustomCommandInfo(customCommandOperationId);
                if (customCommandInfo != null)
                {
                    guidsForDeleting.Add(customCommandOperationId);
                }
            }

            // A reset item removes its stored entry even if the context no longer recognises the
            // command. The Contains check keeps an ID from being listed twice.
            foreach (var configItem in customCommandsSettings.Items)
            {
                if (configItem.ResetSettingsToDefault)
                {
                    var customCommand = admCustomCommands.GetItem(configItem.CustomCommandId.ToString());
                    var alreadyMarkedForDeleting = guidsForDeleting.Contains(configItem.CustomCommandId);

                    if (customCommand != null && !alreadyMarkedForDeleting)
                    {
                        guidsForDeleting.Add(configItem.CustomCommandId);
                    }
                }
            }

            // Removal happens only after both scans, so the collection isn't changed while it is
            // being enumerated.
            foreach (var id in guidsForDeleting)
            {
                admCustomCommands.Remove(id.ToString());
            }

            // Reset items are not recreated, so they no longer appear when the settings are read
            // back.
            foreach (var configItem in customCommandsSettings.Items)
            {
                if (!configItem.ResetSettingsToDefault)
                {
                    // Items for commands the context doesn't know are skipped and produce no
                    // stored entry.
                    var customCommandInfo = Context.GetCustomCommandInfo(configItem.CustomCommandId);

                    if (customCommandInfo != null)
                    {
                        var customCommandOperationId = configItem.CustomCommandId.ToString();
                        var customCommandOperation = admCustomCommands.GetItem(customCommandOperationId);
                        // If no entry with this ID string exists, which is the usual case after
                        // the removals above, a new one is created, given the ID and added.
                        if (customCommandOperation == null)
                        {
                            customCommandOperation = admCustomCommands.Create();
                            customCommandOperation.CustomCommandId = customCommandOperationId;

                            admCustomCommands.Add(customCommandOperation);
                        }

                        // Detailed command settings are written only when the object supports
                        // IAdmWebUICustomCommandOperation2 and its ping succeeds; otherwise they
                        // are dropped.
                        var customCommandOperation2 = customCommandOperation as IAdmWebUICustomCommandOperation2;
                        if (customCommandOperation2 != null)
                        {
                            var isSupported = false;
                            try
                            {
                                customCommandOperation2.PingIAdmWebUICustomCommandOperation2();
                                isSupported = true;
                            }
                            catch (Exception)
                            {
                            }

                            if (isSupported)
                            {
                                var admSettings = customCommandOperation2.Settings;
                                WriteCustomCommandSettings(admSettings, configItem.Settings, customCommandInfo);
                                customCommandOperation2.Settings = admSettings;
                            }
                        }

                        // Common fields are written last. When the entry supports
                        // IAdmWebUIOperation2 and the item has both positional values, this also
                        // marks it as persisted.
                        WriteOperation(customCommandOperation, configItem);
                    }
                }
            }

            // DefaultEnabledState is stored only when the collection exposes the newer interface.
            // Otherwise the model's value is dropped, and reads fall back to true.
            var customCommandCollection2 = GetAdmCustomCommandCollection2(admCustomCommands);
            if (customCommandCollection2 != null)
            {
                customCommandCollection2.DefaultEnabledState = customCommandsSettings.DefaultEnabledState;
            }
        }

        /// <summary>
        /// A null FilterEnabled leaves both the stored filter flag and the filter settings
        /// untouched. A null AutoStartSearchEnabled leaves that flag untouched.
        /// </summary>
        private static void WriteOperation(IAdmWebUIAddMembersOperation admOperation, AddMembersOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);
            if (operation.FilterEnabled != null)
            {
                admOperation.FilterEnabled = operation.FilterEnabled.Value;

                var admOperationFilterSettings = admOperation.FilterSettings;
                WriteMembersFilterSettings(admOperationFilterSettings, operation.FilterSettings);
                admOperation.FilterSettings = admOperationFilterSettings;
            }
            if ((operation.AutoStartSearchEnabled != null))
            {
                admOperation.AutoStartSearchEnabled = operation.AutoStartSearchEnabled.Value;
            }
        }

        /// <summary>
        /// Same rules as the add-members writer, with the filter written through
        /// WriteGroupFilterSettings.
        /// </summary>
        private static void WriteOperation(IAdmWebUIAddToGroupOperation admOperation, AddToGroupOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);
            if (operation.FilterEnabled != null)
            {
                admOperation.FilterEnabled = operation.FilterEnabled.Value;

                var admOperationFilterSettings = admOperation.FilterSettings;
                WriteGroupFilterSettings(admOperationFilterSettings, operation.FilterSettings);
                admOperation.FilterSettings = admOperationFilterSettings;
            }
            if ((operation.AutoStartSearchEnabled != null))
            {
                admOperation.AutoStartSearchEnabled = operation.AutoStartSearchEnabled.Value;
            }
        }

        /// <summary>
        /// Object-type settings are written only when AllObjectTypesEnabled has a value. In that
        /// case SpecificObjectTypes is copied into a new array and replaces the stored list.
        /// </summary>
        private static void WriteOperation(IAdmWebUICreateOperation admOperation, CreateOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);
            if (operation.AllObjectTypesEnabled != null)
            {
                admOperation.AllObjectTypesEnabled = operation.AllObjectTypesEnabled.Value;
                admOperation.SpecificObjectTypes = operation.SpecificObjectTypes.ToArray();
            }
        }

        /// <summary>
        /// Both nested objects are fetched, updated and assigned back. A null custom message in the
        /// model leaves the stored one unchanged through WriteCustomMessage.
        /// </summary>
        private static void WriteOperation(IAdmWebUIResetPasswordOperation admOperation, ResetPasswordOperationConfiguration operation)
        {
            WriteOperation((IAdmWebUIOperation)admOperation, operation);

            var admParameters = admOperation.Parameters;
            var admCustomMessage = admOperation.CustomMessage;

            WriteResetPasswordSettings(admParameters, operation.Parameters);
            WriteCustomMessage(admCustomMessage, operation.CustomMessage);

            admOperation.CustomMessage = admCustomMessage;
            admOperation.Parameters = admParameters;
        }

        /// <summary>
        /// Common fields are written for any object, but parameters only when the object implements
        /// the restore interface, matching the tolerant read path.
        /// </summary>
        private void WriteRestoreObjectOperation(IAdmWebUIOperation admOperation, RestoreObjectOperationConfiguration operation)
        {
            WriteOperation(admOperation, operation);

            var admRestoreObjectOperation = admOperation as IAdmWebUIRestoreObjectOperation;
            if (admRestoreObjectOperation != null)
            {
                var admParameters = admRestoreObjectOperation.Parameters;

                WriteRestoreObjectSettings(admParameters, operation.Parameters);

                admRestoreObjectOperation.Parameters = admParameters;
            }
        }

        /// <summary>
        /// Unlike the other writers, this one writes the newer parameters before the common fields.
        /// When the interface is missing or its ping fails, the model's parameters are dropped and
        /// only the common fields and custom message are written.
        /// </summary>
        private static void WriteOperation(IAdmWebUIChangePasswordOperation admOperation, ChangePasswordOperationConfiguration operation)
        {
            var webUIOperationChangePasswordOperation2 = admOperation as IAdmWebUIChangePasswordOperation2;

            var isSupported = false;
            try
            {
                if (webUIOperationChangePasswordOperation2 != null)
                {
                    webUIOperationChangePasswordOperation2.PingAdmWebUIChangePasswordOperation2();
                    isSupported = true;
                }
            }
            catch (Exception)
            {
            }

            if (isSupported)
            {
                var webUIOperationChangePasswordOperation2Settings = webUIOperationChangePasswordOperation2.Parameters;

                WriteChangePasswordSettings(webUIOperationChangePasswordOperation2Settings, operation.Parameters);
                webUIOperationChangePasswordOperation2.Parameters = webUIOperationChangePasswordOperation2Settings;
            }

            WriteOperation((IAdmWebUIOperation)admOperation, operation);

            var admCustomMessage = admOperation.CustomMessage;
            WriteCustomMessage(admCustomMessage, operation.CustomMessage);
            admOperation.CustomMessage = admCustomMessage;
        }

        /// <summary>
        /// Writes the fields that all operations share. Enabled is always written. Group index,
        /// order priority, the visibility lists and the persisted flag are written only when both
        /// GroupIndex and OrderPriority have values. With GroupIndex 2 and OrderPriority null, only
        /// Enabled changes.
        /// </summary>
        private static void WriteOperation(IAdmWebUIOperation admOperation, OperationConfiguration operation)
        {
            admOperation.Enabled = operation.Enabled;
            if (operation.GroupIndex != null && operation.OrderPriority != null)
            {
                // Positions are assigned only when they differ from the stored values, so
                // unchanged ones are not set again.
                if (admOperation.GroupIndex != operation.GroupIndex.GetValueOrDefault())
                {
                    admOperation.GroupIndex = operation.GroupIndex.Value;
                }

                if (admOperation.OrderPriority != operation.OrderPriority.GetValueOrDefault())
                {
                    admOperation.OrderPriority = operation.OrderPriority.Value;
                }
            }
            else
            {
                return;
            }

            // The stored visibility lists are replaced wholesale with new interop objects built
            // from the model, in model order.
            var admObjectTypeVisibilityCustomizations = operation.ObjectTypeVisibilityCustomizations
                                                                .Select(c =>
                                                                {
                                                                    return new AdmWebUIOperationVisibilityObjectTypeCustomization(c.ObjectType, c.DisplayMode);
                                                                }).Cast<IAdmWebUIOperationVisibilityObjectTypeCustomization>().ToArray();
            admOperation.ObjectTypeVisibilityCustomizations = admObjectTypeVisibilityCustomizations;

            var admGridViewVisibilityCustomizations = operation.GridViewVisibilityCustomizations
                                                                .Select(c =>
                                                                {
                                                                    return new AdmWebUIOperationVisibilityGridViewCustomization(c.GridViewComponent, c.DisplayMode);
                                                                }).Cast<IAdmWebUIOperationVisibilityGridViewCustomization>().ToArray();
            admOperation.GridViewVisibilityCustomizations = admGridViewVisibilityCustomizations;

            // Setting IsPersisted makes later reads convert this operation from its own values
            // instead of regenerating Exchange-task defaults. Objects without IAdmWebUIOperation2
            // skip this step without error.
            try
            {
                var admOperation2 = (IAdmWebUIOperation2)admOperation;
                admOperation2.PingIAdmWebUIOperation2();
                admOperation2.IsPersisted = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Null leaves the stored custom message exactly as it was.
        /// </summary>
        private static void WriteCustomMessage(IAdmWebUICustomMessage admParameters, CustomMessage parameters)
        {
            if (parameters != null)
            {
                admParameters.Enabled = parameters.Enabled;
                admParameters.Text = parameters.Text;
            }
        }

        /// <summary>
        /// Returns the collection as IAdmWebUICustomCommandOperationCollection2 only if the cast
        /// works and the ping succeeds. It returns null otherwise, which both the read and write
        /// paths treat as the feature being unavailable.
        /// </summary>
        private static IAdmWebUICustomCommandOperationCollection2 GetAdmCustomCommandCollection2(
            IAdmWebUICustomCommandOperationCollection customCommandOperations)
        {
            var admCustomCommandOperations2 = customCommandOperations as IAdmWebUICustomCommandOperationCollection2;
            if (admCustomCommandOperations2 != null)
            {
                try
                {
                    admCustomCommandOperations2.PingIAdmWebUICustomCommandOperationCollection2();
                    return admCustomCommandOperations2;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Fixed set and order of recipient types used by all Exchange-properties conversions. Both
        /// read paths emit exactly one entry per element, and the write path drops stored entries
        /// for types not listed.
        /// </summary>
        private static readonly ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] exchangePropertiesRecipientTypes =
            new []
            {
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.admWebUIRcptTypeUser,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.admWebUIRcptTypeContact,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.admWebUIRcptTypeMailEnabledGroup,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.admWebUIRcptTypeMailEnabledPublicFolder,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.admWebUIRcptTypeDynamicDistributionGroup,
                ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.admWebUIRcptTypeRemoteMailbox,
            };
        #endregion
    }
}
