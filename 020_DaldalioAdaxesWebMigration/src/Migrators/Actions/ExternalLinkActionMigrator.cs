/*
 * Transfers a legacy home-page external link action to a Web UI external link action. After the
 * base class's MigrateCore, the legacy URL and the open-in-new-window flag are copied straight
 * onto the target, each inside its own SectionMark scope.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class ExternalLinkActionMigrator : ActionMigrator
    {
        private IAdmWebUIExternalLinkAction target;

        public ExternalLinkActionMigrator(IAdmWebUIExternalLinkAction target, bool homePageDisabled)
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
            ExternalLinkHomeActionElement legacyObject = (ExternalLinkHomeActionElement)source;
            base.MigrateCore(legacyObject);
            // Both values are copied as they are, with no null or format check on the URL.
            using (new SectionMark("LinkUrl"))
            {
                this.target.LinkUrl = legacyObject.ExternalUrl;
            }

            using (new SectionMark("OpenInNew"))
            {
                this.target.OpenInNew = legacyObject.OpenInNewWindow;
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
