/*
 * Migrates an unlock-account home action. The ActionMigrator base class handles the element first.
 * A nested TargetObjectSelectionMigrator then writes the element's target-object selection into
 * the action's TargetObjectSelection, but only when the element has one.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    internal class UnlockAccountActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Typed reference to the same object passed to the base constructor, kept here for access
        /// to TargetObjectSelection.
        /// </summary>
        private IAdmWebUIUnlockAccountAction target;

        public UnlockAccountActionMigrator(IAdmWebUIUnlockAccountAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            UnlockAccountHomeActionElement element = (UnlockAccountHomeActionElement)source;

            // Runs the base action migration on the element before the target-object selection is
            // handled.
            base.MigrateCore(element);

            // With no selection info, the nested migrator is not created and the target's
            // selection stays as it was.
            if (element.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                    new TargetObjectSelectionMigrator(this.target.TargetObjectSelection).Migrate(element.TargetObjectSelectionInfo);
            }
        }


        /// <summary>
        /// Only the base defaults apply.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
