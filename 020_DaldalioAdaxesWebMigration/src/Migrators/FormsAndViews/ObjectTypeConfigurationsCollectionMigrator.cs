/*
 * Fills an object type configurations collection from the legacy object type list, adding one
 * migrated configuration per type. Business-unit entries are skipped, as are types whose four
 * legacy views carry no sections. Defaults empty the collection.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews
{
	internal class ObjectTypeConfigurationsCollectionMigrator : MigratorBase
	{
		IAdmWebUIObjectTypeConfigurationsCollection target;

		public ObjectTypeConfigurationsCollectionMigrator(IAdmWebUIObjectTypeConfigurationsCollection target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			DirectoryObjectTypeElementCollection legacyObjectTypes = (DirectoryObjectTypeElementCollection)source;

			foreach (DirectoryObjectTypeElement legacyObjectType in legacyObjectTypes)
			{
				// Business-unit types are dropped before any mark is opened, matching the name
				// without regard to case.
				if (StringComparer.OrdinalIgnoreCase.Equals(legacyObjectType.Name, "adm-BusinessUnit"))
				{
					continue;
				}

				using (new SectionMark(NamesFormatHelper.NormalizeObjectTypeName(legacyObjectType.Name)))
				{
					// Leaving with continue still disposes the mark opened by the using block.
					if (!HasSections(legacyObjectType))
					{
						continue;
					}

					// Each configuration is migrated before it is added.
					IAdmWebUIObjectTypeConfiguration objectType = target.Create();
					new ObjectTypeConfigurationMigrator(objectType).Migrate(legacyObjectType);

					target.Add(objectType);
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			target.Clear();
		}

		/// <summary>
		/// True as soon as any of creator, editor, rename control or viewer has at least one
		/// section; the overloads treat a null element, view or section list as having none.
		/// </summary>
		private bool HasSections(DirectoryObjectTypeElement objectType)
		{
			return HasSections(objectType.ObjectCreator)
				|| HasSections(objectType.ObjectEditor)
				|| HasSections(objectType.ObjectRenameControl)
				|| HasSections(objectType.ObjectViewer);
		}

		private bool HasSections(DirectoryObjectFormViewControlElement formView)
		{
			if (formView != null
				&& formView.FormView != null
				&& formView.FormView.Sections != null
				&& formView.FormView.Sections.Count > 0)
			{
				return true;
			}

			return false;
		}

		private bool HasSections(DirectoryObjectViewerElement objectViewer)
		{
			if (objectViewer != null
				&& objectViewer.DetailsView != null
				&& objectViewer.DetailsView.Sections != null
				&& objectViewer.DetailsView.Sections.Count > 0)
			{
				return true;
			}

			return false;
		}
	}
}
