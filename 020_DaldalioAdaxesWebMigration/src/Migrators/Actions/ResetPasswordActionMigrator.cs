/*
 * Migrates a legacy home-page reset-password action. After the base class's MigrateCore and the
 * optional target object selection, the legacy Parameters fill the action's
 * ParametersCustomization. OverrideDefaults is the inverse of the legacy UseDefault flag. The
 * customized password settings are produced by a ResetPasswordSettingsMigrator and written back.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using Interop.Adsi.Management.WebUI.Base;
    using LegacyConfiguration;
    using LegacyConfiguration.Home;
    using Migrators.Operations;

    internal class ResetPasswordActionMigrator : ActionMigrator
    {
        private IAdmWebUIResetPasswordAction target;
        private TextElement passwordTextElement;

        /// <summary>
        /// Only target is checked for null; passwordTextElement is stored as given, null included.
        /// </summary>
        public ResetPasswordActionMigrator(IAdmWebUIResetPasswordAction target, TextElement passwordTextElement,
            bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
            this.passwordTextElement = passwordTextElement;
        }

        protected override void MigrateCore(object source)
        {
            // Must be a ResetPasswordHomeActionElement; any other type throws InvalidCastException
            // before anything is migrated.
            ResetPasswordHomeActionElement legacyObject = (ResetPasswordHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // Without legacy Parameters, the customization keeps the target's current override
            // flag and settings.
            if (legacyObject.Parameters != null)
            {
                using (new SectionMark("ParametersCustomization"))
                {
                    IAdmWebUIResetPasswordSettingsCustomization parametersCustomization =
                        this.target.ParametersCustomization;
                    using (new SectionMark("OverrideDefaults"))
                    {
                        // For example, UseDefault true yields OverrideDefaults false, so defaults
                        // are not overridden, even though the customized value below is still
                        // migrated.
                        parametersCustomization.OverrideDefaults = !legacyObject.Parameters.UseDefault;
                    }

                    using (new SectionMark("CustomizedValue"))
                    {
                        IAdmWebUIResetPasswordSettings customizedValue = parametersCustomization.CustomizedValue;
                        var resetPasswordSettingsMigrator = new ResetPasswordSettingsMigrator(customizedValue);
                        resetPasswordSettingsMigrator.Migrate(legacyObject.Parameters);
                        // Assigned back so the customization holds the migrated settings, whether
                        // the getter returned a live object or a copy.
                        parametersCustomization.CustomizedValue = customizedValue;
                    }
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
