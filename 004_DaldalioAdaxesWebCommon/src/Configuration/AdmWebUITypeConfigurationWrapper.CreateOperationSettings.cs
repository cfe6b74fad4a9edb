/*
 * Converts interop web UI configuration objects into the managed configuration model: actions,
 * password settings, Exchange mailbox settings and object view sections. Most action overloads
 * copy the shared action fields (id, display name, enabled flag, description, confirmation,
 * custom-confirmation flag, icon index), add a target selection from CreateTargetObjectSelection,
 * and then add type-specific settings built by the static helpers further down. Customization
 * wrappers pair an OverrideDefaults flag with settings built from CustomizedValue. Section
 * creation switches on SectionType and casts to the matching interop interface. The
 * Exchange-properties and custom-command overloads first probe a newer interface through its Ping
 * method and fall back when that probe fails.
 */
using System;

using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.O365;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Wrapper for interop AdmWebUITypeConfiguration
    /// </summary>
    public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
    {
        #region Private Methods
        /// <summary>
        /// Builds a delete action from the shared fields and the converted target selection only;
        /// delete carries no extra settings.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIDeleteObjectAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            WebUIAction action = new DeleteObjectAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection);

            return action;
        }

        /// <summary>
        /// ParametersCustomization goes straight to
        /// CreateCreateExchangeMailboxSettingsCustomization, which reads OverrideDefaults and
        /// CustomizedValue from it, so this action expects a non-null customization object.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUICreateExchangeMailboxAction admAction)
        {
            CreateExchangeMailboxSettingsCustomization settings =
                CreateCreateExchangeMailboxSettingsCustomization(admAction.ParametersCustomization);

            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            WebUIAction action = new CreateExchangeMailboxAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                settings);

            return action;
        }

        /// <summary>
        /// The recipient type comes from the newer action interface when that interface answers,
        /// otherwise from the older property. It must be resolved before the properties settings
        /// are built, because those settings are built for that type.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIModifyExchangePropertiesAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            //Due to a visibility problem of a parent interface in case of a third-party admAction 
            //implementation, it is not possible to reach the IAdmWebUIMMailboxOverride interface 
            //marked as hidden in its tlb. In order to partially solve the problem and ensure 
            //backward compatibility with ModifyExchangePropertiesActions, it is necessary to 
            //additionally conduct a availibility check for the the IAdmWebUIModifyExchangePropertiesAction2
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;

            // A failure anywhere in this block moves control to the older property. That covers
            // the cast failing, the Ping probe failing on an object that casts but cannot reach
            // the interface, and reading RecipientType throwing. For example, an older action
            // implementation lands in the catch and RecipeintType supplies the value.
            try
            {
                IAdmWebUIModifyExchangePropertiesAction2 action2 = 
                    (IAdmWebUIModifyExchangePropertiesAction2)admAction;

                action2.PingIAdmWebUIModifyExchangePropertiesAction2();

                recipientType = action2.RecipientType;
            }
            catch (Exception)
            {
                //backward compatibility branch
                recipientType = admAction.RecipeintType;
            }

            // With no Parameters the action gets an empty ExchangePropertiesSettings instead of a
            // null, so consumers always receive a settings object. Otherwise the parameters are
            // converted using the recipient type resolved above.
            ExchangePropertiesSettings settings = (admAction.Parameters != null) ?
                CreateExchangeProperties(admAction.Parameters, recipientType) : 
                new ExchangePropertiesSettings();

            // The resolved recipient type is stored on the action as well as being used to build
            // the settings, so the two stay consistent.
            WebUIAction action = new ModifyExchangePropertiesAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                recipientType,
                settings);

            return action;
        }

        /// <summary>
        /// Mailbox conversion needs no customization object; the target mailbox type is copied from
        /// the interop action as-is.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIConvertMailboxAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            WebUIAction action = new ConvertMailboxAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                admAction.MailboxType);

            return action;
        }

        /// <summary>
        /// Unlike the create-mailbox overload, the target selection is built before the move
        /// settings; the two conversions take separate inputs.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIMoveExchangeMailboxAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            // The customization wrapper holds the OverrideDefaults flag together with the move
            // settings converted from CustomizedValue.
            MoveExchangeMailboxSettingsCustomization settings =
                CreateMoveExchangeMailboxSettingsCustomization(admAction.ParametersCustomization);

            WebUIAction action = new MoveExchangeMailboxAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                settings);

            return action;
        }

        /// <summary>
        /// Microsoft 365 property customization is converted first and then passed with the target
        /// selection, mirroring the create-mailbox overload.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIModifyO365PropertiesAction admAction)
        {
            O365PropertiesSettingsCustomization settings =
                CreateO365PropertiesSettingsCustomization(admAction.ParametersCustomization);

            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            WebUIAction action = new ModifyO365PropertiesAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                settings);

            return action;
        }

        /// <summary>
        /// Besides the shared fields, an SMS action keeps its default message text and the flag
        /// that forces that text to be used.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUISendSmsAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            WebUIAction action = new SendSmsAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                admAction.DefaultSmsText,
                admAction.ForceUseDefaultSmsText);

            return action;
        }

        /// <summary>
        /// customCommandInfoWrapper is used only when the settings customization can be read. On
        /// any other path it is ignored and the action is built with null settings.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUICustomCommandAction admAction, AdmCustomCommandInfoWrapper customCommandInfoWrapper)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            CustomCommandSettingsCustomization settings = null;
            // The as-cast yields null rather than throwing, so implementations without the newer
            // interface simply skip the customization block.
            IAdmWebUICustomCommandAction2 action2 = admAction as IAdmWebUICustomCommandAction2;
            if (action2 != null)
            {
                bool exists = false;
                // The Ping call is a probe: if it throws, the exception is swallowed, exists stays
                // false and settings remains null. SettingsCustomization is read only after a
                // successful probe.
                try
                {
                    action2.PingIAdmWebUICustomCommandAction2();
                    exists = true;
                }
                catch (Exception) { }

                if (exists)
                {
                    // The settings customization is converted together with the custom command
                    // information passed in by the caller.
                    settings = CreateCustomCommandSettingsCustomization(action2.SettingsCustomization, customCommandInfoWrapper);
                }
            }

            // The command id is turned into a Guid here, so the action stores a typed id rather
            // than the raw interop value. A null is passed for the argument before settings.
            WebUIAction action = new CustomCommandAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                new Guid(admAction.CustomCommandId),
                null,
                settings);

            return action;
        }

        /// <summary>
        /// An external link action has no target selection and no settings; it stores only the URL
        /// and whether the link opens in a new window.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIExternalLinkAction admAction)
        {
            WebUIAction action = new ExternalLinkAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                admAction.LinkUrl,
                admAction.OpenInNew);

            return action;
        }

        /// <summary>
        /// Restore settings come from the RestoreObjectSettingsCustomization property rather than a
        /// ParametersCustomization property as in the Exchange and Microsoft 365 actions.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIRestoreObjectAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);
            RestoreObjectSettingsCustomization settings = 
                CreateRestoreObjectSettingsCustomization(admAction.RestoreObjectSettingsCustomization);

            WebUIAction action = new RestoreObjectAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection,
                settings);

            return action;
        }

        /// <summary>
        /// Like delete, the multifactor reset action needs only the shared fields and a target
        /// selection.
        /// </summary>
        private WebUIAction CreateWebUIAction(IAdmWebUIResetMultifactorAuthenticationAction admAction)
        {
            TargetObjectSelection targetObjectSelection =
                this.CreateTargetObjectSelection(admAction.TargetObjectSelection);

            WebUIAction action = new ResetMultifactorAuthenticationAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex,
                targetObjectSelection);

            return action;
        }

        /// <summary>
        /// Builds a placeholder from the shared fields only, with no target selection or settings,
        /// so an action of an unrecognized type still keeps its id, name, state and icon.
        /// </summary>
        private WebUIAction CreateUnknownWebUIAction(IAdmWebUIAction admAction)
        {
            WebUIAction action = new UnknownAction(
                admAction.Id,
                admAction.DisplayName,
                admAction.Enabled,
                admAction.Description,
                admAction.Confirmation,
                admAction.IsCustomConfirmationEnabled,
                admAction.IconIndex);

            return action;
        }

        /// <summary>
        /// Reset password customization wraps the OverrideDefaults flag with the full reset
        /// settings, including nested account options, converted from CustomizedValue.
        /// </summary>
        private static ResetPasswordSettingsCustomization CreateResetPasswordSettingsCustomization(IAdmWebUIResetPasswordSettingsCustomization admSettings)
        {
            ResetPasswordSettings settings = CreateResetPasswordSettings(admSettings.CustomizedValue);

            ResetPasswordSettingsCustomization wrapper = new ResetPasswordSettingsCustomization(
                admSettings.OverrideDefaults, settings);

            return wrapper;
        }

        /// <summary>
        /// Change password customization works the same way but converts the shorter
        /// change-password settings.
        /// </summary>
        private static ChangePasswordSettingsCustomization CreateChangePasswordSettingsCustomization(IAdmWebUIChangePasswordSettingsCustomization admSettings)
        {
            ChangePasswordSettings settings = CreateChangePasswordSettings(admSettings.CustomizedValue);

            ChangePasswordSettingsCustomization wrapper = new ChangePasswordSettingsCustomization(
                admSettings.OverrideDefaults, settings);

            return wrapper;
        }

        /// <summary>
        /// A default customization has OverrideDefaults set to false, so the default settings it
        /// carries are not marked as overriding anything.
        /// </summary>
        private static ChangePasswordSettingsCustomization CreateDefaultChangePasswordSettingsCustomization()
        {
            ChangePasswordSettings settings = CreateDefaultChangePasswordSettings();

            ChangePasswordSettingsCustomization wrapper = new ChangePasswordSettingsCustomization(
                false, settings);

            return wrapper;
        }

        /// <summary>
        /// The two nested option groups are converted first because the ResetPasswordSettings
        /// constructor takes them as finished objects.
        /// </summary>
        private static ResetPasswordSettings CreateResetPasswordSettings(IAdmWebUIResetPasswordSettings admSettings)
        {
            MustChangePasswordOptions mustChangePasswordOptions = 
                CreateMustChangePasswordOptions(admSettings.MustChangePasswordOptions);
            AllPasswordOptions allPasswordOptions =
                CreateAllPasswordOptions(admSettings.AllPasswordOptions);

            // Mode and the flag enabling account options sit between the link flags and the nested
            // option groups; the argument order must match the constructor.
            ResetPasswordSettings settings = new ResetPasswordSettings(
                admSettings.DefaultTemplate,
                admSettings.IsPasswordReadOnly,
                admSettings.IsGenerateLinkVisible,
                admSettings.IsSpelloutLinkVisible,
                admSettings.IsViewPasswordPolicyLinkVisible,
                admSettings.IsUnlockAccountEnabled,
                admSettings.IsSendSmsVerificationEnabled,
                admSettings.Mode,
                admSettings.IsModifyAccountOptionsEnabled,
                mustChangePasswordOptions,
                allPasswordOptions);

            return settings;
        }

        /// <summary>
        /// Change password settings carry only the template and the four flags, with no unlock, SMS
        /// or account option parts.
        /// </summary>
        private static ChangePasswordSettings CreateChangePasswordSettings(IAdmWebUIChangePasswordSettings admSettings)
        {
            ChangePasswordSettings settings = new ChangePasswordSettings(
                admSettings.DefaultTemplate,
                admSettings.IsPasswordReadOnly,
                admSettings.IsGenerateLinkVisible,
                admSettings.IsSpelloutLinkVisible,
                admSettings.IsViewPasswordPolicyLinkVisible);

            return settings;
        }

        /// <summary>
        /// By position, matching CreateChangePasswordSettings: no default template (null), password
        /// editable (read-only false), and the generate, spell-out and view-policy links all
        /// visible (true).
        /// </summary>
        private static ChangePasswordSettings CreateDefaultChangePasswordSettings()
        {
            ChangePasswordSettings settings = new ChangePasswordSettings(
                null,
                false,
                true,
                true,
                true);

            return settings;
        }

        /// <summary>
        /// Converts visibility, read-only state and the default value of the
        /// must-change-at-next-logon option.
        /// </summary>
        private static MustChangePasswordOptions CreateMustChangePasswordOptions(IAdmWebUIMustChangePasswordOptions admSettings)
        {
            MustChangePasswordOptions options = new MustChangePasswordOptions(
                admSettings.IsVisible,
                admSettings.IsReadOnly,
                admSettings.MustChangePasswordAtNextLogonDefaultValue);

            return options;
        }

        /// <summary>
        /// Beyond visibility and read-only state, this keeps the defaults for must-change,
        /// cannot-change and never-expires, plus whether account options are loaded for a single
        /// user.
        /// </summary>
        private static AllPasswordOptions CreateAllPasswordOptions(IAdmWebUIAllPasswordOptions admSettings)
        {
            AllPasswordOptions options = new AllPasswordOptions(
                admSettings.IsVisible,
                admSettings.IsReadOnly,
                admSettings.MustChangePasswordAtNextLogonDefaultValue,
                admSettings.CannotChangePasswordDefaultValue,
                admSettings.PasswordNeverExpiresDefaultValue,
                admSettings.LoadAccountOptionsForSingleUser);

            return options;
        }

        /// <summary>
        /// Follows the same pattern as the password customizations: the OverrideDefaults flag plus
        /// settings converted from CustomizedValue.
        /// </summary>
        private static CreateExchangeMailboxSettingsCustomization CreateCreateExchangeMailboxSettingsCustomization(
            IAdmWebUICreateExchangeMailboxSettingsCustomization admSettings)
        {
            CreateExchangeMailboxSettings settings = CreateCreateExchangeMailboxSettings(admSettings.CustomizedValue);

            CreateExchangeMailboxSettingsCustomization wrapper = new CreateExchangeMailboxSettingsCustomization(
                admSettings.OverrideDefaults, settings);

            return wrapper;
        }

        /// <summary>
        /// Each alias or database value is paired with a flag. The custom alias has an enabled and
        /// a hidden flag, and the mailbox database id has an enabled flag and a separate hidden
        /// flag for target selection.
        /// </summary>
        private static CreateExchangeMailboxSettings CreateCreateExchangeMailboxSettings(IAdmWebUICreateExchangeMailboxSettings admSettings)
        {
            CreateExchangeMailboxSettings settings = new CreateExchangeMailboxSettings(
                admSettings.CustomAliasEnabled,
                admSettings.CustomAlias,
                admSettings.AliasHidden,
                admSettings.DefaultMailboxDBEnabled,
                admSettings.DefaultMailboxDBId,
                admSettings.TargetMailboxDBHidden);

            return settings;
        }

        /// <summary>
        /// The nested settings are converted inline as a constructor argument instead of through a
        /// local variable.
        /// </summary>
        private static MoveExchangeMailboxSettingsCustomization CreateMoveExchangeMailboxSettingsCustomization(
            IAdmWebUIMoveExchangeMailboxSettingsCustomization admSettings)
        {
            MoveExchangeMailboxSettingsCustomization customization = new MoveExchangeMailboxSettingsCustomization(
                admSettings.OverrideDefaults, CreateMoveExchangeMailboxSettings(admSettings.CustomizedValue));

            return customization;
        }

        /// <summary>
        /// Every target or limit travels with a Hidden flag. For the item limits the Hidden flag
        /// comes before its value, whereas for the database ids the value comes first; keep this
        /// order in line with the constructor.
        /// </summary>
        private static MoveExchangeMailboxSettings CreateMoveExchangeMailboxSettings(
            IAdmWebUIMoveExchangeMailboxSettings admSettings)
        {
            MoveExchangeMailboxSettings settings = new MoveExchangeMailboxSettings(
                admSettings.MoveMailboxMode,
                admSettings.MoveMailboxModeHidden,
                admSettings.TargetArchiveDBId,
                admSettings.TargetArchiveDBHidden,
                admSettings.TargetMailboxDBId,
                admSettings.TargetMailboxDBHidden,
                admSettings.BadItemLimitHidden,
                admSettings.BadItemLimit,
                admSettings.LargeItemLimitHidden,
                admSettings.LargeItemLimit);

            return settings;
        }

        /// <summary>
        /// This is the only converter in this part that accepts a null input; it returns a
        /// default-constructed DisplayCheckboxOptions instead of reading properties.
        /// </summary>
        private static DisplayCheckboxOptions CreateDisplayCheckboxOptions(IAdmWebUIDisplayCheckboxOptions admSettings)
        {
            if (admSettings == null)
            {
                return new DisplayCheckboxOptions();
            }

            return new DisplayCheckboxOptions(
                admSettings.DefaultValue, 
                admSettings.IsReadOnly,
                admSettings.IsHidden);
        }

        /// <summary>
        /// Dispatch relies on SectionType matching the concrete interop interface. Each known type
        /// goes to its own CreateSection overload, except additional properties, which is built
        /// inline.
        /// </summary>
        private DirectoryObjectViewSection CreateSection(IAdmWebUIDirectoryObjectViewSection admSection)
        {
            switch (admSection.SectionType)
            {
                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_PROPERTIES:
                    // The explicit cast throws if the object reports this section type without
                    // implementing the properties-section interface.
                    return CreateSection((IAdmWebUIDirectoryPropertiesSection)admSection);

                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ADDITIONAL_PROPERTIES:
                    // Additional properties need no items or extra settings, so only the four
                    // common section fields are copied.
                    return new AdditionalPropertiesSection(
                        admSection.Id,
                        admSection.Title,
                        admSection.Description,
                        admSection.HiddenByDefault);

                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBEROF:
                    return CreateSection((IAdmWebUIMemberOfSection)admSection);

                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBERS:
                    return CreateSection((IAdmWebUIMembersSection) admSection);

                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXISTING_EXCHANGE_PROPERTIES:
                    return CreateSection((IAdmWebUIExchangePropertiesSection)admSection);

                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXISTING_O365_PROPERTIES:
                    return CreateSection((IAdmWebUIO365PropertiesSection)admSection);

                case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_CHILD_OBJECTS:
                    return CreateSection((IAdmWebUIChildObjectsSection)admSection);

                default:
                    // Any section type not listed above becomes a placeholder that keeps the
                    // common fields, so an unrecognized type does not stop the whole view from
                    // being built.
                    return new UnknownDirectoryObjectViewSection(admSection.Id, admSection.Title, admSection.Description,
                        admSection.HiddenByDefault);
            }
        }

        /// <summary>
        /// Items are copied by index from 0 to Count - 1 into an array of exactly that size; a
        /// section with zero items yields an empty array, not null.
        /// </summary>
        private DirectoryPropertiesSection CreateSection(IAdmWebUIDirectoryPropertiesSection admSection)
        {
            IAdmWebUIDirectoryPropertiesSectionItemCollection admItems = admSection.Items;
            // Count is read once and reused, so the array size and the loop bound always agree.
            int itemCount = admItems.Count;
            DirectoryPropertiesSectionItem[] items = new DirectoryPropertiesSectionItem[itemCount];
            for (int i = 0; i < itemCount; i++)
            {
                // Each item is converted separately by CreateDirectoryPropertySettings and stored
                // at the same position, keeping the configured item order.
                items[i] = CreateDirectoryPropertySettings(admItems.GetItem(i));
            }

            // Besides the common section fields, a properties section keeps its IsEditable flag
            // and the converted items.
            DirectoryPropertiesSection section = new DirectoryPropertiesSection(
                admSection.Id, admSection.Title, admSection.Description, admSection.HiddenByDefault, admSection.IsEditable, items);

            return section;
        }
        #endregion Private Methods
    }
}
