/*
 * Migrates a legacy home-page O365 properties action. After the base class's MigrateCore and the
 * optional target object selection, the legacy Parameters go into the action's
 * ParametersCustomization. The customization is marked as overriding defaults, and an
 * O365PropertiesSettingsMigrator fills its CustomizedValue, which is then assigned back.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using Interop.Adsi.Management.WebUI.O365;
    using LegacyConfiguration.Home;

    internal class ModifyO365PropertiesActionMigrator : ActionMigrator
    {
        private IAdmWebUIModifyO365PropertiesAction target;

        public ModifyO365PropertiesActionMigrator(IAdmWebUIModifyO365PropertiesAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            ModifyO365PropertiesHomeActionElement legacyObject = (ModifyO365PropertiesHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // With no legacy Parameters, the customization keeps whatever override flag and values
            // the target already had.
            if (legacyObject.Parameters != null)
            {
                using (new SectionMark("ParametersCustomization"))
                {
                    IAdmWebUIO365PropertiesSettingsCustomization parametersCustomization =
                        this.target.ParametersCustomization;
                    using (new SectionMark("OverrideDefaults"))
                    {
                        // Forced to true whenever Parameters exist, without checking any flag on
                        // the legacy element. The reset-password and move-mailbox migrators in
                        // this folder instead derive this value from UseDefault.
                        parametersCustomization.OverrideDefaults = true;
                    }

                    using (new SectionMark("CustomizedValue"))
                    {
                        IAdmWebUIO365PropertiesSettings customizedValue = parametersCustomization.CustomizedValue;
                        var o365PropertiesSettingsMigrator = new O365PropertiesSettingsMigrator(customizedValue);
                        o365PropertiesSettingsMigrator.Migrate(legacyObject.Parameters);
                        // Assigning CustomizedValue back keeps the migrated values on the
                        // customization, whether the getter returned a live object or a copy.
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
