/*
 * Copies web-interface action and mouseover-popup settings from the application's configuration
 * model onto the service-side Adm configuration objects, and exposes read and modify entry points
 * for one Web UI type configuration. WriteActionsItems empties the target collection, then for
 * each incoming action either reuses the Adm action found by Id or creates a new one, sends it to
 * a per-type writer chosen by action type, and re-adds it. Every per-type writer starts with
 * WriteBaseActionsSettings, and most then call WriteTargetObjectSelection before copying their own
 * fields. Nested settings are read from the Adm object, filled in and assigned back through the
 * setter. ModifyConfigurationAsync writes all parameters and the optional name, then returns the
 * SetInfoAsync task; GetConfiguration builds the model from the Adm object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Reports;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public partial class AdmWebUITypeConfigurationWrapper :
        AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        /// <summary>
        /// Base settings come first, then target selection, then the mailbox-move parameter
        /// customization, matching the order the other per-type writers use.
        /// </summary>
        private void WriteMoveExchangeMailboxAction(IAdmWebUIMoveExchangeMailboxAction admAction, MoveExchangeMailboxAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

            WriteMoveExchangeMailboxParametersCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
        }

        /// <summary>
        /// Same three-step shape as the Exchange writer, but the last step fills the Microsoft 365
        /// property customization.
        /// </summary>
        private void WriteModifyO365PropertiesAction(IAdmWebUIModifyO365PropertiesAction admAction, ModifyO365PropertiesAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

            WriteO365PropertiesSettingsCustomization(admAction.ParametersCustomization, action.ParametersCustomization);
        }

        /// <summary>
        /// After the common settings, copies the default SMS text and the flag that forces its use,
        /// as given by the model.
        /// </summary>
        private void WriteSendSmsAction(IAdmWebUISendSmsAction admAction, SendSmsAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

            admAction.DefaultSmsText = action.DefaultSmsText;
            admAction.ForceUseDefaultSmsText = action.ForceUseDefaultSmsText;
        }

        /// <summary>
        /// The caller passes in the command info wrapper so parameter default values can be
        /// converted to their raw form. Only the base settings and target selection are always
        /// written; the settings customization needs the extended interface.
        /// </summary>
        private void WriteCustomCommandAction(IAdmWebUICustomCommandAction admAction,
            CustomCommandAction action, AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

            // When the object does not expose IAdmWebUICustomCommandAction2, the settings
            // customization is skipped and no error is raised.
            var admAction2 = admAction as IAdmWebUICustomCommandAction2;
            if (admAction2 != null)
            {
                var testCallSucceeded = false;
                // Probe call: exposing the interface is not enough, so one real call is made. Any
                // exception is swallowed, and the customization is then skipped without notice,
                // unlike the mouseover popup path, which throws.
                try
                {
                    admAction2.PingIAdmWebUICustomCommandAction2();
                    testCallSucceeded = true;
                }
                catch (Exception)
                {
                }

                if (testCallSucceeded)
                {
                    // Read the customization, fill it, and assign it back so the change reaches
                    // the Adm action through its setter.
                    var admSettingsCustomization = admAction2.SettingsCustomization;
                    WriteCustomCommandSettingsCustomization(admSettingsCustomization, action.SettingsCustomization, customCommandInfoWrapper);
                    admAction2.SettingsCustomization = admSettingsCustomization;
                }
            }
        }

        /// <summary>
        /// Copies the override flag, then fills the customized value with the same read, fill,
        /// assign-back pattern used for the enclosing action.
        /// </summary>
        private void WriteCustomCommandSettingsCustomization(
            IAdmWebUICustomCommandSettingsCustomization admSettingsCustomization,
            Actions.Parts.CustomCommandSettingsCustomization settingsCustomization,
            AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            admSettingsCustomization.OverrideDefaults = settingsCustomization.OverrideDefaults;

            var admSettings = admSettingsCustomization.CustomizedValue;
            WriteCustomCommandSettings(admSettings, settingsCustomization.CustomizedValue, customCommandInfoWrapper);
            admSettingsCustomization.CustomizedValue = admSettings;
        }

        private void WriteCustomCommandSettings(
            IAdmWebUICustomCommandSettings admSettings,
            Base.CustomCommandSettings settings,
            AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            // A missing settings object and a settings object with zero parameters both give
            // Parameters = null, not an empty array.
            if (settings == null || settings.Parameters.Length == 0)
            {
                admSettings.Parameters = null;
                return;
            }

            // A fresh Adm parameter object is built for each model parameter, so any parameters
            // already on admSettings are replaced as a whole and keep their model order.
            var admParameters = new List<IAdmWebUICustomCommandParameterSetting>(settings.Parameters.Length);
            foreach (var p in settings.Parameters)
            {
                var admParameter = new AdmWebUICustomCommandParameterSetting();
                admParameter.Id = p.Id;
                admParameter.IsOverridden = p.IsOverridden;
                admParameter.IsReadonly = p.IsReadonly;
                admParameter.IsVisible = p.IsVisible;
                // A parameter with no default leaves DefaultValue unset on the new object. For
                // example, with two parameters where only the first has a default, the array holds
                // two entries and only the first gets a converted value.
                if (p.DefaultValue != null)
                {
                    // Conversion is keyed by the parameter Id, so the wrapper must describe the
                    // command whose Id was written onto the action before this call.
                    admParameter.DefaultValue = customCommandInfoWrapper.ConvertParameterValueToRaw(
                        p.Id, p.DefaultValue.GetValue());
                }
                admParameters.Add(admParameter);
            }
            admSettings.Parameters = admParameters.ToArray();
        }

        /// <summary>
        /// Link actions have no target object selection; only the open-in-new-window flag and the
        /// URL are copied after the base settings.
        /// </summary>
        private void WriteExternalLinkAction(IAdmWebUIExternalLinkAction admAction, ExternalLinkAction action)
        {
            WriteBaseActionsSettings(admAction, action);

            admAction.OpenInNew = action.OpenInNew;
            admAction.LinkUrl = action.LinkUrl;
        }

        /// <summary>
        /// Writes the base settings and target selection, then the restore-specific customization.
        /// </summary>
        private void WriteRestoreObjectAction(IAdmWebUIRestoreObjectAction admAction, RestoreObjectAction action)
        {
            WriteBaseActionsSettings(admAction, action);

            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

            WriteRestoreObjectSettingsCustomization(admAction.RestoreObjectSettingsCustomization, action.RestoreObjectSettingsCustomization);
        }

        /// <summary>
        /// Copies the requested mailbox type after the common settings.
        /// </summary>
        private void WriteConvertMailboxAction(IAdmWebUIConvertMailboxAction admAction, ConvertMailboxAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);

            admAction.MailboxType = action.MailboxType;
        }

        /// <summary>
        /// No type-specific fields; only the base settings and target selection are written.
        /// </summary>
        private void WriteResetMultifactorAuthenticationAction(IAdmWebUIResetMultifactorAuthenticationAction admAction, ResetMultifactorAuthenticationAction action)
        {
            WriteBaseActionsSettings(admAction, action);
            WriteTargetObjectSelection(admAction.TargetObjectSelection, action.TargetObjectSelection);
        }

        /// <summary>
        /// Rebuilds the whole collection in input order. allActions maps the Ids of Adm actions
        /// that already exist, so an action whose Id is known is updated in place rather than
        /// recreated, and it keeps any properties its writer does not overwrite.
        /// </summary>
        private void WriteActionsItems(IAdmWebUIActionCollection admActions,
            ReadOnlyCollection<WebUIAction> actions, Dictionary<string, IAdmWebUIAction> allActions,
            Dictionary<Guid, AdmCustomCommandInfoWrapper> customCommandInfoWrappers)
        {
            // Clearing first means the final collection holds exactly the incoming actions. Adm
            // actions whose Id is not in the input are not re-added.
            admActions.Clear();
            foreach (var action in actions)
            {
                IAdmWebUIAction admAction;
                try
                {
                    // try to modify existing object
                    if (action.Id == null || !allActions.TryGetValue(action.Id, out admAction))
                    {
                        // create new one
                        admAction = admActions.Create(action.ActionType);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // wrong enum value passed
                    admAction = null;
                }

                // Either the enum value was rejected by Create or Create returned nothing; both
                // cases are reported as NotSupportedException.
                if (admAction == null)
                {
                    throw new NotSupportedException();
                }

                // The casts require the Adm object to implement the interface matching
                // action.ActionType. An object reused by Id with a different type fails here with
                // InvalidCastException.
                switch (action.ActionType)
                {
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionCreateObject:
                        WriteCreateObjectAction((IAdmWebUICreateObjectAction)admAction, (CreateObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionModifyObject:
                        WriteModifyObjectAction((IAdmWebUIModifyObjectAction)admAction, (ModifyObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionCopyObject:
                        WriteCopyObjectAction((IAdmWebUICopyObjectAction)admAction, (CopyObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionViewObject:
                        WriteViewObjectAction((IAdmWebUIViewObjectAction)admAction, (ViewObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionResetPassword:
                        WriteResetPasswordAction((IAdmWebUIResetPasswordAction)admAction, (ResetPasswordAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionChangePassword:
                        WriteChangePasswordAction((IAdmWebUIChangePasswordAction)admAction, (ChangePasswordAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionEnableAccount:
                        WriteEnableAccountAction((IAdmWebUIEnableAccountAction)admAction, (EnableAccountAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionDisableAccount:
                        WriteDisableAccountAction((IAdmWebUIDisableAccountAction)admAction, (DisableAccountAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionUnlockAccount:
                        WriteUnlockAccountAction((IAdmWebUIUnlockAccountAction)admAction, (UnlockAccountAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionMoveObject:
                        WriteMoveObjectAction((IAdmWebUIMoveObjectAction)admAction, (MoveObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionAddGroupMember:
                        WriteAddGroupMemberAction((IAdmWebUIAddGroupMemberAction)admAction, (AddGroupMemberAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionRemoveGroupMember:
                        WriteRemoveGroupMemberAction((IAdmWebUIRemoveGroupMemberAction)admAction, (RemoveGroupMemberAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionManageGroupMembership:
                        WriteManageGroupMembershipAction((IAdmWebUIManageGroupMembersAction)admAction, (ManageGroupMembersAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionDeleteObject:
                        WriteDeleteObjectAction((IAdmWebUIDeleteObjectAction)admAction, (DeleteObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionExchangeCreateMailbox:
                        WriteCreateExchangeMailboxAction((IAdmWebUICreateExchangeMailboxAction)admAction, (CreateExchangeMailboxAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionExchangeModifyProperties:
                        WriteModifyExchangePropertiesAction((IAdmWebUIModifyExchangePropertiesAction)admAction, (ModifyExchangePropertiesAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionExchangeMoveMailbox:
                        WriteMoveExchangeMailboxAction((IAdmWebUIMoveExchangeMailboxAction)admAction, (MoveExchangeMailboxAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionO365ModifyProperties:
                        WriteModifyO365PropertiesAction((IAdmWebUIModifyO365PropertiesAction)admAction, (ModifyO365PropertiesAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionCustomSendSms:
                        WriteSendSmsAction((IAdmWebUISendSmsAction)admAction, (SendSmsAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionCustomCommand:
                        // Custom commands need extra lookup work before the shared writer runs.
                        var admCommandAction = (IAdmWebUICustomCommandAction)admAction;
                        var commandAction = (CustomCommandAction)action;
                        // The "D" format gives 32 hex digits in 8-4-4-4-12 groups with hyphens and
                        // no braces. The Id is written first because the wrapper lookup on the
                        // next line uses this stored string.
                        admCommandAction.CustomCommandId = commandAction.CustomCommandId.ToString("D", CultureInfo.InvariantCulture);
                        var customCommandInfoWrapper = GetCustomCommandInfoWrapper(
                            admCommandAction.CustomCommandId, customCommandInfoWrappers);
                        WriteCustomCommandAction(admCommandAction, commandAction, customCommandInfoWrapper);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionExternalLink:
                        WriteExternalLinkAction((IAdmWebUIExternalLinkAction)admAction, (ExternalLinkAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionRestoreObject:
                        WriteRestoreObjectAction((IAdmWebUIRestoreObjectAction)admAction, (RestoreObjectAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionConvertMailbox:
                        WriteConvertMailboxAction((IAdmWebUIConvertMailboxAction)admAction, (ConvertMailboxAction)action);
                        break;
                    case ADM_WEBUI_ACTION_TYPE_ENUM.admWebUIActionResetMultifactorAuthentication:
                        WriteResetMultifactorAuthenticationAction((IAdmWebUIResetMultifactorAuthenticationAction)admAction, (ResetMultifactorAuthenticationAction)action);
                        break;
                    // Action types without a dedicated writer receive only the base settings.
                    default:
                        WriteBaseActionsSettings(admAction, action);
                        break;
                }
                // Both reused and newly created actions are added here, after their settings are
                // written.
                admActions.Add(admAction);
            }
        }

        /// <summary>
        /// Writes popup settings only when the model carries them; a null value leaves the Adm
        /// object untouched.
        /// </summary>
        private void WriteMouseoverPopupSettings(IAdmWebUITypeConfiguration admConfiguration, WebUITypeConfigurationParameters parameters)
        {
            var settings = parameters.MouseoverPopupSettings;
            if (settings == null)
            {
                // Do nothing since null is treated in the UI as setting inheritance from built-in configuration
                return;
            }

            IAdmWebUITypeConfiguration2 admConfig2;
            IAdmWebUIMouseoverPopupSettings admSettings;
            // Both a failed cast and a failed probe call mean the connected service lacks the
            // feature. Either one becomes a NotSupportedException whose message names the
            // service's DNS host and keeps the original as the inner exception.
            try
            {
                admConfig2 = (IAdmWebUITypeConfiguration2)admConfiguration;
                admConfig2.PingIAdmWebUITypeConfiguration2(); 
            }
            catch (Exception ex)
            {
                throw new NotSupportedException(
                    string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName),
                    ex);
            }

            // The settings are read, changed and assigned back at the end so the update goes
            // through the MouseoverPopupSettings setter.
            admSettings = admConfig2.MouseoverPopupSettings;

            admSettings.Enabled = settings.Enabled;

            // Per-type entries are rebuilt before the assignment below, so the old entries are
            // still readable while the new list is built.
            WriteMouseoverPopupObjectTypeSettings(admSettings, settings.Settings);

            admConfig2.MouseoverPopupSettings = admSettings;
        }

        /// <summary>
        /// Replaces the whole per-type list with one new entry per model entry; object types
        /// missing from the model are dropped.
        /// </summary>
        private void WriteMouseoverPopupObjectTypeSettings(
            IAdmWebUIMouseoverPopupSettings admSettings,
            ReadOnlyCollection<MouseoverPopupSettingsForObjectType> typePopupSettings)
        {
            var admTypeSettings = new List<IAdmWebUIMouseoverPopupSettingsForObjectType>(typePopupSettings.Count);
            foreach (var typePopupSetting in typePopupSettings)
            {
                IAdmWebUIMouseoverPopupSettingsForObjectType admTypeSetting = new AdmWebUIMouseoverPopupSettingsForObjectType();

                // ObjectType is checked before anything from this entry is stored, because it is
                // the matching key for carrying over display attributes.
                ExceptionHelper.ThrowIfNullOrEmpty(typePopupSetting.ObjectType, "ObjectType");

                admTypeSetting.Enabled = typePopupSetting.Enabled;
                admTypeSetting.ObjectType = typePopupSetting.ObjectType;
                // An explicit attribute list, even an empty one, replaces the stored one.
                if (typePopupSetting.DisplayAttributes != null)
                {
                    admTypeSetting.DisplayAttributes = typePopupSetting.DisplayAttributes.ToArray();
                }
                else
                {
                    // With no attribute list in the model, the stored list for the same object
                    // type is kept. The match ignores case, so a model type "User" picks up an
                    // existing "user" entry. This lookup reads admSettings.Settings before it is
                    // replaced below, so the assignment must stay after the loop.
                    var existingAdmTypeSetting = Array.Find(admSettings.Settings, admTypeSetting2 =>
                        string.Equals(admTypeSetting2.ObjectType, typePopupSetting.ObjectType, StringComparison.OrdinalIgnoreCase));
                    // If no existing entry matches, Array.Find returns null and the attributes
                    // stay null.
                    admTypeSetting.DisplayAttributes = existingAdmTypeSetting != null ? existingAdmTypeSetting.DisplayAttributes : null;
                }
                admTypeSettings.Add(admTypeSetting);
            }
            // The built list is assigned back to the settings object, which its caller then
            // assigns onto the configuration.
            admSettings.Settings = admTypeSettings.ToArray();
        }


        /// <summary>
        /// The base class receives the Adm object and shared services; the report converter and
        /// queries wrapper used by this class are required, and a null for either fails at
        /// construction.
        /// </summary>
        public AdmWebUITypeConfigurationWrapper(
            IAdmTop admTop, AdmTopWrapperContext context, IEmbeddedTranslationProvider embeddedTranslationProvider,
            IEnumerable<IConfigurationConverter> configurationConverters, IReportConvert reportConvert,
            IAdmConfigurationQueriesWrapper configurationQueriesWrapper)
            : base(admTop, context, embeddedTranslationProvider, configurationConverters)
        {
            if (reportConvert == null)
                throw new ArgumentNullException("reportConvert");
            if (configurationQueriesWrapper == null)
                throw new ArgumentNullException("configurationQueriesWrapper");

            this.reportConvert = reportConvert;
            this.configurationQueriesWrapper = configurationQueriesWrapper;
        }


        /// <summary>
        /// Each accessor below casts AdmTop to IAdmWebUITypeConfiguration on every call, so AdmTop
        /// must implement that interface or an InvalidCastException is thrown.
        /// </summary>
        public string DisplayName
        {
            get { return ((IAdmWebUITypeConfiguration)AdmTop).DisplayName; }
            // The setter writes straight to the Adm object.
            set { ((IAdmWebUITypeConfiguration)AdmTop).DisplayName = value; }
        }

        public string WebUITypeId
        {
            get { return ((IAdmWebUITypeConfiguration)AdmTop).WebUITypeId; }
        }

        public bool IsSelfPasswordResetEnabled
        {
            // The value is read from the component settings object, not from a property of the
            // configuration itself.
            get { return ((IAdmWebUITypeConfiguration)AdmTop).ComponentsSettings.PasswordSelfServiceEnabled; }
        }

        public int Priority
        {
            get { return ((IAdmWebUITypeConfiguration)AdmTop).Priority; }
            // Like DisplayName, the setter goes straight to the Adm object.
            set { ((IAdmWebUITypeConfiguration)AdmTop).Priority = value; }
        }

        public bool IsSignInUseCommonSettingsEnabled
        {
            get { return ((IAdmWebUITypeConfiguration)AdmTop).SignInUseCommonSettingsEnabled; }
        }

        public AccessControlSettings AccessControlForUsers
        {
            // A new AccessControlSettings is built from the Adm data on every read.
            get { return CreateAccessControlSettings(((IAdmWebUITypeConfiguration)AdmTop).AccessControlForUsers); }
        }


        /// <summary>
        /// Entry and exit are traced, including the failing path.
        /// </summary>
        public WebUITypeConfiguration GetConfiguration()
        {
            Context.Logger.Trace("Enter {0}", "AdmWebUITypeConfigurationWrapper.GetConfiguration");
            try
            {
                var admTypeConfiguration = (IAdmWebUITypeConfiguration)AdmTop;
                // The stored type Id must be in a format the Guid constructor can parse, or a
                // FormatException reaches the catch block below.
                var webUITypeId = new Guid(admTypeConfiguration.WebUITypeId);
                // The base reader returns the general parameters type; for a type configuration it
                // is cast to the type-specific parameters.
                var configParameters = (WebUITypeConfigurationParameters)ReadConfigurationParameters();
                var translations = BuildTranslations();
                // The result combines the parsed type Id, the parameters, the translations and the
                // built-in configuration Id the type was created from.
                var webUITypeConfiguration = new WebUITypeConfiguration(webUITypeId, configParameters, translations, admTypeConfiguration.InitialBuiltInConfigurationId);
                Context.Logger.Trace("Exit {0}", "AdmWebUITypeConfigurationWrapper.GetConfiguration");
                return webUITypeConfiguration;
            }
            catch (Exception e)
            {
                // The exit is logged with the exception, and the bare throw rethrows it with its
                // stack trace.
                Context.Logger.Trace("Exit {0}. Exception {1}", "AdmWebUITypeConfigurationWrapper.GetConfiguration", e);
                throw;
            }
        }

        /// <summary>
        /// Applies the modifications to the Adm object and returns the task from SetInfoAsync,
        /// without awaiting it.
        /// </summary>
        public Task<OperationResult> ModifyConfigurationAsync(WebUITypeConfigurationParameters modifications)
        {
            if (modifications == null)
                throw new ArgumentNullException("modifications");

            // All parameter writers run here, including actions and popups, so a
            // NotSupportedException from them stops the method before the name is set or
            // SetInfoAsync is called.
            WriteConfigurationParameters(modifications);

            var admTypeConfiguration = (IAdmWebUITypeConfiguration)AdmTop;

            // A null Name leaves the stored name unchanged; any other value, an empty string
            // included, is written to the "name" attribute.
            if (modifications.Name != null)
                admTypeConfiguration.Put("name", modifications.Name);

            // The task is returned to the caller, so failures while committing show up when that
            // task is awaited.
            return SetInfoAsync(null);
        }
    }
}
