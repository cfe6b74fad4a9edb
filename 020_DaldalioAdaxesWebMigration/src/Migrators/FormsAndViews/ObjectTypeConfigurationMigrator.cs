/*
 * Migrates one legacy object type into an object type configuration. The type name is normalized,
 * then the create, details, modify and rename views are migrated in that order, each under its own
 * mark. Create, modify and rename use the form view migrator, and details uses the details view
 * migrator. For organizational units and DNS domains whose migrated details view ends up with no
 * sections, a built-in general section is added. Setting defaults clears the type name and resets
 * the four views.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews
{
	internal class ObjectTypeConfigurationMigrator : MigratorBase
	{
		IAdmWebUIObjectTypeConfiguration target;

		public ObjectTypeConfigurationMigrator(IAdmWebUIObjectTypeConfiguration target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			DirectoryObjectTypeElement legacy = (DirectoryObjectTypeElement)source;

			using (new SectionMark(nameof(target.ObjectType)))
			{
				target.ObjectType = NamesFormatHelper.NormalizeObjectTypeName(legacy.Name);
			}

			using (new SectionMark("Create"))
			{
				// The legacy creator, viewer, editor and rename control each supply one view, and
				// their view objects are passed straight to the migrators.
				new DirectoryObjectFormViewMigrator(target.CreateView).Migrate(legacy.ObjectCreator.FormView);
			}

			using (new SectionMark("Details"))
			{
				new DirectoryObjectDetailsViewMigrator(target.DetailsView).Migrate(legacy.ObjectViewer.DetailsView);

				// The check runs after migration, so it sees the migrated section count. The name
				// comparison ignores case, so "OrganizationalUnit" also matches. The two name
				// tests exclude each other, so at most one default section is added.
				if (StringComparer.OrdinalIgnoreCase.Equals(legacy.Name, "organizationalUnit")
					&& target.DetailsView.Sections.Count == 0)
				{
					AddDefaultOUGeneralSection(target.DetailsView.Sections);
				}

				if (StringComparer.OrdinalIgnoreCase.Equals(legacy.Name, "domainDns")
					&& target.DetailsView.Sections.Count == 0)
				{
					AddDefaultDomainDnsGeneralSection(target.DetailsView.Sections);
				}
			}

			using (new SectionMark("Modify"))
			{
				new DirectoryObjectFormViewMigrator(target.ModifyView).Migrate(legacy.ObjectEditor.FormView);
			}

			using (new SectionMark("Rename"))
			{
				new DirectoryObjectFormViewMigrator(target.RenameView).Migrate(legacy.ObjectRenameControl.FormView);
			}
		}

		protected override void SetDefaultsCore()
		{
			using (new SectionMark(nameof(target.ObjectType)))
			{
				// Defaults leave the type name empty, unlike migration, which always sets a
				// normalized name.
				target.ObjectType = String.Empty;
			}

			using (new SectionMark("Create"))
			{
				new DirectoryObjectFormViewMigrator(target.CreateView).SetDefaults();
			}

			using (new SectionMark("Details"))
			{
				new DirectoryObjectDetailsViewMigrator(target.DetailsView).SetDefaults();
			}

			using (new SectionMark("Modify"))
			{
				new DirectoryObjectFormViewMigrator(target.ModifyView).SetDefaults();
			}

			using (new SectionMark("Rename"))
			{
				new DirectoryObjectFormViewMigrator(target.RenameView).SetDefaults();
			}
		}

		/// <summary>
		/// Builds a read-only directory properties section titled with a resource key and appends
		/// it before filling it, then adds eight property items in the listed order.
		/// </summary>
		private void AddDefaultOUGeneralSection(IAdmWebUIDirectoryObjectViewSectionCollection sections)
		{
			var section = (IAdmWebUIDirectoryPropertiesSection)sections.Create(ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_DirectoryPropertiesSection);
			section.Title = "Configuration.GeneralSectionTitle";
			section.IsEditable = false;
			sections.Add(section);

			// Each item is created from the section's item collection, named, then added; the same
			// variable is reused for the next item.
			IAdmWebUIDirectoryPropertiesSectionItem item = section.Items.Create();
			item.Name = "telephoneNumber";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "facsimileTelephoneNumber";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "wkfield-address";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "postOfficeBox";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "businessCategory";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "managedBy";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "wWWHomePage";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "seeAlso";
			section.Items.Add(item);
		}

		/// <summary>
		/// Same pattern as the organizational unit default, with four items for a DNS domain.
		/// </summary>
		private void AddDefaultDomainDnsGeneralSection(IAdmWebUIDirectoryObjectViewSectionCollection sections)
		{
			var section = (IAdmWebUIDirectoryPropertiesSection)sections.Create(ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ENUM_DirectoryPropertiesSection);
			section.Title = "Configuration.GeneralSectionTitle";
			section.IsEditable = false;
			sections.Add(section);

			IAdmWebUIDirectoryPropertiesSectionItem item = section.Items.Create();
			item.Name = "wkfield-forestName";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "msDS-Behavior-Version";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "wkfield-forestFunctionalLevel";
			section.Items.Add(item);
			item = section.Items.Create();
			item.Name = "managedBy";
			section.Items.Add(item);
		}
	}
}
