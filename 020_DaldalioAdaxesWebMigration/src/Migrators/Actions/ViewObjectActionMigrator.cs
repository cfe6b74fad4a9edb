/*
 * Migrates a view-object home action. After the base action migration, it copies the object type
 * and optionally migrates the target-object selection with TargetObjectSelectionMigrator. It then
 * fills the action's view customization: the override flag comes from UseCustomDetailsView, and
 * the custom details view is migrated by DirectoryObjectDetailsViewMigrator when one exists. The
 * defaults also turn off IsViewInWizard.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
    internal class ViewObjectActionMigrator : ActionMigrator
    {
        /// <summary>
        /// Typed handle on the same object given to the base constructor, used for the
        /// action-specific properties.
        /// </summary>
        private IAdmWebUIViewObjectAction target;
        public ViewObjectActionMigrator(IAdmWebUIViewObjectAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            ViewObjectHomeActionElement homeActionElement
                = (ViewObjectHomeActionElement)source;

            // Base action settings are migrated before the action-specific ones.
            base.MigrateCore(homeActionElement);

            using (new SectionMark("ObjectType"))
                this.target.ObjectType = homeActionElement.ObjectType;

            // A null selection leaves the target's TargetObjectSelection untouched.
            if (homeActionElement.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                    new TargetObjectSelectionMigrator(this.target.TargetObjectSelection)
                        .Migrate(homeActionElement.TargetObjectSelectionInfo);
            }

            using (new SectionMark("ViewCustomization"))
            {
                // ViewCustomization is read once and edited through this reference. There is no
                // write-back, unlike the filter settings in other migrators.
                var viewCustomization = this.target.ViewCustomization;

                using (new SectionMark("OverrideDefaults"))
                    viewCustomization.OverrideDefaults = homeActionElement.UseCustomDetailsView;

                // OverrideDefaults is set even when no custom view exists. In that case
                // CustomizedView is not migrated.
                if (homeActionElement.CustomDetailsView != null)
                {
                    using (new SectionMark("CustomizedView"))
                        new DirectoryObjectDetailsViewMigrator(viewCustomization.CustomizedView)
                            .Migrate(homeActionElement.CustomDetailsView);
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
            // Applied after the base defaults.
            this.target.IsViewInWizard = false;
        }
    }
}
