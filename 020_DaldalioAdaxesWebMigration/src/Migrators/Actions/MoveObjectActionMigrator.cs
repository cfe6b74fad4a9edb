/*
 * Migrates a legacy home-page move-object action, which has two selections: the objects to move
 * and the container to move them to. After the base class's MigrateCore, each selection that is
 * present goes to its own selection migrator, working on the matching target property.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class MoveObjectActionMigrator : ActionMigrator
    {
        private IAdmWebUIMoveObjectAction target;

        public MoveObjectActionMigrator(IAdmWebUIMoveObjectAction target, bool homePageDisabled)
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
            // Must be a MoveObjectHomeActionElement; any other type throws InvalidCastException.
            MoveObjectHomeActionElement legacyObject = (MoveObjectHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // Checked independently of the object selection, so either selection can be migrated
            // without the other. A missing one leaves the target's existing selection in place.
            if (legacyObject.TargetContainerSelectionInfo != null)
            {
                using (new SectionMark("TargetContainerSelection"))
                {
                    var targetContainerSelectionMigrator = new TargetContainerSelectionMigrator(this.target.TargetContainerSelection);
                    targetContainerSelectionMigrator.Migrate(legacyObject.TargetContainerSelectionInfo);
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
