/*
 * Converts legacy directory grid view column elements into Web UI column settings. Each column
 * that is not excluded gets a column name, with "parent" and "domain" mapped to virtual column
 * names, and a priority from its position. It also gets one visibility customization for each grid
 * view usage where it should show. The output keeps source order minus the excluded columns.
 * SetDefaultsCore stores an empty column array.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using DirectoryGridViewColumnElement = Daldalio.Adaxes.Web.Configuration.DirectoryGridViewColumnElement;
using DirectoryGridViewColumnElementCollection = Daldalio.Adaxes.Web.Configuration.DirectoryGridViewColumnElementCollection;
using DirectoryGridViewColumnOverrideElement = Daldalio.Adaxes.Web.Configuration.DirectoryGridViewColumnOverrideElement;
using DirectoryGridViewColumnOverrideElementCollection = Daldalio.Adaxes.Web.Configuration.DirectoryGridViewColumnOverrideElementCollection;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class BrowsingColumnsSettingsMigrator: MigratorBase
	{
		private IAdmWebUIBrowsingColumnsSettings target;


		public BrowsingColumnsSettingsMigrator(
			IAdmWebUIBrowsingColumnsSettings target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
		}


		/// <summary>
		/// Visibility is decided for each DirectoryGridViewUsage except Unspecified and
		/// BusinessUnitViewer. With an override, the column is visible only if the override is not
		/// Excluded and is VisibleByDefault; without one, visibleByDefault decides. Only visible
		/// usages get a customization, so a missing entry means hidden.
		/// </summary>
		private IAdmWebUIGridViewColumnVisibilityCustomization[]
			CreateGridViewColumnVisibilityCustomizations(
				DirectoryGridViewColumnOverrideElementCollection overrideElementCollection,
				bool visibleByDefault, int priority)
		{
			var customizations =
				new List<IAdmWebUIGridViewColumnVisibilityCustomization>();

			Array gridViewUsageArray = Enum.GetValues(
				typeof(DirectoryGridViewUsage));

			foreach (DirectoryGridViewUsage gridViewUsage in gridViewUsageArray)
			{
				if (gridViewUsage == DirectoryGridViewUsage.Unspecified)
					continue;

				if (gridViewUsage == DirectoryGridViewUsage.BusinessUnitViewer)
					continue;

				var customization =
					new AdmWebUIGridViewColumnVisibilityCustomization()
				{
					Priority = priority,
					GridViewComponent = EnumsConverter.ConvertDirectoryGridViewUsage(
						gridViewUsage)
				};

				bool hasCustomization = false;
				bool visibleForGridView = false;

				// The cast relies on the two DirectoryGridViewUsage enums sharing numeric values.
				DirectoryGridViewColumnOverrideElement overrideElement =
					overrideElementCollection.Get((Daldalio.Adaxes.Web.Common.Controls.GridView.DirectoryGridViewUsage)gridViewUsage);

				if (overrideElement != null)
				{
					hasCustomization = true;

					if (!overrideElement.Excluded)
					{
						visibleForGridView = overrideElement.VisibleByDefault;
					}
				}

				// Example: a column visible by default with an Excluded override for one usage
				// gets customizations for every usage but that one.
				if ((visibleByDefault && !hasCustomization) ||
					(hasCustomization && visibleForGridView))
				{
					customizations.Add(customization);
				}
			}

			// No visible usage yields null rather than an empty array.
			if (customizations.Count > 0)
				return customizations.ToArray();
			else
				return null;
		}


		protected override void MigrateCore(object source)
		{
			DirectoryGridViewColumnElementCollection columnCollection =
				(DirectoryGridViewColumnElementCollection)source;

			using (new SectionMark("Columns"))
			{
				// Sized to all elements; trimmed to the kept columns once excluded columns are
				// skipped.
				var columnSettingsCollection =
					new IAdmWebUIGridViewColumnSettings[columnCollection.Count];

				// index counts kept columns only, so it serves as both the array slot and the
				// priority base.
				int index = 0;

				foreach (DirectoryGridViewColumnElement columnElement in columnCollection)
				{
					if (columnElement.Excluded)
						continue;

					using (new SectionMark(string.Format(
						"GridViewColumnSettingsElement-{0}",
						columnElement.PropertyName)))
					{
						// Priorities step by 10 over kept columns: the third kept column gets 30,
						// whatever excluded columns came before it.
						int priority = (index + 1) * 10;

						IAdmWebUIGridViewColumnSettings columnSettings =
							new AdmWebUIGridViewColumnSettings();

						using (new SectionMark("ColumnName"))
						{
							// The comparison ignores case, so "Parent" and "DOMAIN" are mapped
							// too.
							if (StringComparer.OrdinalIgnoreCase.Equals(
								columnElement.PropertyName, "parent"))
							{
								columnSettings.ColumnName = "adm-VirtualColumnParent";
							}
							else if (StringComparer.OrdinalIgnoreCase.Equals(
								columnElement.PropertyName, "domain"))
							{
								columnSettings.ColumnName = "adm-VirtualColumnDomain";
							}
							else
							{
								columnSettings.ColumnName = columnElement.PropertyName;
							}
						}

						// This check runs after mapping, so a "name" column always gets priority
						// 0, whatever its position.
						if (StringComparer.OrdinalIgnoreCase.Equals(
							columnSettings.ColumnName, "name"))
						{
							priority = 0;
						}

						using (new SectionMark("DefaultVisibilityCustomizations"))
						{
							columnSettings.DefaultVisibilityCustomizations =
								CreateGridViewColumnVisibilityCustomizations(
									columnElement.Overrides,
									columnElement.VisibleByDefault,
									priority);
						}

						columnSettingsCollection[index] = columnSettings;
						index++;
					}
				}

				// Shrinks the array to the kept columns, dropping the empty slots left by excluded
				// ones.
				Array.Resize(ref columnSettingsCollection, index);
				target.Columns = columnSettingsCollection;
			}
		}


		protected override void SetDefaultsCore()
		{
			target.Columns =
				new IAdmWebUIGridViewColumnSettings[0];
		}
	}
}
