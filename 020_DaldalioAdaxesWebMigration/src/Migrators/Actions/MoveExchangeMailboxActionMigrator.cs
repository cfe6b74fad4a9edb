/*
 * Migrates a legacy home-page move-Exchange-mailbox action. After the base class's MigrateCore and
 * the optional target object selection, the legacy Parameters fill the action's
 * ParametersCustomization. The override flag is the inverse of the legacy UseDefault flag. The
 * customized value is filled by a MoveExchangeMailboxSettingsMigrator and written back onto the
 * customization.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;
    using Migrators.Exchange;

    internal class MoveExchangeMailboxActionMigrator : ActionMigrator
    {
        private IAdmWebUIMoveExchangeMailboxAction target;

        public MoveExchangeMailboxActionMigrator(IAdmWebUIMoveExchangeMailboxAction target, bool homePageDisabled)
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
            MoveExchangeMailboxHomeActionElement legacyObject = (MoveExchangeMailboxHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // A null Parameters leaves ParametersCustomization untouched, including its override
            // flag.
            if (legacyObject.Parameters != null)
            {
                using (new SectionMark("ParametersCustomization"))
                {
                    var parametersCustomization = this.target.ParametersCustomization;
                    using (new SectionMark("OverrideDefaults"))
                    {
                        // Inverted because the two flags point in opposite directions: UseDefault
                        // true gives OverrideDefaults false, and UseDefault false gives true.
                        parametersCustomization.OverrideDefaults = !legacyObject.Parameters.UseDefault;
                    }

                    using (new SectionMark("CustomizedValue"))
                    {
                        // The customized value is migrated even when OverrideDefaults comes out
                        // false, so the legacy settings are carried over either way.
                        var customizedValue = parametersCustomization.CustomizedValue;
                        var moveExchangeMailboxSettingsMigrator =
                            new MoveExchangeMailboxSettingsMigrator(customizedValue);
                        moveExchangeMailboxSettingsMigrator.Migrate(legacyObject.Parameters);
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
