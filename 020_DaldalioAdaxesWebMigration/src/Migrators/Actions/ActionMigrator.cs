/*
 * Copies a single legacy home-page action into a new web UI action. ActionMigrator handles the
 * properties shared by all actions: the Enabled flag combined with the home-page flag, the id,
 * display name, description and confirmation text. Each derived migrator keeps the same target
 * under its specific interface, casts the source to its legacy element type, and calls the base
 * MigrateCore first. It then fills its type-specific parts, each in its own SectionMark scope, by
 * handing selections, form views and Exchange settings to nested migrators. A nested selection is
 * migrated only when the legacy element provides it.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.Base;
using LegacyConfiguration = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUIAction"/> interface.
    /// </summary>
    internal class ActionMigrator : MigratorBase
    {
        /// <summary>
        /// Specifies an object to migrate the action to.
        /// </summary>
        private IAdmWebUIAction target;

        /// <summary>
        /// Specifies whether all home page actions must be disabled or not.
        /// </summary>
        private bool homePageDisabled = false;

        /// <summary>
        /// Creates a new instance of the <see cref="ActionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action to.</param>
        public ActionMigrator(IAdmWebUIAction target, bool homePageDisabled)
        {
            // A null target is rejected here, before any derived constructor stores its own typed
            // reference.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            this.target = target;
            // The flag is kept per migrator and combined with each action's own Enabled value in
            // MigrateCore.
            this.homePageDisabled = homePageDisabled;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            // The source must be a legacy action element. A null source passes the cast but throws
            // NullReferenceException on the first property read below, and a different type throws
            // InvalidCastException.
            LegacyConfiguration.Home.HomeActionElement element = (LegacyConfiguration.Home.HomeActionElement)source;

            using (new SectionMark("Enabled"))
            {
                // An action stays enabled only when the home page is not disabled and the legacy
                // element was enabled. For example, homePageDisabled false with Enabled true gives
                // true, while homePageDisabled true gives false whatever the element says.
                target.Enabled = !homePageDisabled && element.Enabled;
            }

            using (new SectionMark("Id"))
            {
                // The new model stores the identifier as a string, so the legacy Id is stored in
                // its ToString form.
                target.Id = element.Id.ToString();
            }

            using (new SectionMark("DisplayName"))
            {
                // Display name, description and confirmation all pass through
                // ResourceStringElementConverter.ConvertToNewString, which turns each legacy
                // resource string element into the string the new properties take.
                target.DisplayName = ResourceStringElementConverter.ConvertToNewString(element.Name);
            }

            using (new SectionMark("Description"))
            {
                target.Description = ResourceStringElementConverter.ConvertToNewString(element.Description);
            }

            using (new SectionMark("Confirmation"))
            {
                // The converted confirmation is kept in a local so the same value sets both the
                // text and the flag below.
                string converted = ResourceStringElementConverter.ConvertToNewString(element.Confirmation);
                target.Confirmation = converted;
                // Custom confirmation is switched on only when text exists. A null or empty
                // converted string gives false, while any non-empty text, even whitespace, gives
                // true.
                target.IsCustomConfirmationEnabled = !String.IsNullOrEmpty(converted);
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
        }
    }

    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUIAddGroupMemberAction"/> interface.
    /// </summary>
    internal class AddGroupMemberActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Specifies an object to migrate the action to.
        /// </summary>
        private IAdmWebUIAddGroupMemberAction target;

        /// <summary>
        /// Creates a new instance of the <see cref="AddGroupMemberActionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action to.</param>
        public AddGroupMemberActionMigrator(IAdmWebUIAddGroupMemberAction target, bool homePageDisabled)
                    : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // The base class keeps its own private field typed as the general action interface, so
            // this class stores the same object under the specific interface to reach its
            // selection members.
            this.target = target;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            // The cast exposes the object and group selection infos. base.MigrateCore then fills
            // the common properties before the selections are migrated.
            LegacyConfiguration.Home.AddGroupMemberHomeActionElement action = (
                                        LegacyConfiguration.Home.AddGroupMemberHomeActionElement)source;

            base.MigrateCore(action);

            // Each selection is migrated only when the legacy element carries it. When the info is
            // null, the target's existing selection is left untouched.
            if (action.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    TargetObjectSelectionMigrator migrator = new TargetObjectSelectionMigrator(
                            target.TargetObjectSelection);
                    migrator.Migrate(action.TargetObjectSelectionInfo);
                }
            }
            if (action.GroupSelectionInfo != null)
            {
                using (new SectionMark("TargetGroupSelection"))
                {
                    // The legacy group selection info maps to the target group selection, while
                    // TargetObjectSelectionInfo above maps to the object selection. Each goes
                    // through its own nested migrator, which writes straight into the target's
                    // selection object.
                    TargetGroupSelectionMigrator migrator = new TargetGroupSelectionMigrator(
                            target.TargetGroupSelection);
                    migrator.Migrate(action.GroupSelectionInfo);
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            // Only the base defaults apply, and the base implementation does nothing, so resetting
            // this action changes no properties.
            base.SetDefaultsCore();
        }
    }

    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUIChangePasswordAction"/> interface.
    /// </summary>
    internal class ChangePasswordActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Specifies an object to migrate the action to.
        /// </summary>
        private IAdmWebUIChangePasswordAction target;

        /// <summary>
        /// Specifies an element to get passord change message from.
        /// </summary>
        private LegacyConfiguration.TextElement passwordTextElement;

        /// <summary>
        /// Creates a new instance of the <see cref="ChangePasswordActionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action to.</param>
        public ChangePasswordActionMigrator(IAdmWebUIChangePasswordAction target, LegacyConfiguration.TextElement passwordTextElement
                        , bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            this.target = target;
            // The change-password custom message element is stored next to the target. It is null
            // when no password management section was supplied.
            this.passwordTextElement = passwordTextElement;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            LegacyConfiguration.Home.ChangePasswordHomeActionElement action = (
                                        LegacyConfiguration.Home.ChangePasswordHomeActionElement)source;

            // The common properties are migrated first, then the target object selection when the
            // legacy element has one.
            base.MigrateCore(action);

            if (action.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    TargetObjectSelectionMigrator migrator = new TargetObjectSelectionMigrator(
                            target.TargetObjectSelection);
                    migrator.Migrate(action.TargetObjectSelectionInfo);
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }

    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUICopyObjectAction"/> interface.
    /// </summary>
    internal class CopyObjectActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Specifies an object to migrate the action to.
        /// </summary>
        private IAdmWebUICopyObjectAction target;

        /// <summary>
        /// Creates a new instance of the <see cref="CopyObjectActionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action to.</param>
        public CopyObjectActionMigrator(IAdmWebUICopyObjectAction target, bool homePageDisabled)
                    : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            this.target = target;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            // The copy element provides an object type, object and container selections, a custom
            // form view and predefined field values. All of these are written below, after the
            // common properties.
            LegacyConfiguration.Home.CopyObjectHomeActionElement action = (
                                        LegacyConfiguration.Home.CopyObjectHomeActionElement)source;

            base.MigrateCore(action);

            using (new SectionMark("ObjectType"))
            {
                target.ObjectType = action.ObjectType;
            }

            if (action.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    TargetObjectSelectionMigrator migrator = new TargetObjectSelectionMigrator(
                            target.TargetObjectSelection);
                    migrator.Migrate(action.TargetObjectSelectionInfo);
                }
            }

            // The container selection is independent of the object selection above. Either may be
            // absent, and an absent one leaves the target's selection as it was.
            if (action.TargetContainerSelectionInfo != null)
            {
                using (new SectionMark("TargetContainerSelection"))
                {
                    TargetContainerSelectionMigrator migrator = new TargetContainerSelectionMigrator(
                            target.TargetContainerSelection);
                    migrator.Migrate(action.TargetContainerSelectionInfo);
                }
            }

            using (new SectionMark("FormCustomization"))
            {
                IAdmWebUIFormCustomization formCust = target.FormCustomization;
                using (new SectionMark("OverrideDefaults"))
                {
                    // OverrideDefaults follows UseCustomFormView even when no custom view is
                    // present. In that case the customized view keeps whatever it already held.
                    formCust.OverrideDefaults = action.UseCustomFormView;
                }

                if (action.CustomFormView != null)
                {
                    using (new SectionMark("CustomizedView"))
                    {
                        // The view migrator is given the form customization's CustomizedView
                        // object and migrates the legacy view into it.
                        FormsAndViews.DirectoryObjectFormViewMigrator viewMigrator =
                            new FormsAndViews.DirectoryObjectFormViewMigrator(formCust.CustomizedView);
                        viewMigrator.Migrate(action.CustomFormView);
                    }
                }

                using (new SectionMark("PredefinedFields"))
                {
                    // Each legacy key/value pair becomes a key string item. The key is normalized
                    // by NamesFormatHelper.NormalizeAttributeName and the value is copied
                    // unchanged. With no legacy values, the list stays empty, and that empty list
                    // is still converted and assigned.
                    List<IAdmWebUIKeyStringItem> convertedValues = new List<IAdmWebUIKeyStringItem>();

                    foreach (System.Configuration.KeyValueConfigurationElement predefinedFieldValue in action.Values)
                    {
                        IAdmWebUIKeyStringItem convertedItem = new AdmWebUIKeyStringItem();
                        convertedItem.Key = NamesFormatHelper.NormalizeAttributeName(predefinedFieldValue.Key);
                        convertedItem.Value = predefinedFieldValue.Value;

                        convertedValues.Add(convertedItem);
                    }

                    // The collected items are converted by
                    // Utils.AppConfigSection.ConvertPredefinedFieldValues, and the result replaces
                    // PredefinedFields as a whole rather than being merged.
                    formCust.PredefinedFields = Utils.AppConfigSection.ConvertPredefinedFieldValues(convertedValues);
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            // Resetting a copy action sets IsDisplayNewObject to true, in addition to the empty
            // base defaults.
            target.IsDisplayNewObject = true;
        }
    }

    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUICreateExchangeMailboxAction"/> interface.
    /// </summary>
    internal class CreateExchangeMailboxActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Specifies an object to migrate the action to.
        /// </summary>
        private IAdmWebUICreateExchangeMailboxAction target;

        /// <summary>
        /// Creates a new instance of the <see cref="CreateExchangeMailboxActionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action to.</param>
        public CreateExchangeMailboxActionMigrator(IAdmWebUICreateExchangeMailboxAction target, bool homePageDisabled)
                    : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            this.target = target;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            LegacyConfiguration.Home.CreateExchangeMailboxHomeActionElement action = (
                                LegacyConfiguration.Home.CreateExchangeMailboxHomeActionElement)source;

            // After the common properties and the optional object selection, the Exchange mailbox
            // settings are migrated only when the legacy element carries Parameters.
            base.MigrateCore(action);

            if (action.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    TargetObjectSelectionMigrator migrator = new TargetObjectSelectionMigrator(
                            target.TargetObjectSelection);
                    migrator.Migrate(action.TargetObjectSelectionInfo);
                }
            }

            using (new SectionMark("ParametersCustomization"))
            {
                IAdmWebUICreateExchangeMailboxSettingsCustomization paramsCust = target.ParametersCustomization;
                // With no Parameters, neither OverrideDefaults nor CustomizedValue is touched.
                if (action.Parameters != null)
                {
                    using (new SectionMark("OverrideDefaults"))
                    {
                        // The legacy flag is inverted: UseDefault true gives OverrideDefaults
                        // false, and UseDefault false gives true.
                        paramsCust.OverrideDefaults = !action.Parameters.UseDefault;
                    }

                    using (new SectionMark("CustomizedValue"))
                    {
                        // The settings object is read from CustomizedValue, filled by the nested
                        // Exchange settings migrator, and then assigned back to CustomizedValue.
                        IAdmWebUICreateExchangeMailboxSettings value = paramsCust.CustomizedValue;
                        Exchange.CreateExchangeMailboxSettingsMigrator settingsMigrator =
                            new Exchange.CreateExchangeMailboxSettingsMigrator(value);
                        settingsMigrator.Migrate(action.Parameters);
                        paramsCust.CustomizedValue = value;
                    }
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }

    /// <summary>
    /// Implements a migration functionality for <see cref="IAdmWebUICreateObjectAction"/> interface.
    /// </summary>
    internal class CreateObjectActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Specifies an object to migrate the action to.
        /// </summary>
        private IAdmWebUICreateObjectAction target;

        /// <summary>
        /// Creates a new instance of the <see cref="CreateObjectActionMigrator"/> class.
        /// </summary>
        /// <param name="target">Specifies an object to migrate the action to.</param>
        public CreateObjectActionMigrator(IAdmWebUICreateObjectAction target, bool homePageDisabled)
                    : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            this.target = target;
        }

        /// <see cref="MigratorBase.MigrateCore"/>
        protected override void MigrateCore(object source)
        {
            // Unlike the copy element, the create element names its container
            // ParentContainerSelectionInfo and its field values DefaultValues. Both are mapped
            // onto the same target members the copy action uses.
            LegacyConfiguration.Home.CreateObjectHomeActionElement action = (
                                        LegacyConfiguration.Home.CreateObjectHomeActionElement)source;

            base.MigrateCore(action);

            using (new SectionMark("ObjectType"))
            {
                target.ObjectType = action.ObjectType;
            }

            if (action.ParentContainerSelectionInfo != null)
            {
                using (new SectionMark("TargetContainerSelection"))
                {
                    TargetContainerSelectionMigrator migrator = new TargetContainerSelectionMigrator(
                            target.TargetContainerSelection);
                    migrator.Migrate(action.ParentContainerSelectionInfo);
                }
            }

            using (new SectionMark("FormCustomization"))
            {
                IAdmWebUIFormCustomization formCust = target.FormCustomization;
                using (new SectionMark("OverrideDefaults"))
                {
                    formCust.OverrideDefaults = action.UseCustomFormView;
                }

                if (action.CustomFormView != null)
                {
                    using (new SectionMark("CustomizedView"))
                    {
                        FormsAndViews.DirectoryObjectFormViewMigrator viewMigrator =
                            new FormsAndViews.DirectoryObjectFormViewMigrator(formCust.CustomizedView);
                        viewMigrator.Migrate(action.CustomFormView);
                    }
                }

                using (new SectionMark("PredefinedFields"))
                {
                    List<IAdmWebUIKeyStringItem> convertedValues = new List<IAdmWebUIKeyStringItem>();

                    // Default values go through the same key normalization and conversion as the
                    // copy action's Values before they replace PredefinedFields.
                    foreach (System.Configuration.KeyValueConfigurationElement predefinedFieldValue in action.DefaultValues)
                    {
                        IAdmWebUIKeyStringItem convertedItem = new AdmWebUIKeyStringItem();
                        convertedItem.Key = NamesFormatHelper.NormalizeAttributeName(predefinedFieldValue.Key);
                        convertedItem.Value = predefinedFieldValue.Value;

                        convertedValues.Add(convertedItem);
                    }

                    formCust.PredefinedFields = Utils.AppConfigSection.ConvertPredefinedFieldValues(convertedValues);
                }
            }
        }

        /// <see cref="MigratorBase.SetDefaultsCore"/>
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            // Resetting a create action sets IsDisplayNewObject to true.
            target.IsDisplayNewObject = true;
        }
    }
}
