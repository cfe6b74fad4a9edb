/*
 * Copies a legacy home-page custom command action onto a Web UI custom command action. The base
 * class's MigrateCore runs first. Then the legacy command identifier is turned into text for the
 * target. When the legacy element names target objects, a TargetObjectSelectionMigrator works
 * directly on the target's selection object.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class CustomCommandActionMigrator : ActionMigrator
    {
        private IAdmWebUICustomCommandAction target;

        public CustomCommandActionMigrator(IAdmWebUICustomCommandAction target, bool homePageDisabled)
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
            // The source must be a CustomCommandHomeActionElement; any other type makes this cast
            // throw InvalidCastException before any target property is written.
            CustomCommandHomeActionElement legacyObject = (CustomCommandHomeActionElement)source;
            base.MigrateCore(legacyObject);
            using (new SectionMark("CustomCommandId"))
            {
                // ToString converts the legacy identifier into the string form that the target's
                // CustomCommandId property takes.
                this.target.CustomCommandId = legacyObject.CustomCommandId.ToString();
            }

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
