/*
 * Copies the shared header of a directory object view section, meaning the title, the description
 * and the hidden-by-default flag, from a legacy section element onto a new web UI section, or
 * resets those three to empty strings and false. Each assignment runs inside a SectionMark named
 * after the target property. The Exchange, directory properties and member-of section migrators
 * derive from it and call its MigrateCore and SetDefaultsCore before handling their own settings.
 */
using System;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using som = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
    internal class DirectoryObjectViewSectionMigrator : MigratorBase
    {
        readonly sami.Sections.IAdmWebUIDirectoryObjectViewSection target;
        public DirectoryObjectViewSectionMigrator(sami.Sections.IAdmWebUIDirectoryObjectViewSection target)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The source is cast without a type check, so any other element type throws
            // InvalidCastException. Both text values go through ResourceStringElementConverter.
            var sourceSection = (som.ManageDirectory.DirectoryObjectSectionElement)source;

            using (var mark = new SectionMark("Title"))
            {
                target.Title = ResourceStringElementConverter.ConvertToNewString(sourceSection.Title);
            }
            using (var mark = new SectionMark("Description"))
            {
                target.Description = ResourceStringElementConverter.ConvertToNewString(sourceSection.Description);
            }
            using (var mark = new SectionMark("HiddenByDefault"))
            {
                target.HiddenByDefault = sourceSection.HiddenByDefault;
            }
        }

        protected override void SetDefaultsCore()
        {
            using (var mark = new SectionMark("Title"))
            {
                target.Title = string.Empty;
            }
            using (var mark = new SectionMark("Description"))
            {
                target.Description = string.Empty;
            }
            using (var mark = new SectionMark("HiddenByDefault"))
            {
                target.HiddenByDefault = false;
            }
        }
    }
}
