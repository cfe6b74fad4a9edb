/*
 * Sets up the primary/secondary parameters of an item. MigrateCore copies nothing from the legacy
 * settings. SetDefaultsCore turns on display of the secondary property only when the item belongs
 * to a details view.
 */
using System;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections.Fields
{
    internal class PrimarySecondaryParamsMigrator : BaseParamsMigrator
    {
        readonly sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams target;
        readonly bool isDetailsView;

        public PrimarySecondaryParamsMigrator(sami.Sections.IAdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams target, bool isDetailsView)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
            this.isDetailsView = isDetailsView;
        }

        protected override void MigrateCore(object source) { }

        protected override void SetDefaultsCore()
        {
            using (var mark = new SectionMark("DisplaySecondaryPropertyEnabled"))
            {
                // As a result, a details view shows the secondary property by default and other
                // views do not.
                target.DisplaySecondaryPropertyEnabled = isDetailsView;
            }
        }
    }
}
