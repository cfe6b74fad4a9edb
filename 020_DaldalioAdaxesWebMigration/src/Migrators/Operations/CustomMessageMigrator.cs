/*
 * Copies a legacy text element into a web UI custom message. Enabled is derived from whether the
 * text is non-empty, and the defaults blank the text and disable the message.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class CustomMessageMigrator : MigratorBase
    {
        private IAdmWebUICustomMessage target;
        public CustomMessageMigrator(IAdmWebUICustomMessage target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException for non-TextElement sources.
            TextElement element = (TextElement)source;

            // Null or empty text gives false. Any non-empty text, including whitespace only, gives
            // true.
            using (new SectionMark("Enabled"))
                target.Enabled = !string.IsNullOrEmpty(element.Text);

            using (new SectionMark("Text"))
                target.Text = element.Text;
        }

        /// <summary>
        /// Resets the message to empty and off.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            target.Text = string.Empty;
            target.Enabled = false;
        }
    }
}
