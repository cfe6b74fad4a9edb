/*
 * Migrates a legacy home-page remove-group-member action. After the base class's MigrateCore, two
 * legacy selections are each migrated when present: the objects to remove go onto the action's
 * target object selection, and the group to remove them from goes onto its target group selection.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class RemoveGroupMemberActionMigrator : ActionMigrator
    {
        private IAdmWebUIRemoveGroupMemberAction target;

        public RemoveGroupMemberActionMigrator(IAdmWebUIRemoveGroupMemberAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            // A null target throws ArgumentNullException before the field is set.
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            RemoveGroupMemberHomeActionElement legacyObject = (RemoveGroupMemberHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // The legacy GroupSelectionInfo feeds TargetGroupSelection. This check is independent
            // of the object selection above, so a missing group selection leaves that target
            // property as it was.
            if (legacyObject.GroupSelectionInfo != null)
            {
                using (new SectionMark("TargetGroupSelection"))
                {
                    var targetGroupSelectionMigrator = new TargetGroupSelectionMigrator(this.target.TargetGroupSelection);
                    targetGroupSelectionMigrator.Migrate(legacyObject.GroupSelectionInfo);
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
