/*
 * Migrates a directory properties section: first the shared title, description and hidden flag
 * through the base class, then its item list through
 * DirectoryPropertiesSectionItemCollectionMigrator, which receives the same isDetailsView flag.
 */
using System;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using som1 = Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
    internal class DirectoryPropertiesSectionMigrator : DirectoryObjectViewSectionMigrator
    {
        /// <summary>
        /// Refers to the same object as the base class target, held under the richer interface so
        /// that IsEditable and Items are reachable.
        /// </summary>
        readonly sami.Sections.IAdmWebUIDirectoryPropertiesSection target;
        readonly bool isDetailsView;

        public DirectoryPropertiesSectionMigrator(sami.Sections.IAdmWebUIDirectoryPropertiesSection target, bool isDetailsView) : base(target)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
            this.isDetailsView = isDetailsView;
        }

        protected override void MigrateCore(object source)
        {
            var sourceSection = (som1.DirectoryObjectFieldsSectionElement)source;

            base.MigrateCore(source);

            SectionMark.Reset();

            new DirectoryPropertiesSectionItemCollectionMigrator(target.Items, isDetailsView).Migrate(sourceSection.SectionFields);
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            using (var mark = new SectionMark("IsEditable"))
            {
                // Details views default to read-only and all other views to editable. MigrateCore
                // does not touch IsEditable.
                target.IsEditable = !isDetailsView;
            }

            SectionMark.Reset();

            new DirectoryPropertiesSectionItemCollectionMigrator(target.Items, isDetailsView).SetDefaults();
        }
    }
}
