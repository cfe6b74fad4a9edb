/*
 * Migrates a legacy home-page send-SMS action. After the base class's MigrateCore and the optional
 * target object selection, the default message text and the flag that forces its use are copied
 * onto the Web UI action.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using LegacyConfiguration.Home;

    internal class SendSmsActionMigrator : ActionMigrator
    {
        private IAdmWebUISendSmsAction target;

        public SendSmsActionMigrator(IAdmWebUISendSmsAction target, bool homePageDisabled)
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
            // Must be a SendSmsHomeActionElement; any other type throws InvalidCastException
            // before any target property is written.
            SendSmsHomeActionElement legacyObject = (SendSmsHomeActionElement)source;
            base.MigrateCore(legacyObject);
            if (legacyObject.TargetObjectSelectionInfo != null)
            {
                using (new SectionMark("TargetObjectSelection"))
                {
                    var targetObjectSelectionMigrator = new TargetObjectSelectionMigrator(this.target.TargetObjectSelection);
                    targetObjectSelectionMigrator.Migrate(legacyObject.TargetObjectSelectionInfo);
                }
            }

            // The text and the force flag are copied on every run, outside any null check, so a
            // null legacy text is assigned as it is.
            using (new SectionMark("DefaultSmsText"))
            {
                this.target.DefaultSmsText = legacyObject.DefaultText;
            }

            using (new SectionMark("ForceUseDefaultSmsText"))
            {
                this.target.ForceUseDefaultSmsText = legacyObject.ForceUseDefaultText;
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
