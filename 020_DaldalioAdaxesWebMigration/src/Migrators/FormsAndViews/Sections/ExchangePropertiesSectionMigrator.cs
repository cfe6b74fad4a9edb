/*
 * Migrates an Exchange properties section on top of the shared section header. The legacy
 * ShowEditButton value becomes IsEditable. The legacy Exchange property settings go through
 * ExchangePropertiesSettingsMigrator onto the section's Parameters.
 */
using System;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using som = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using som1 = Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange;
using sm1 = Daldalio.Adaxes.Web.Migration.Migrators.Exchange;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
    internal class ExchangePropertiesSectionMigrator : DirectoryObjectViewSectionMigrator
    {
        readonly sami.Sections.IAdmWebUIExchangePropertiesSection target;
        public ExchangePropertiesSectionMigrator(sami.Sections.IAdmWebUIExchangePropertiesSection target) : base(target)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            var sourceSection = (som1.DirectoryObjectExchangeSectionElement)source;

            base.MigrateCore(source);

            using (var mark = new SectionMark("IsEditable"))
            {
                target.IsEditable = sourceSection.ShowEditButton;
            }

            SectionMark.Reset();

            som1.ExchangePropertiesElement exchProps = sourceSection.ExchangeProperties;

            // When the legacy element has no Exchange properties, Parameters keeps whatever the
            // target already held.
            if (exchProps != null)
            {
                // The parameters object is read, filled by the nested migrator and then assigned
                // back, so the changes reach the section even if the getter hands out a separate
                // object.
                var settings = target.Parameters;
                new sm1.ExchangePropertiesSettingsMigrator(settings).Migrate(exchProps);
                target.Parameters = settings;
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            using (var mark = new SectionMark("IsEditable"))
            {
                // By default the section is editable, and its Parameters receive the nested
                // migrator's defaults through the same read, fill and assign-back steps.
                target.IsEditable = true;
            }

            SectionMark.Reset();

            var settings = target.Parameters;
            new sm1.ExchangePropertiesSettingsMigrator(settings).SetDefaults();
            target.Parameters = settings;
        }
    }
}
