/*
 * Rebuilds a view's section list from a legacy section collection. Each legacy section is matched
 * to a section type by its element name, created in the target collection, filled by a migrator
 * picked for that type and then appended. Defaults simply clear the collection. The isDetailsView
 * flag passed in reaches only directory-properties section migrators.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;
using Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews
{
	internal class DirectoryObjectViewSectionCollectionMigrator : MigratorBase
	{
		IAdmWebUIDirectoryObjectViewSectionCollection target;
		bool isDetailsView;

		public DirectoryObjectViewSectionCollectionMigrator(IAdmWebUIDirectoryObjectViewSectionCollection target, bool isDetailsView)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
			this.isDetailsView = isDetailsView;
		}

		protected override void MigrateCore(object source)
		{
			DirectoryObjectSectionElementCollection legacy = (DirectoryObjectSectionElementCollection)source;

			for (int i = 0; i < legacy.Count; ++i)
			{
				DirectoryObjectSectionElement overrideSection = legacy[i];
				string elementName = overrideSection.ElementName;
				string title = ResourceStringElementConverter.ConvertToOldString(overrideSection.Title);

				string key;
				// The mark key combines title and element name: title "General" with element name
				// "Props" gives "General [Props]", while a null or empty title gives just "Props".
				if (String.IsNullOrEmpty(title))
				{
					key = $"{elementName}";
				}
				else
				{
					key = $"{title} [{elementName}]";
				}

				using (new SectionMark(key))
				{
					ADM_WEBUI_SECTION_TYPE_ENUM sectionType = EnumsConverter.ConvertSectionTypeName(elementName);
					// Element names that convert to the unknown type are skipped, so no section is
					// created or added for them.
					if (sectionType != ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_UNKNOWN)
					{
						// The new section is filled before it is added, and sections are appended
						// in loop order, so legacy order is kept.
						IAdmWebUIDirectoryObjectViewSection section = target.Create(sectionType);
						GetDirectoryObjectViewSectionMigrator(section).Migrate(overrideSection);
						target.Add(section);
					}
				}

				SectionMark.Reset();
			}
		}

		protected override void SetDefaultsCore()
		{
			target.Clear();
		}

		private DirectoryObjectViewSectionMigrator GetDirectoryObjectViewSectionMigrator(IAdmWebUIDirectoryObjectViewSection targetSection)
		{
			DirectoryObjectViewSectionMigrator migrator = null;

			// Each cast relies on the section created for that type implementing the matching
			// interface; every type not listed falls back to the plain section migrator.
			switch (targetSection.SectionType)
			{
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_DirectoryPropertiesSection:
					migrator = new DirectoryPropertiesSectionMigrator((IAdmWebUIDirectoryPropertiesSection)targetSection, isDetailsView);
					break;

				case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_MemberOfSection:
					migrator = new MemberOfSectionMigrator((IAdmWebUIMemberOfSection)targetSection);
					break;

				case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_MembersSection:
					migrator = new MembersSectionMigrator((IAdmWebUIMembersSection)targetSection);
					break;

				case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_ExchangePropertiesSection:
					migrator = new ExchangePropertiesSectionMigrator((IAdmWebUIExchangePropertiesSection)targetSection);
					break;

				case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_O365PropertiesSection:
					migrator = new O365PropertiesSectionMigrator((IAdmWebUIO365PropertiesSection)targetSection);
					break;

				default:
					migrator = new DirectoryObjectViewSectionMigrator(targetSection);
					break;
			}

			return migrator;
		}
	}
}
