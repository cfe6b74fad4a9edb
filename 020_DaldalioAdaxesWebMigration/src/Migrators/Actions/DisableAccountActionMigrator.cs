/*
 * Migrates a legacy home-page disable-account action into a Web UI disable-account action. The
 * base class's MigrateCore runs first. A TargetObjectSelectionMigrator then fills the action's
 * target object selection, but only when the legacy element carries selection data.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class DisableAccountActionMigrator : ActionMigrator
    {
        private IAdmWebUIDisableAccountAction target;

        public DisableAccountActionMigrator(IAdmWebUIDisableAccountAction target, bool homePageDisabled)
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
            // Must be a DisableAccountHomeActionElement; any other type throws
            // InvalidCastException here, before any target property is changed.
            DisableAccountHomeActionElement legacyObject = (DisableAccountHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            // Adds nothing of its own to the base defaults.
            base.SetDefaultsCore();
        }
    }
}
