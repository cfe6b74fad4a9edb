/*
 * Migrates a legacy home-page enable-account action into a Web UI enable-account action. The base
 * class's MigrateCore runs first. If the legacy element has target object selection data, a
 * TargetObjectSelectionMigrator then copies it into the action's target object selection.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class EnableAccountActionMigrator : ActionMigrator
    {
        private IAdmWebUIEnableAccountAction target;

        public EnableAccountActionMigrator(IAdmWebUIEnableAccountAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            // A null target throws ArgumentNullException, which keeps the field non-null for
            // MigrateCore.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            EnableAccountHomeActionElement legacyObject = (EnableAccountHomeActionElement)source;
            base.MigrateCore(legacyObject);
            // Null selection data skips this step and leaves the target's selection unchanged.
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
            base.SetDefaultsCore();
        }
    }
}
