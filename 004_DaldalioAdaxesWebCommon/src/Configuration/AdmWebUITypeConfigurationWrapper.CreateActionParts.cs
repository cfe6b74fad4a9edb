/*
 * Converts a web interface type configuration, held as ADSI interop objects, into the parameter
 * objects the web layer uses, and copies one such configuration into another. CopyTo assigns the
 * source ADSI object's settings onto the destination's, adjusting the sign-in auto-logon settings
 * first so SAML data is referenced rather than carried along. ReadConfigurationParameters fills
 * the base parameters with type-specific settings through a chain of Create helpers. It builds the
 * custom command lookup once and hands it to both the operations and the actions builders. Newer
 * interface versions are probed with a cast and a ping inside try blocks, and a failure falls back
 * to null or default values instead of aborting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Parameters;
namespace Daldalio.Adaxes.Web.Common.Configuration {
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
    using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;
    using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
    using Daldalio.Adaxes.Web.Common.Configuration.HomePage;
    using Daldalio.Adaxes.Web.Common.Configuration.Sections;
    using Daldalio.Adaxes.Web.Common.Directory;

    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        /// <summary>
        /// Copies settings one property at a time from this wrapper's ADSI object to the
        /// destination's. Properties are assigned directly, so the destination receives whatever
        /// objects the source getters return. Only the mouseover popup settings depend on the newer
        /// interface and may be skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void CopyTo(IAdmWebUITypeConfigurationWrapper destinationWrapper)
        {
            // A null destination is rejected before any property is touched, so nothing is
            // half-copied in that case.
            if (destinationWrapper == null)
                throw new ArgumentNullException("destinationWrapper");

            // The destination must be this concrete wrapper type, because its AdmTop is reached
            // through a cast. Any other IAdmWebUITypeConfigurationWrapper implementation throws
            // InvalidCastException here, before any copying starts.
            IAdmWebUITypeConfiguration destinationWebUITypeConfiguration = (IAdmWebUITypeConfiguration)((AdmWebUITypeConfigurationWrapper)destinationWrapper).AdmTop;
            IAdmWebUITypeConfiguration sourceWebUITypeConfiguration = (IAdmWebUITypeConfiguration)AdmTop;

            // A cast with as yields null when the source's auto-logon settings do not implement
            // the newer interface. In that case the SAML adjustment is skipped and null is later
            // assigned to the destination's SignInAutoLogonSettings.
            IAdmWebUISignInAutoLogonSettings2 autoLogonSettings = sourceWebUITypeConfiguration.SignInAutoLogonSettings as IAdmWebUISignInAutoLogonSettings2;
            // The else belongs to the inner if, so SamlSettings is cleared only when the settings
            // object exists and its auto-logon type is not SAML 2.0.
            if (autoLogonSettings != null)
                // Do not share SAML settings through common settings:
                // set CopySamlSettingsFrom if AutoLogonType is SAML 2.0, otherwise remove unnecessary SamlSettings
                if (autoLogonSettings.AutoLogonType == ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML_2_0)
                    autoLogonSettings.CopySamlSettingsFrom = WebUITypeId;
                else
                    autoLogonSettings.SamlSettings = null;

            // The order of these assignments matters only in that the auto-logon object must
            // already be adjusted above before it is handed to the destination.
            destinationWebUITypeConfiguration.Enabled = sourceWebUITypeConfiguration.Enabled;
            destinationWebUITypeConfiguration.SignInAutoLogonSettings = autoLogonSettings;
            destinationWebUITypeConfiguration.SignInBruteForceProtectionSettings = sourceWebUITypeConfiguration.SignInBruteForceProtectionSettings;
            destinationWebUITypeConfiguration.SignInUsernameSettings = sourceWebUITypeConfiguration.SignInUsernameSettings;
            destinationWebUITypeConfiguration.SignInPageCustomizationSettings = sourceWebUITypeConfiguration.SignInPageCustomizationSettings;
            destinationWebUITypeConfiguration.AccessControlForWebServers = sourceWebUITypeConfiguration.AccessControlForWebServers;
            destinationWebUITypeConfiguration.DesignLogoSettings = sourceWebUITypeConfiguration.DesignLogoSettings;
            destinationWebUITypeConfiguration.DesignFaviconSettings = sourceWebUITypeConfiguration.DesignFaviconSettings;
            destinationWebUITypeConfiguration.DesignColorsSettings = sourceWebUITypeConfiguration.DesignColorsSettings;
            destinationWebUITypeConfiguration.HelpSupportLinkSettings = sourceWebUITypeConfiguration.HelpSupportLinkSettings;
            destinationWebUITypeConfiguration.AdvancedParameters = sourceWebUITypeConfiguration.AdvancedParameters;
            destinationWebUITypeConfiguration.InitialBuiltInConfigurationId = sourceWebUITypeConfiguration.InitialBuiltInConfigurationId;
            // Translations are moved through the getter/setter method pair rather than through a
            // property, but they are still copied as a whole in a single call.
            destinationWebUITypeConfiguration.SetTranslations(sourceWebUITypeConfiguration.GetTranslations());

            destinationWebUITypeConfiguration.Priority = sourceWebUITypeConfiguration.Priority;
            destinationWebUITypeConfiguration.AccessControlForUsers = sourceWebUITypeConfiguration.AccessControlForUsers;
            destinationWebUITypeConfiguration.ComponentsSettings = sourceWebUITypeConfiguration.ComponentsSettings;
            destinationWebUITypeConfiguration.BrowsingAccountPasswordStatusSettings = sourceWebUITypeConfiguration.BrowsingAccountPasswordStatusSettings;
            destinationWebUITypeConfiguration.BrowsingUserImagesSettings = sourceWebUITypeConfiguration.BrowsingUserImagesSettings;
            destinationWebUITypeConfiguration.BrowsingColumnsSettings = sourceWebUITypeConfiguration.BrowsingColumnsSettings;
            destinationWebUITypeConfiguration.BrowsingNavigationSettings = sourceWebUITypeConfiguration.BrowsingNavigationSettings;
            destinationWebUITypeConfiguration.BrowsingFilterOptionsSettings = sourceWebUITypeConfiguration.BrowsingFilterOptionsSettings;
            destinationWebUITypeConfiguration.ManagementFormsViewsSettings = sourceWebUITypeConfiguration.ManagementFormsViewsSettings;
            destinationWebUITypeConfiguration.ManagementOperationsSettings = sourceWebUITypeConfiguration.ManagementOperationsSettings;
            destinationWebUITypeConfiguration.ManagementExecutionLogSettings = sourceWebUITypeConfiguration.ManagementExecutionLogSettings;
            destinationWebUITypeConfiguration.ReportsEnabled = sourceWebUITypeConfiguration.ReportsEnabled;
            destinationWebUITypeConfiguration.ReportsSettings = sourceWebUITypeConfiguration.ReportsSettings;
            destinationWebUITypeConfiguration.SearchEnabled = sourceWebUITypeConfiguration.SearchEnabled;
            destinationWebUITypeConfiguration.SearchSettings = sourceWebUITypeConfiguration.SearchSettings;
            destinationWebUITypeConfiguration.HomePageEnabled = sourceWebUITypeConfiguration.HomePageEnabled;
            destinationWebUITypeConfiguration.SignInUseCommonSettingsEnabled = sourceWebUITypeConfiguration.SignInUseCommonSettingsEnabled;
            destinationWebUITypeConfiguration.HomePageHeaderSettings = sourceWebUITypeConfiguration.HomePageHeaderSettings;
            destinationWebUITypeConfiguration.HomePageContentSettings = sourceWebUITypeConfiguration.HomePageContentSettings;
            destinationWebUITypeConfiguration.HomePageCardsSettings = sourceWebUITypeConfiguration.HomePageCardsSettings;
            destinationWebUITypeConfiguration.HomePageChartsSettings = sourceWebUITypeConfiguration.HomePageChartsSettings;
            destinationWebUITypeConfiguration.ActionsSettings = sourceWebUITypeConfiguration.ActionsSettings;
            destinationWebUITypeConfiguration.PageFooterSettings = sourceWebUITypeConfiguration.PageFooterSettings;
            // Both casts to the newer interface sit inside the try. If either object lacks it, the
            // resulting exception is swallowed and only the mouseover popup settings are left
            // uncopied. Everything assigned above stays in place.
            try
            {
                var destinationConfigWrapper = (IAdmWebUITypeConfiguration2)destinationWebUITypeConfiguration;
                var sourceConfigWrapper = (IAdmWebUITypeConfiguration2)sourceWebUITypeConfiguration;
                destinationConfigWrapper.MouseoverPopupSettings = sourceConfigWrapper.MouseoverPopupSettings;
            }
            catch (Exception)
            {
                // ignored
            }
            
        }

        /// <summary>
        /// Identifies this wrapper as the web interface type kind of configuration for code that
        /// branches on WebUIConfigurationType.
        /// </summary>
        public override WebUIConfigurationType ConfigurationType => WebUIConfigurationType.WebUIType;

        /// <summary>
        /// Reads the type-level settings from AdmTop into a WebUITypeConfigurationParameters, on
        /// top of whatever the base read already filled. Simple flags are copied directly. Nested
        /// settings are either constructed inline from their ADSI counterparts or delegated to
        /// Create helpers.
        /// </summary>
        protected override WebUIConfigurationParameters ReadConfigurationParameters()
        {
            // The cast succeeds only if the base returns a WebUITypeConfigurationParameters, the
            // type that CreateConfigurationParametersHolder below creates.
            WebUITypeConfigurationParameters result = (WebUITypeConfigurationParameters)base.ReadConfigurationParameters();
            IAdmWebUITypeConfiguration admSettings = (IAdmWebUITypeConfiguration)AdmTop;
            // Built once and shared by the operations settings and the actions settings, so both
            // resolve custom commands from the same lookup.
            var customCommandInfoWrappers = CreateCustomCommandInfoWrappers();

            // Main settings
            result.DisplayName = DisplayName;

            // DisplayName and Priority come from this wrapper's own properties, not from
            // admSettings like the flags that follow.
            result.Priority = Priority;

            result.ReportsEnabled = admSettings.ReportsEnabled;

            result.SearchEnabled = admSettings.SearchEnabled;

            result.HomePageEnabled = admSettings.HomePageEnabled;

            result.SignInUseCommonSettingsEnabled = admSettings.SignInUseCommonSettingsEnabled;

            result.ManagementFormsViewsSettings = CreateManagementFormsViewsSettings(admSettings.ManagementFormsViewsSettings);

            result.ManagementOperationsSettings = CreateManagementOperationsSettings(admSettings.ManagementOperationsSettings, customCommandInfoWrappers);

            IAdmWebUIComponentsSettings admComponentsSettings = admSettings.ComponentsSettings;
            // The arguments are positional and mirror the ADSI component flags in order. A change
            // to the ComponentsSettings constructor's parameter order must be matched here, or
            // values land in the wrong slots without any compile error when the types agree.
            result.ComponentsSettings = new ComponentsSettings(
                admComponentsSettings.FavoritesEnabled,
                admComponentsSettings.BasketEnabled,
                admComponentsSettings.PasswordSelfServiceEnabled,
                admComponentsSettings.PasswordSelfServiceEnrollInvitationEnabled,
                admComponentsSettings.PromptUserToEnrollFrequency,
                admComponentsSettings.ApprovalsEnabled,
                admComponentsSettings.ServiceNotificationsEnabled,
                admComponentsSettings.MyMenuEnabled,
                admComponentsSettings.MyMenuWebUIEnabled,
                admComponentsSettings.MyMenuMyAccountEnabled,
                admComponentsSettings.MyMenuMyApprovalsEnabled,
                admComponentsSettings.MyMenuMyRequestsEnabled,
                admComponentsSettings.MyMenuMyManagedObjectsEnabled,
                admComponentsSettings.MyMenuMyDepartmentEnabled,
                admComponentsSettings.MyMenuMyTeamEnabled,
                admComponentsSettings.MyMenuPssEnabled,
                admComponentsSettings.MyMenuPssEnrollEnabled,
                admComponentsSettings.MyMenuPssReenrollEnabled,
                admComponentsSettings.MyMenuPssDisenrollEnabled,
                admComponentsSettings.MyMenuSettingsEnabled,
                admComponentsSettings.MyMenuSignOutEnabled
            );

            IAdmWebUIPageFooterSettings admPageFooterSettings = admSettings.PageFooterSettings;
            result.PageFooterSettings = new PageFooterSettings(
                admPageFooterSettings.CustomFooterEnabled,
                admPageFooterSettings.CustomFooterHtml
            );

            IAdmWebUIBrowsingAccountPasswordStatusSettings admBrowsingAccountPasswordStatusSettings = admSettings.BrowsingAccountPasswordStatusSettings;
            // The two day counts are passed through unchanged. Any range they must satisfy is not
            // checked here.
            result.BrowsingAccountPasswordStatusSettings = new BrowsingAccountPasswordStatusSettings(
                admBrowsingAccountPasswordStatusSettings.DisplayStatusEnabled,
                admBrowsingAccountPasswordStatusSettings.DisplayStatus,
                admBrowsingAccountPasswordStatusSettings.AccountExpirationAfterDays,
                admBrowsingAccountPasswordStatusSettings.PasswordExpirationAfterDays
            );

            IAdmWebUIBrowsingUserImagesSettings admBrowsingUserImagesSettings = admSettings.BrowsingUserImagesSettings;
            result.BrowsingUserImagesSettings = new BrowsingUserImagesSettings(
                admBrowsingUserImagesSettings.DisplayInGridEnabled,
                admBrowsingUserImagesSettings.CustomUserImagePropertyEnabled,
                admBrowsingUserImagesSettings.CustomUserImageProperty
            );

            IAdmWebUIManagementExecutionLogSettings admManagementExecutionLogSettings = admSettings.ManagementExecutionLogSettings;
            result.ManagementExecutionLogSettings = new ManagementExecutionLogSettings(
                admManagementExecutionLogSettings.ExecutionLogDisplayMode,
                admManagementExecutionLogSettings.ExecutionLogExpandMode
            );

            result.BrowsingNavigationSettings = CreateBrowsingNavigationSettings(admSettings.BrowsingNavigationSettings);

            // Only the user-info display flag is taken from the header settings, so no separate
            // helper is needed.
            result.HomePageHeaderSettings = new HomePageHeaderSettings(admSettings.HomePageHeaderSettings.DisplayUserInfoEnabled);

            result.HomePageContentSettings = CreateHomePageContentSettings(admSettings.HomePageContentSettings);

            result.HomePageChartsSettings = CreateHomepageChartsSettings(admSettings.HomePageChartsSettings);

            result.BrowsingFilterOptionsSettings = CreateBrowsingFilterOptionsSettings(admSettings.BrowsingFilterOptionsSettings);

            result.ActionsSettings = CreateActionsSettings(admSettings.ActionsSettings, customCommandInfoWrappers);

            result.AccessControlForUsers = CreateAccessControlSettings(admSettings.AccessControlForUsers);

            result.ReportsSettings = CreateReportsSettings(admSettings.ReportsSettings);

            result.SearchSettings = CreateSearchSettings(admSettings.SearchSettings);
            // Probes the newer configuration interface: the cast throws if it is not supported,
            // and the ping throws if it is declared but not usable. Either failure routes to the
            // catch.
            try
            {
                var admSettings2 = (IAdmWebUITypeConfiguration2)AdmTop;
                admSettings2.PingIAdmWebUITypeConfiguration2();
                result.MouseoverPopupSettings = CreateMouseoverPopupSettings(admSettings2.MouseoverPopupSettings);
            }

            catch (Exception)
            {
                // On failure CreateMouseoverPopupSettings receives null, so that helper has to
                // produce a fallback value from null input rather than dereference it.
                result.MouseoverPopupSettings = CreateMouseoverPopupSettings(null);
            }

            return result;
        }

        protected override WebUIConfigurationParameters CreateConfigurationParametersHolder()
        {
            return new WebUITypeConfigurationParameters();
        }

        /// <summary>
        /// Converts a group picker's ADSI settings, turning the base container and the specific
        /// group into directory object references and building the group filter. Column
        /// customization is read only when the newer interface is present and answers its ping;
        /// otherwise it stays null.
        /// </summary>
        private TargetGroupSelection CreateTargetGroupSelection(IAdmWebUITargetGroupSelection admSettings)
        {
            DirectoryObjectReference defaultContainer =
                Context.AdsiConvert.ToDirectoryObjectReference(admSettings.BaseContainer);

            DirectoryObjectReference defaultGroup =
                Context.AdsiConvert.ToDirectoryObjectReference(admSettings.SpecificGroup);

            GroupFilterSettings groupFilterSettings = CreateGroupFilterSettings(admSettings.FilterSettings);

            // Ping failures are caught, but an exception thrown later by
            // CreateColumnSettingsCustomization is not, because that call sits outside this try.
            var admSettings2 = admSettings as IAdmWebUITargetGroupSelection2;
            if (admSettings2 != null)
            {
                try
                {
                    admSettings2.PingIAdmWebUITargetGroupSelection2();
                }
                catch (Exception)
                {
                    // Clearing the reference makes the block below treat a failing newer interface
                    // exactly like a missing one.
                    admSettings2 = null;
                }
            }

            ColumnSettingsCustomization columnSettingsCustomization = null;
            if (admSettings2 != null)
            {
                columnSettingsCustomization =
                    CreateColumnSettingsCustomization(admSettings2.ColumnsCustomization);
            }

            return new TargetGroupSelection(
                admSettings.SelectionType,
                defaultGroup,
                admSettings.MultipleSelectionEnabled,
                admSettings.BaseContainerEnabled,
                defaultContainer,
                groupFilterSettings,
                admSettings.AutoStartSearchEnabled,
                columnSettingsCustomization);
        }

        /// <summary>
        /// Converts a container picker's ADSI settings. It resolves both the default and the root
        /// container to references and reads column customization through the same probe-then-read
        /// pattern as the group picker. RestoreObjectSettings depends on it for the restore target.
        /// </summary>
        private TargetContainerSelection CreateTargetContainerSelection(IAdmWebUITargetContainerSelection admSettings)
        {
            DirectoryObjectReference defaultContainer =
                Context.AdsiConvert.ToDirectoryObjectReference(admSettings.DefaultContainer);

            DirectoryObjectReference rootContainer =
                Context.AdsiConvert.ToDirectoryObjectReference(admSettings.RootContainer);

            var admSettings2 = admSettings as IAdmWebUITargetContainerSelection2;
            if (admSettings2 != null)
            {
                try
                {
                    admSettings2.PingIAdmWebUITargetContainerSelection2();
                }
                catch (Exception)
                {
                    admSettings2 = null;
                }
            }

            ColumnSettingsCustomization columnSettingsCustomization = null;
            if (admSettings2 != null)
            {
                columnSettingsCustomization =
                    CreateColumnSettingsCustomization(admSettings2.ColumnsCustomization);
            }

            // The arguments are positional in the TargetContainerSelection constructor's order,
            // which matches the named arguments used in CreateDefaultTargetContainerSelection.
            return new TargetContainerSelection(
                admSettings.RootContainerEnabled,
                rootContainer,
                admSettings.DefaultContainerEnabled,
                defaultContainer,
                admSettings.DefaultContainerForceUseEnabled,
                admSettings.SelectOnlyOrganizationalUnitsEnabled,
                admSettings.LdapFilterEnabled,
                admSettings.LdapFilter,
                admSettings.AutoStartSearchEnabled,
                admSettings.ExcludeRootContainerSelectionEnabled,
                columnSettingsCustomization);
        }

        /// <summary>
        /// Supplies the container picker used when no stored settings exist. Every option is off
        /// except automatic search start. Unlike the read path, it yields a non-null column
        /// customization with OverrideDefaults false and no customized value.
        /// </summary>
        private static TargetContainerSelection CreateDefaultTargetContainerSelection()
        {
            return new TargetContainerSelection(
                rootContainerEnabled: false,
                rootContainer: null,
                defaultContainerEnabled: false,
                defaultContainer: null,
                defaultContainerForceUseEnabled: false,
                selectOnlyOrganizationalUnitsEnabled: false,
                ldapFilterEnabled: false,
                ldapFilter: null,
                autoStartSearchEnabled: true,
                excludeRootContainerSelectionEnabled: false,
                columnSettingsCustomization: new ColumnSettingsCustomization(
                    overrideDefaults: false,
                    customizedValue: null));
        }

        /// <summary>
        /// Converts an object picker's ADSI settings, resolving the base container and the specific
        /// object to references.
        /// </summary>
        private TargetObjectSelection CreateTargetObjectSelection(IAdmWebUITargetObjectSelection admSettings)
        {
            DirectoryObjectReference defaultContainer =
                Context.AdsiConvert.ToDirectoryObjectReference(admSettings.BaseContainer);

            DirectoryObjectReference defaultObject =
                Context.AdsiConvert.ToDirectoryObjectReference(admSettings.SpecificObject);

            ColumnSettingsCustomization columnSettingsCustomization = null;

            // Here the ping and the column read share one try. A failure in either leaves
            // columnSettingsCustomization null and is swallowed, unlike in the group and container
            // pickers, where a read failure propagates.
            var admSettings2 = admSettings as IAdmWebUITargetObjectSelection2;
            if (admSettings2 != null)
            {
                try
                {
                    admSettings2.PingIAdmWebUITargetObjectSelection2();
                    columnSettingsCustomization =
                        CreateColumnSettingsCustomization(admSettings2.ColumnsCustomization);
                }
                catch (Exception)
                {
                }
            }

            return new TargetObjectSelection(
                admSettings.SelectionType,
                admSettings.BaseContainerEnabled,
                defaultContainer,
                defaultObject,
                admSettings.AutoStartSearchEnabled,
                admSettings.AllowedObjectTypesEnabled,
                admSettings.AllowedObjectTypes,
                admSettings.LdapFilterEnabled,
                admSettings.LdapFilter,
                admSettings.MultipleSelectionEnabled,
                columnSettingsCustomization);
        }

        /// <summary>
        /// Pairs the override flag with the converted restore settings. The settings are converted
        /// even when OverrideDefaults is false, so CustomizedValue must be readable in both cases.
        /// </summary>
        private RestoreObjectSettingsCustomization CreateRestoreObjectSettingsCustomization(IAdmWebUIRestoreObjectSettingsCustomization admSettings)
        {
            RestoreObjectSettings customizedValue = CreateRestoreObjectSettings(admSettings.CustomizedValue);
            return new RestoreObjectSettingsCustomization(admSettings.OverrideDefaults, customizedValue);
        }

        /// <summary>
        /// The command info wrapper is passed through so parameter default values can be converted
        /// according to the command's parameter definitions.
        /// </summary>
        private CustomCommandSettingsCustomization CreateCustomCommandSettingsCustomization(
                            IAdmWebUICustomCommandSettingsCustomization admSettings, AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            var customizedValue = CreateCustomCommandSettings(admSettings.CustomizedValue, customCommandInfoWrapper);
            return new CustomCommandSettingsCustomization(admSettings.OverrideDefaults, customizedValue);
        }

        /// <summary>
        /// Copies the predefined key/value fields into a new array of the same length and order. An
        /// empty ADSI array gives an empty array, not null.
        /// </summary>
        private FormCustomization CreateFormCustomization(IAdmWebUIFormCustomization admSettings)
        {
            DirectoryObjectView customizedView = CreateDirectoryObjectView(admSettings.CustomizedView);
            int c = admSettings.PredefinedFields.Length;
            var predefinedFields = new KeyStringItem[c];
            for (int i = 0; i < c; i++)
            {
                IAdmWebUIKeyStringItem admStringItem = admSettings.PredefinedFields[i];
                predefinedFields[i] = new KeyStringItem(admStringItem.Key, admStringItem.Value);
            }

            return new FormCustomization(admSettings.OverrideDefaults, customizedView, predefinedFields);
        }

        /// <summary>
        /// Builds the group's actions in their stored order, dropping any item for which
        /// GetWebUIAction returns null. For example, with three stored actions where the second
        /// yields null, the group ends up with two actions, the first and the third.
        /// </summary>
        private ActionGroup CreateActionGroup(IAdmWebUIActionGroup admSettings, Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            IAdmWebUIActionCollection admActions = admSettings.Actions;
            int c = admActions.Count;
            List<WebUIAction> actions = new List<WebUIAction>(c);
            for (int i = 0; i < c; i++)
            {
                WebUIAction webUIAction = GetWebUIAction(admActions.GetItem(i), customCommandInfoWrappers);
                if (webUIAction != null)
                    actions.Add(webUIAction);
            }

            return new ActionGroup(admSettings.Enabled, admSettings.DisplayName, actions.ToArray());
        }

        /// <summary>
        /// Static because converting a message needs no wrapper state or context.
        /// </summary>
        private static CustomMessageCustomization CreateCustomMessageCustomization(IAdmWebUICustomMessageCustomization admSettings)
        {
            var customizedValue = CreateCustomMessage(admSettings.CustomizedValue);
            return new CustomMessageCustomization(admSettings.OverrideDefaults, customizedValue);
        }

        private static CustomMessage CreateCustomMessage(IAdmWebUICustomMessage admSettings)
        {
            return new CustomMessage(admSettings.Enabled, admSettings.Text);
        }

        /// <summary>
        /// The restore target container is converted with the same helper used for standalone
        /// container pickers, so it gets the same column probing behaviour.
        /// </summary>
        private RestoreObjectSettings CreateRestoreObjectSettings(IAdmWebUIRestoreObjectSettings admSettings)
        {
            TargetContainerSelection targetContainerSelection = CreateTargetContainerSelection(admSettings.TargetContainerSelection);

            return new RestoreObjectSettings(
                admSettings.AlwaysUseOriginalName,
                admSettings.AlwaysRestoreToLastKnownLocation,
                targetContainerSelection);
        }

        private static CustomCommandSettings CreateCustomCommandSettings(IAdmWebUICustomCommandSettings admSettings,
                              AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            return new CustomCommandSettings(
                CreateCustomCommandParametersSettings(admSettings.Parameters, customCommandInfoWrapper));
        }

        /// <summary>
        /// Keeps only the parameters whose raw default value converts to a non-null value. For
        /// example, with three stored parameters where the second converts to null, the result
        /// holds the first and the third, in their original order.
        /// </summary>
        private static CustomCommandParameterSetting[] CreateCustomCommandParametersSettings(
                    IAdmWebUICustomCommandParameterSetting[] admParameterSettings,
                    AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            var customCommandParameters = new List<CustomCommandParameterSetting>(admParameterSettings.Length);

            foreach (var admSettings in admParameterSettings)
            {
                // The cast to object selects the conversion overload that takes an untyped raw
                // value, whatever the declared type of DefaultValue is.
                ParameterBaseValue defaultValue = customCommandInfoWrapper.ConvertParameterValueFromRaw(admSettings.Id, (object)admSettings.DefaultValue);
                if (defaultValue != null)
                {
                    var customCommandParameter =
                        new CustomCommandParameterSetting(admSettings.Id, admSettings.IsOverridden, defaultValue, admSettings.IsReadonly, admSettings.IsVisible);
                    customCommandParameters.Add(customCommandParameter);
                }
            }

            return customCommandParameters.ToArray();
        }

        /// <summary>
        /// Builds restore settings for the case with no stored values: original names are not
        /// forced, the object is not forced back to its last known location, and the default
        /// container picker from CreateDefaultTargetContainerSelection is used.
        /// </summary>
        private static RestoreObjectSettings CreateDefaultRestoreObjectSettings()
        {
            TargetContainerSelection targetContainerSelection = CreateDefaultTargetContainerSelection();

            return new RestoreObjectSettings(
                alwaysUseOriginalName: false,
                alwaysRestoreToLastKnownLocation: false,
                targetContainerSelection: targetContainerSelection);
        }
    }
}
