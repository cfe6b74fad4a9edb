/*
 * Removes references to columns that aren't among the available browsing columns from every column
 * setup in a type-level Web UI configuration. ModifyConfiguration collects the available names
 * into a case-insensitive set and passes it through overloads that visit browsing components,
 * actions, action groups and the create, modify, details and rename views of each object type. The
 * core ListViewColumns overload drops unknown visible columns and clears sort or grouping when its
 * column is unknown or the caller asks for a reset. Both list-level helpers copy only on change
 * and hand back the original instance otherwise. Browsing settings are replaced with a new object
 * when changed; the other customizations are overwritten in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Normalizes column settings.
	/// </summary>
	public class NormalizeColumnsSettingsModifier : WebUIConfigurationModifier
	{
		/// <inheritdoc />
		public override string Id
		{
			get
			{
				// The modifier reports an empty identifier.
				return String.Empty;
			}
		}

		/// <inheritdoc />
		public override void ModifyConfiguration(WebUIConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			// Other configuration kinds carry none of the settings below and are left unchanged.
			WebUITypeConfiguration config = configuration as WebUITypeConfiguration;
			if (config == null)
			{
				return;
			}

			// Column names match without regard to case, so "Mail" in a view counts as available
			// when "mail" is listed.
			var availableColumns = new HashSet<string>(
				config.BrowsingColumnsSettings.AvailableColumns, StringComparer.OrdinalIgnoreCase);

			IReadOnlyList<ComponentListViewColumns> originalColumnsForComponents =
				config.BrowsingColumnsSettings.ColumnsForComponents;
			IReadOnlyList<ComponentListViewColumns> normalizedColumnsForComponents =
				EnsureColumnsNormalized(originalColumnsForComponents, availableColumns);

			// Reference equality is enough because the helper returns the same list when no
			// component changed.
			if (!Object.ReferenceEquals(originalColumnsForComponents, normalizedColumnsForComponents))
			{
				// The settings object gets a new instance with the same available columns and
				// TagHash, not an in-place edit of its component list.
				config.BrowsingColumnsSettings = new BrowsingColumnsSettings(
					config.BrowsingColumnsSettings.AvailableColumns.ToArray(),
					normalizedColumnsForComponents.ToArray(),
					config.BrowsingColumnsSettings.TagHash);
			}

			// From here on, changes are written into the existing customization objects, so no
			// configuration properties are reassigned.
			var actionsSettings = config.ActionsSettings;
			foreach (var group in actionsSettings.Groups)
			{
				EnsureColumnsNormalized(group.Actions, availableColumns);
			}
			EnsureColumnsNormalized(actionsSettings.Actions, availableColumns);

			foreach (var objectType in config.ManagementFormsViewsSettings.ObjectTypes)
			{
				EnsureColumnsNormalized(objectType.CreateView, availableColumns);
				EnsureColumnsNormalized(objectType.ModifyView, availableColumns);
				EnsureColumnsNormalized(objectType.DetailsView, availableColumns);
				EnsureColumnsNormalized(objectType.RenameView, availableColumns);
			}
		}

		/// <summary>
		/// Copy-on-write over the component list: nothing is allocated until the first component
		/// whose columns change, and the input list comes back untouched when none do.
		/// </summary>
		private static IReadOnlyList<ComponentListViewColumns> EnsureColumnsNormalized(
			IReadOnlyList<ComponentListViewColumns> columnsForComponents, HashSet<string> availableColumns)
		{
			List<ComponentListViewColumns> normalizedColumnsForComponents = null;

			for (int i = 0; i < columnsForComponents.Count; ++i)
			{
				ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component = columnsForComponents[i].Component;
				ListViewColumns columns = columnsForComponents[i].Columns;

				bool resetSortByAndGroupBy = false;
				// Components with a numeric value of 256 or above always lose sort and grouping,
				// whether or not those columns are available.
				if ((int)component >= 256)
				{
					resetSortByAndGroupBy = true;
				}

				ListViewColumns normalizedColumns =
					EnsureColumnsNormalized(columns, availableColumns, resetSortByAndGroupBy);

				if (normalizedColumnsForComponents != null)
				{
					normalizedColumnsForComponents.Add(new ComponentListViewColumns(component, normalizedColumns));
					continue;
				}

				if (!Object.ReferenceEquals(columns, normalizedColumns))
				{
					normalizedColumnsForComponents = new List<ComponentListViewColumns>(columnsForComponents.Count);
					for (int j = 0; j < i; ++j)
					{
						normalizedColumnsForComponents.Add(columnsForComponents[j]);
					}
					normalizedColumnsForComponents.Add(new ComponentListViewColumns(component, normalizedColumns));
				}
			}

			return normalizedColumnsForComponents ?? columnsForComponents;
		}

		/// <summary>
		/// Returns the same instance when no visible column is dropped and neither sort nor
		/// grouping is cleared. Otherwise it returns a new ListViewColumns and never changes the
		/// input.
		/// </summary>
		private static ListViewColumns EnsureColumnsNormalized(
			ListViewColumns columns, HashSet<string> availableColumns, bool resetSortByAndGroupBy)
		{
			List<string> normalizedVisibleColumns = null;
			for (int i = 0; i < columns.VisibleColumns.Count; ++i)
			{
				string column = columns.VisibleColumns[i];
				if (!availableColumns.Contains(column))
				{
					// The filtered list is created lazily. For visible ["name", "x", "mail"] with
					// available {name, mail}, reaching "x" at index 1 copies "name", skips "x",
					// and then "mail" is appended, giving ["name", "mail"].
					if (normalizedVisibleColumns == null)
					{
						normalizedVisibleColumns = new List<string>(columns.VisibleColumns.Count);
						for (int j = 0; j < i; ++j)
						{
							normalizedVisibleColumns.Add(columns.VisibleColumns[j]);
						}
					}
					continue;
				}

				if (normalizedVisibleColumns != null)
				{
					normalizedVisibleColumns.Add(column);
				}
			}

			bool resetSortBy = false;
			if (columns.SortBy != null)
			{
				// With the reset flag set, sorting is cleared even when its column is available.
				if (resetSortByAndGroupBy || !availableColumns.Contains(columns.SortBy.Column))
				{
					resetSortBy = true;
				}
			}

			bool resetGroupBy = false;
			if (columns.GroupBy != null)
			{
				if (resetSortByAndGroupBy || !availableColumns.Contains(columns.GroupBy.Column))
				{
					resetGroupBy = true;
				}
			}

			if (normalizedVisibleColumns == null && !resetSortBy && !resetGroupBy)
			{
				return columns;
			}

			// If only sort or grouping was cleared, the visible columns are still copied into a
			// new array.
			return new ListViewColumns(
				normalizedVisibleColumns == null
					? columns.VisibleColumns.ToArray()
					: normalizedVisibleColumns.ToArray(),
				resetSortBy ? null : columns.SortBy,
				resetGroupBy ? null : columns.GroupBy);
		}

		private void EnsureColumnsNormalized(
			IList<WebUIAction> actions, HashSet<string> availableColumns)
		{
			foreach (var action in actions)
			{
				EnsureColumnsNormalized(action, availableColumns);
			}
		}

		/// <summary>
		/// The type checks run in order and each matching branch returns, so an action is handled
		/// by the first branch it matches. Subtypes under TargetObjectAction are tested only when
		/// that outer cast succeeds, and an action matching none of the branches is left alone.
		/// </summary>
		private void EnsureColumnsNormalized(WebUIAction action, HashSet<string> availableColumns)
		{
			var manageGroupMembersAction = action as ManageGroupMembersAction;
			if (manageGroupMembersAction != null)
			{
				EnsureColumnsNormalized(manageGroupMembersAction.TargetGroupSelection, availableColumns);
				EnsureColumnsNormalized(manageGroupMembersAction.ManageMembersSettings, availableColumns);
				return;
			}

			var targetContainerFormAction = action as TargetContainerFormAction;
			if (targetContainerFormAction != null)
			{
				EnsureColumnsNormalized(targetContainerFormAction.TargetContainerSelection, availableColumns);
				if (targetContainerFormAction.FormCustomization.CustomizedView != null)
				{
					EnsureColumnsNormalized(
						targetContainerFormAction.FormCustomization.CustomizedView, availableColumns);
				}
				return;
			}

			var targetObjectAction = action as TargetObjectAction;
			if (targetObjectAction != null)
			{
				EnsureColumnsNormalized(targetObjectAction.TargetObjectSelection, availableColumns);

				// A modify action gets its object selection normalized above, plus its customized
				// form view when one is set.
				var modifyObjectAction = action as ModifyObjectAction;
				if (modifyObjectAction != null)
				{
					if (modifyObjectAction.FormCustomization.CustomizedView != null)
					{
						EnsureColumnsNormalized(
							modifyObjectAction.FormCustomization.CustomizedView, availableColumns);
					}
					return;
				}

				var restoreObjectAction = action as RestoreObjectAction;
				if (restoreObjectAction != null)
				{
					// The restore customization's value is dereferenced without a null check,
					// unlike the form views elsewhere.
					EnsureColumnsNormalized(
						restoreObjectAction.RestoreObjectSettingsCustomization.CustomizedValue
							.TargetContainerSelection,
						availableColumns);
					return;
				}

				var targetObjectContainerAction = action as TargetObjectContainerAction;
				if (targetObjectContainerAction != null)
				{
					// Container actions normalize their container selection, and form variants
					// also normalize their customized view if present.
					EnsureColumnsNormalized(
						targetObjectContainerAction.TargetContainerSelection, availableColumns);

					var targetObjectContainerFormAction = action as TargetObjectContainerFormAction;
					if (targetObjectContainerFormAction != null)
					{
						if (targetObjectContainerFormAction.FormCustomization.CustomizedView != null)
						{
							EnsureColumnsNormalized(
								targetObjectContainerFormAction.FormCustomization.CustomizedView, availableColumns);
						}
					}
					return;
				}

				var targetObjectGroupAction = action as TargetObjectGroupAction;
				if (targetObjectGroupAction != null)
				{
					EnsureColumnsNormalized(targetObjectGroupAction.TargetGroupSelection, availableColumns);
					return;
				}

				var viewObjectAction = action as ViewObjectAction;
				// A view action whose ViewCustomization has no customized view gets only its
				// object selection normalized.
				if (viewObjectAction != null && viewObjectAction.ViewCustomization.CustomizedView != null)
				{
					EnsureColumnsNormalized(viewObjectAction.ViewCustomization.CustomizedView, availableColumns);
				}
			}
		}

		/// <summary>
		/// Object, container and group selections always clear sort and grouping, unlike the member
		/// lists and child-object sections below.
		/// </summary>
		private void EnsureColumnsNormalized(
			TargetContainerSelection targetContainerSelection, HashSet<string> availableColumns)
		{
			if (targetContainerSelection.ColumnsCustomization != null)
			{
				EnsureColumnsNormalized(
					targetContainerSelection.ColumnsCustomization, availableColumns, resetSortByAndGroupBy: true);
			}
		}

		private void EnsureColumnsNormalized(
			TargetObjectSelection targetObjectSelection, HashSet<string> availableColumns)
		{
			if (targetObjectSelection.ColumnsCustomization != null)
			{
				EnsureColumnsNormalized(
					targetObjectSelection.ColumnsCustomization, availableColumns, resetSortByAndGroupBy: true);
			}
		}

		private void EnsureColumnsNormalized(
			TargetGroupSelection targetGroupSelection, HashSet<string> availableColumns)
		{
			if (targetGroupSelection.ColumnsCustomization != null)
			{
				EnsureColumnsNormalized(
					targetGroupSelection.ColumnsCustomization, availableColumns, resetSortByAndGroupBy: true);
			}
		}

		private void EnsureColumnsNormalized(
			DirectoryObjectView objectView, HashSet<string> availableColumns)
		{
			// Sections other than the four handled types are skipped.
			foreach (var section in objectView.Sections)
			{
				var memberOfSection = section as MemberOfSection;
				if (memberOfSection != null)
				{
					EnsureColumnsNormalized(memberOfSection.ManageMemberOfSettings, availableColumns);
					continue;
				}

				var membersSection = section as MembersSection;
				if (membersSection != null)
				{
					EnsureColumnsNormalized(membersSection.ManageMembersSettings, availableColumns);
					continue;
				}

				var childObjectsSection = section as ChildObjectsSection;
				if (childObjectsSection != null)
				{
					if (childObjectsSection.ColumnsCustomization != null)
					{
						// Child-object lists keep their sort and grouping when those columns are
						// still available.
						EnsureColumnsNormalized(
							childObjectsSection.ColumnsCustomization, availableColumns,
							resetSortByAndGroupBy: false);
					}
					continue;
				}

				var directoryPropertiesSection = section as DirectoryPropertiesSection;
				if (directoryPropertiesSection != null)
				{
					EnsureColumnsNormalized(directoryPropertiesSection, availableColumns);
					continue;
				}
			}
		}

		private void EnsureColumnsNormalized(
			DirectoryPropertiesSection section, HashSet<string> availableColumns)
		{
			foreach (var item in section.Items)
			{
				// Only items whose Parameters are DN parameters with a columns customization are
				// touched, and these always have sort and grouping reset.
				var parameters = item.Parameters as DirectoryPropertiesSectionItemDNParams;
				if (parameters != null && parameters.ColumnsCustomization != null)
				{
					EnsureColumnsNormalized(
						parameters.ColumnsCustomization, availableColumns, resetSortByAndGroupBy: true);
				}
			}
		}

		private void EnsureColumnsNormalized(
			ManageGroupMembersSettings settings, HashSet<string> availableColumns)
		{
			if (settings.ColumnsCustomization != null)
			{
				EnsureColumnsNormalized(
					settings.ColumnsCustomization, availableColumns, resetSortByAndGroupBy: false);
			}
		}

		private void EnsureColumnsNormalized(
			ManageMemberOfSettings settings, HashSet<string> availableColumns)
		{
			if (settings.ColumnsCustomization != null)
			{
				EnsureColumnsNormalized(
					settings.ColumnsCustomization, availableColumns, resetSortByAndGroupBy: false);
			}
		}

		private void EnsureColumnsNormalized(
			ColumnSettingsCustomization columnsCustomization,
			HashSet<string> availableColumns, bool resetSortByAndGroupBy)
		{
			// A customization with no customized value is left as is.
			if (columnsCustomization.CustomizedValue != null)
			{
				// The result is written back in place. When nothing changed it is the same
				// instance, so the assignment leaves the value as it was.
				columnsCustomization.CustomizedValue =
					EnsureColumnsNormalized(columnsCustomization.CustomizedValue, availableColumns,
						resetSortByAndGroupBy);
			}
		}
	}
}
