/*
 * Converts WebUI operation settings, read through the Adsi interop interfaces, into the web
 * layer's OperationConfiguration objects. CreateManagementOperationsSettings walks the
 * operation-type enum minus one excluded value, fetches each operation from the settings object
 * and hands it to a CreateWebUIOperation overload, or builds a replacement for missing or
 * unpersisted entries. Each overload first builds the shared object-view and grid-view
 * customization arrays, then converts its type-specific settings, and reads Enabled, GroupIndex
 * and OrderPriority through the IAdmWebUIOperation view of the same object. Newer interface
 * versions (the ones ending in 2) are probed with a ping call inside a try/catch, and a failed
 * probe leads to null or default settings. Custom command operations are converted in a separate
 * pass and kept only when matching command info is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        #region Operations

        /// <summary>
        /// Creates an add to group operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIAddToGroupOperation webUIOperation)
        {
            // Every overload in this part starts with the same two calls, which copy the base
            // operation's visibility customizations into web-layer arrays through the helpers near
            // the end of this part.
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);
            // FilterSettings is converted whether or not FilterEnabled is set, so both the flag
            // and the converted settings reach the configuration independently.
            var groupFilterSettings = CreateGroupFilterSettings(webUIOperation.FilterSettings);

            // Enabled, GroupIndex and OrderPriority are read through the IAdmWebUIOperation view
            // of the same object, because the add-to-group interface is used here only for its
            // type-specific members.
            return new AddToGroupOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority,
                webUIOperation.FilterEnabled, groupFilterSettings, webUIOperation.AutoStartSearchEnabled);
        }

        /// <summary>
        /// Creates a create operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUICreateOperation webUIOperation)
        {
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);

            // AllObjectTypesEnabled and SpecificObjectTypes are passed through as read, with no
            // conversion step.
            return new CreateOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority,
                webUIOperation.AllObjectTypesEnabled, webUIOperation.SpecificObjectTypes);
        }

        /// <summary>
        /// Converts custom commands according to the custom command settings.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <param name="customCommandInfoWrapper">
        /// Custom command info.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(
            IAdmWebUICustomCommandOperation webUIOperation, AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            // WebUIOperation.
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            // The two customization arrays are built before the optional settings probe, so they
            // are produced even when the newer interface is absent.
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);

            // settings stays null unless the object implements IAdmWebUICustomCommandOperation2
            // and its ping returns normally; in every other case the configuration is built with
            // null settings.
            CustomCommandSettings settings = null;
            // The as cast yields null when the object does not expose the second interface
            // version, which skips the probe entirely.
            var settings2 = webUIOperation as IAdmWebUICustomCommandOperation2;
            if (settings2 != null)
            {
                var isWebUIOperation2PingSuccess = false;
                try
                {
                    // The ping is used only as a test call; any exception is swallowed and leaves
                    // the success flag false, so Settings is read only after the ping has
                    // returned.
                    settings2.PingIAdmWebUICustomCommandOperation2();
                    isWebUIOperation2PingSuccess = true;
                }
                catch (Exception)
                {
                }

                if (isWebUIOperation2PingSuccess)
                {
                    // The command info is passed along so CreateCustomCommandSettings can work
                    // from both the stored settings and the command's own info.
                    settings = CreateCustomCommandSettings(settings2.Settings, customCommandInfoWrapper);
                }
            }

            // CustomCommandId is parsed with new Guid(string), which throws FormatException if the
            // stored identifier is not in a GUID format; the null argument is passed as written.
            return new CustomCommandOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, new Guid(webUIOperation.CustomCommandId), null, settings);
        }

        /// <summary>
        /// Creates a create mailbox operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUICreateMailboxOperation webUIOperation)
        {
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);
            // The mailbox creation settings go through their own converter; the result is passed
            // as the single type-specific argument.
            var createExchangeMailboxSettings = CreateCreateExchangeMailboxSettings(webUIOperation.CreateMailboxSettings);

            return new CreateMailboxOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, createExchangeMailboxSettings);
        }

        /// <summary>
        /// Creates a move mailbox operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIMoveMailboxOperation webUIOperation)
        {
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);
            // Same pattern as mailbox creation: convert MoveMailboxSettings, then pass it after
            // the common values.
            var moveExchangeMailboxSettings = CreateMoveExchangeMailboxSettings(webUIOperation.MoveMailboxSettings);

            return new MoveMailboxOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, moveExchangeMailboxSettings);
        }

        /// <summary>
        /// Creates an edit Exchange properties operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIEditExchangePropertiesOperation webUIOperation)
        {
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);

            // Copy webUIOperation.RecipientTypeSettings to a dictionary to simplify access.
            var webUIOperationSettingsDictionary =
                new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, IAdmWebUIExchangePropertiesSettingsRecipientType>(
                    webUIOperation.RecipientTypeSettings.Length);
            // Dictionary.Add throws ArgumentException on a repeated key, so the loaded
            // RecipientTypeSettings must hold each recipient type at most once for this conversion
            // to succeed.
            foreach (var webUIOperationExchangePropertiesSettingsRecipientType in webUIOperation.RecipientTypeSettings)
            {
                webUIOperationSettingsDictionary.Add(webUIOperationExchangePropertiesSettingsRecipientType.RecipientType,
                    webUIOperationExchangePropertiesSettingsRecipientType);
            }

            // Build settings with all default values merged with the loaded ones.
            var settingsRecipientTypes =
                new List<
                    Exchange.ExchangePropertiesSettingsRecipientType>(
                        defaultEditExchangePropertiesRecipientTypes.Length);
            // The result follows defaultEditExchangePropertiesRecipientTypes in count and order,
            // not the loaded array; loaded types missing from the defaults are dropped. Example:
            // defaults [A, B, C] with loaded [B] gives A as a disabled default, B from the loaded
            // data, and C as a disabled default.
            foreach (var defaultEditExchangePropertiesRecipientType in defaultEditExchangePropertiesRecipientTypes)
            {
                // Search recipient type.
                IAdmWebUIExchangePropertiesSettingsRecipientType webUIOperationExchangePropertiesSettings;
                // A recipient type without loaded settings falls to the else branch, which adds it
                // disabled with a new empty ExchangePropertiesSettings.
                if (webUIOperationSettingsDictionary.TryGetValue(defaultEditExchangePropertiesRecipientType,
                    out webUIOperationExchangePropertiesSettings))
                {
                    // The default recipient type is passed to CreateExchangeProperties together
                    // with the loaded properties settings.
                    var exchangePropertiesSettings =
                        CreateExchangeProperties(webUIOperationExchangePropertiesSettings.ExchangePropertiesSettings,
                            defaultEditExchangePropertiesRecipientType);
                    // Enabled and RecipientType come from the loaded entry; TryGetValue matched it
                    // by the same key, so its RecipientType equals the default type being
                    // processed.
                    settingsRecipientTypes.Add(
                        CreateExchangeSettingsRecipientType(webUIOperationExchangePropertiesSettings.Enabled,
                            webUIOperationExchangePropertiesSettings.RecipientType, exchangePropertiesSettings));
                }else
                {
                    // Restore default settings.
                    settingsRecipientTypes.Add(CreateExchangeSettingsRecipientType(false,
                            defaultEditExchangePropertiesRecipientType, new Exchange.ExchangePropertiesSettings()));
                }
            }

            // The list is copied to an array whose length equals the number of default recipient
            // types.
            return new EditExchangePropertiesOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, settingsRecipientTypes.ToArray());
        }

        /// <summary>
        /// Creates a reset password operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIResetPasswordOperation webUIOperation)
        {
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);

            // Reset password takes its settings from Parameters directly, with no version probe,
            // unlike change password below.
            var settings = CreateResetPasswordSettings(webUIOperation.Parameters);
            // The custom message is converted by the same helper that the change password overload
            // uses.
            var customMessage = CreateCustomMessage(webUIOperation.CustomMessage);

            return new ResetPasswordOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, settings, customMessage);
        }

        /// <summary>
        /// Creates a change password operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private static OperationConfiguration CreateWebUIOperation(IAdmWebUIChangePasswordOperation webUIOperation)
        {
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);

            var customMessage = CreateCustomMessage(webUIOperation.CustomMessage);

            // Here the null check sits inside the try block; a null cast result leaves the flag
            // false, just as a throwing ping does.
            var settings2 = webUIOperation as IAdmWebUIChangePasswordOperation2;
            var isWebUIOperation2PingSuccess = false;
            try
            {
                if (settings2 != null)
                {
                    // Only a normal return from the ping sets the flag; any exception keeps the
                    // fallback path.
                    settings2.PingAdmWebUIChangePasswordOperation2();
                    isWebUIOperation2PingSuccess = true;
                }
            }
            catch (Exception)
            {
            }

            // After this branch settings is never left null by this method: it is converted from
            // settings2.Parameters when the probe succeeded, otherwise
            // CreateDefaultChangePasswordSettings supplies it.
            ChangePasswordSettings settings = null;
            if (isWebUIOperation2PingSuccess)
                settings = CreateChangePasswordSettings(settings2.Parameters);
            else
                settings = CreateDefaultChangePasswordSettings();

            return new ChangePasswordOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, customMessage, settings);
        }

        /// <summary>
        /// Creates a restore object operation configuration.
        /// </summary>
        /// <param name="webUIOperation">
        /// Supported WebUI configuration usage.
        /// </param>
        /// <returns>
        /// A converted configuration.
        /// </returns>
        private OperationConfiguration CreateWebUIOperation(IAdmWebUIRestoreObjectOperation webUIOperation)
        {
            // This overload is an instance method, unlike the static ones above, and is called
            // through this from CreateWebUIRestoreObjectOperation.
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);

            // Parameters is converted without any probe, because this path is taken only when the
            // object already implements the restore-object interface.
            var settings = CreateRestoreObjectSettings(webUIOperation.Parameters);

            return new RestoreObjectOperationConfiguration((webUIOperation as IAdmWebUIOperation).Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, (webUIOperation as IAdmWebUIOperation).GroupIndex,
                (webUIOperation as IAdmWebUIOperation).OrderPriority, settings);
        }

        /// <summary>
        /// Creates a restore object configuration.
        /// </summary>
        /// <param name="webUIOperation">Operation.</param>
        /// <returns>A new restore object operation.</returns>
        private OperationConfiguration CreateWebUIRestoreObjectOperation(IAdmWebUIOperation webUIOperation)
        {
            // The method accepts the base interface so a caller can get a restore-object
            // configuration even when the stored object does not implement
            // IAdmWebUIRestoreObjectOperation.
            var webUIRestoreObjectOperation = webUIOperation as IAdmWebUIRestoreObjectOperation;
            if (webUIRestoreObjectOperation != null)
            {
                // IAdmWebUIRestoreObjectOperation.
                return this.CreateWebUIOperation(webUIRestoreObjectOperation);
            }

            // Default IAdmWebUIRestoreObjectOperation.
            var objectViewCustomizationItems = CreateOperationObjectViewCustomizationItems(webUIOperation);
            // In the fallback the customization arrays come from the base interface and the
            // settings from CreateDefaultRestoreObjectSettings.
            var gridViewCustomizationItems = CreateOperationGridViewCustomizationItems(webUIOperation);
            var settings = CreateDefaultRestoreObjectSettings();

            // The parameter is already typed as IAdmWebUIOperation, so the common values are read
            // directly with no cast.
            return new RestoreObjectOperationConfiguration(webUIOperation.Enabled,
                objectViewCustomizationItems, gridViewCustomizationItems, webUIOperation.GroupIndex,
                webUIOperation.OrderPriority, settings);
        }

        /// <summary>
        /// Builds one OperationGridViewCustomization per GridViewVisibilityCustomizations entry, in
        /// the same order, copying GridViewComponent and DisplayMode; an empty source gives an
        /// empty array.
        /// </summary>
        private static OperationGridViewCustomization[] CreateOperationGridViewCustomizationItems(
            IAdmWebUIOperation webUIOperation)
        {
            var gridViewCustomizations = webUIOperation.GridViewVisibilityCustomizations;
            var n = gridViewCustomizations.Length;
            var operationGridViewCustomizationItems = new OperationGridViewCustomization[n];
            for (var i = 0; i < n; ++i)
            {
                var gridViewCustomization = gridViewCustomizations[i];
                operationGridViewCustomizationItems[i] = new OperationGridViewCustomization(
                    gridViewCustomization.GridViewComponent, gridViewCustomization.DisplayMode);
            }
            return operationGridViewCustomizationItems;
        }

        /// <summary>
        /// Builds one OperationObjectTypeCustomization per ObjectTypeVisibilityCustomizations
        /// entry, in the same order, copying ObjectType and DisplayMode; an empty source gives an
        /// empty array.
        /// </summary>
        private static OperationObjectTypeCustomization[] CreateOperationObjectViewCustomizationItems(
            IAdmWebUIOperation webUIOperation)
        {
            var objectTypeCustomizations = webUIOperation.ObjectTypeVisibilityCustomizations;
            var n = objectTypeCustomizations.Length;
            var operationObjectTypeCustomizationItems = new OperationObjectTypeCustomization[n];
            for (var i = 0; i < n; ++i)
            {
                var gridViewCustomization = objectTypeCustomizations[i];
                operationObjectTypeCustomizationItems[i] = new OperationObjectTypeCustomization(
                    gridViewCustomization.ObjectType, gridViewCustomization.DisplayMode);
            }
            return operationObjectTypeCustomizationItems;
        }

        /// <summary>
        /// Builds ManagementOperationsSettings from two lists: built-in operations collected per
        /// enum value, and custom command operations whose command id resolves through
        /// customCommandInfoWrappers.
        /// </summary>
        private ManagementOperationsSettings CreateManagementOperationsSettings(IAdmWebUIManagementOperationsSettings admSettings, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            // Built-in and custom command configurations are gathered separately and become the
            // two array arguments of the result.
            var operationConfigs = new List<OperationConfiguration>();
            var customCommandOperationConfigs = new List<CustomCommandOperationConfiguration>();

            #region UserCertificateDistribution6.0-
			// Manually restore the operation UserCertificateDistribution6.0- to undeleted state if it was persisted
			// before and was deleted because the operation is common for all EditTabs in old Web.Console 6.0- but common
			// for all Web.Console operations in new style Web.Console 6.0+ that supports EditTabs with one operation per
			// EditTab.
			// See migration code in AdmWebUIManagementOperationsSettingsWrapper.
			var operationTypes = ((ADM_WEBUI_OPERATION_TYPE_ENUM[])Enum.GetValues(typeof (ADM_WEBUI_OPERATION_TYPE_ENUM)))
                .Except(new[] { ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_UserCertificateDistribution6_0 })
                .ToArray();
            #endregion

            // The Exchange tasks operation is fetched once, before the loop, and handed to every
            // CreateNotPersistedWebUIOperation call; the direct cast throws InvalidCastException
            // if a non-null result lacks that interface.
            var webUIExchangeTasksOperation = (IAdmWebUIExchangeTasksOperation)admSettings.GetOperation(
                ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MailboxTask);

            // Iteration follows the order of the enum values from Enum.GetValues, so
            // operationConfigs ends up in that order, minus any skipped entries.
            foreach (var operationType in operationTypes)
            {
                OperationConfiguration operationConfiguration = null;
                // A null result from GetOperation means the type is absent from the stored
                // settings and is handled in the else branch.
                var webUIOperation = admSettings.GetOperation(operationType);
                if (webUIOperation != null)
                {
                    // Override restored operation.
                    var webUIOperation2 = webUIOperation as IAdmWebUIOperation2;
                    // isPersisted starts as true, so an operation without the second interface, or
                    // whose ping or IsPersisted throws, is treated as persisted and converted
                    // normally.
                    var isPersisted = true;
                    try
                    {
                        if (webUIOperation2 != null)
                        {
                            webUIOperation2.PingIAdmWebUIOperation2();
                            isPersisted = webUIOperation2.IsPersisted;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // For an unpersisted operation the stored GroupIndex and OrderPriority are
                    // kept, while the configuration itself comes from
                    // CreateNotPersistedWebUIOperation.
                    if (!isPersisted)
                    {
                        // Override not persisted presets. Create not persisted as deleted.
                        operationConfiguration = CreateNotPersistedWebUIOperation(webUIOperation.OperationType,
                            webUIOperation.GroupIndex, webUIOperation.OrderPriority, webUIExchangeTasksOperation);
                    }

                    // Reached both for persisted operations and when
                    // CreateNotPersistedWebUIOperation returned null; in either case the stored
                    // operation is converted by the general overload.
                    if (operationConfiguration == null)
                    {
                        // Only if operationConfiguration == null, it means that the operation was not overriden.
                        operationConfiguration = this.CreateWebUIOperation(webUIOperation);
                    }
                }
                else
                {
                    // Create up to date persisted presets from the previous Web.Console version.
                    operationConfiguration = CreateNotPersistedWebUIOperation(operationType, null, null,
                        webUIExchangeTasksOperation);
                }

                // A null configuration is not added, so an operation type can be left out of the
                // result entirely.
                if (operationConfiguration != null)
                {
                    operationConfigs.Add(operationConfiguration);
                }
            }

            // The explicitly typed foreach casts each element to IAdmWebUICustomCommandOperation
            // at runtime and throws InvalidCastException for an element that does not implement
            // it.
            foreach (IAdmWebUICustomCommandOperation webUICustomCommandOperation in admSettings.CustomCommandOperations)
            {
                // The command id is looked up in the supplied dictionary; a null result leaves
                // this custom command operation out of the result.
                var customCommandInfoWrapper = GetCustomCommandInfoWrapper(webUICustomCommandOperation.CustomCommandId, customCommandInfoWrappers);
                if (customCommandInfoWrapper != null)
                {
                    // The cast is valid because this overload always returns a
                    // CustomCommandOperationConfiguration.
                    customCommandOperationConfigs.Add((CustomCommandOperationConfiguration)CreateWebUIOperation(webUICustomCommandOperation, customCommandInfoWrapper));
                }
            }

            // Both lists are copied to arrays; either may be empty when nothing was found or
            // converted.
            return new ManagementOperationsSettings(
                operationConfigs.ToArray(), customCommandOperationConfigs.ToArray());
        }
        #endregion
    }
}
