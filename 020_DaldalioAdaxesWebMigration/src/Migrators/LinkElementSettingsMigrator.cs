using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    /// <summary>
    /// Migrator for link panel element.
    /// </summary>
    internal class LinkElementSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Link element target resource.
        /// </summary>
        private IAdmWebUILinkElementSettings target;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkElementSettingsMigrator"/> class.
        /// </summary>
        /// <param name="target">Target resource.</param>
        public LinkElementSettingsMigrator(IAdmWebUILinkElementSettings target)
        {
            if (null == target)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <summary>
        /// Implementation of migration.
        /// </summary>
        /// <param name="source">Source object.</param>
        protected override void MigrateCore(object source)
        {
            // make cast
            var typedSource = (LinkElement)source;

            // basic settings migration
            using (new SectionMark("DisplayEnabled"))
            {
                // Legacy visibility maps straight to display enabled, and hidden links keep their
                // other settings.
                this.target.DisplayEnabled = typedSource.Visible;
            }

            using (new SectionMark("HintText"))
            {
                // Legacy alt text becomes the hint and is converted the same way as the link text.
                this.target.HintText = ResourceStringElementConverter.ConvertToNewString(typedSource.AltText);
            }

            using (new SectionMark("TargetBlankEnabled"))
            {
                this.target.TargetBlankEnabled = typedSource.TargetBlank;
            }

            using (new SectionMark("Text"))
            {
                this.target.Text = ResourceStringElementConverter.ConvertToNewString(typedSource.Text);
            }

            using (new SectionMark("Url"))
            {
                // get url if link is support or help
                if (source is HelpLinkElement)
                {
                    this.target.Url = ((HelpLinkElement)source).Url;
                    // Returning here leaves the section, so the exception below is reached only
                    // for other link types.
                    return;
                }

                if (source is SupportLinkElement)
                {
                    this.target.Url = ((SupportLinkElement)source).Url;
                    return;
                }

                // The other properties are already assigned when this throws, so the target may be
                // left partly migrated.
                throw new Exception("Link Element Migrator : Unsupported class");
            }
        }

        /// <summary>
        /// Implementation of setting default values.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            // The defaults leave a link hidden with empty text and URL until a migration fills
            // them in.
            this.target.DisplayEnabled = false;
            this.target.HintText = string.Empty;
            this.target.TargetBlankEnabled = false;
            this.target.Text = string.Empty;
            this.target.Url = string.Empty;
        }
    }
}
