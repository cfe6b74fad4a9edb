/*
 * Removes references to columns that are not in a type configuration's available-columns list from
 * every column customization it holds: the browsing columns of each grid component, the column
 * customizations inside grouped and ungrouped actions, and those inside management form views.
 * Visible columns that are not in the set are dropped. Sort and group-by settings are cleared when
 * their column is unavailable, and are cleared regardless for selection dialogs, DN property
 * pickers and grid components at or above BigListBrowser. The list-level and ListViewColumns
 * overloads copy on write and hand back the same instance when nothing changes. The deeper
 * overloads store the result back into each customization object.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider;

using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.ListView;

using ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base.ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM;

/// <summary>
/// Modifies configuration by normalizing of customized columns settings
/// removing not available columns
/// </summary>
public class NormalizeColumnsSettingsModifier : WebUIConfigurationSnapshotModifier
{
  /// <inheritdoc/>
  public override string Id => nameof(NormalizeColumnsSettingsModifier);

  /// <summary>
  /// Perform modification of given type configuration
  /// by normalizing of customized columns settings
  /// </summary>
  /// <param name="configuration">configuration to modify</param>
  public override void ModifyConfiguration(WebUIConfigurationSnapshot configuration)
  {
    // A null snapshot throws at once, before any type check.
    if (configuration == null)
    {
      throw new ArgumentNullException(nameof(configuration));
    }

    // Snapshots of any other kind have no columns settings here, so they are returned untouched.
    if (configuration is not WebUITypeConfigurationSnapshot typeConfiguration)
    {
      return;
    }

    // Built once and shared by every overload below; matching ignores case, so "Name" in a
    // customization matches an available "name".
    var availableColumns = new HashSet<string>(
      typeConfiguration.BrowsingColumnsSettings.AvailableColumns,
      StringComparer.OrdinalIgnoreCase);

    var oldColumnsForComponents = typeConfiguration.BrowsingColumnsSettings.ColumnsForComponents;
    var newColumnsForComponents = EnsureColumnsNormalized(oldColumnsForComponents, availableColumns);
    // Reference comparison is enough because the list overload returns its input list when no
    // component changed; the settings object is rebuilt, not edited, keeping AvailableColumns and
    // TagHash as they were.
    if (oldColumnsForComponents != newColumnsForComponents)
    {
      typeConfiguration.BrowsingColumnsSettings = new BrowsingColumnsSettings(
        typeConfiguration.BrowsingColumnsSettings.AvailableColumns.ToArray(),
        newColumnsForComponents.ToArray(),
        typeConfiguration.BrowsingColumnsSettings.TagHash);
    }

    var actionSettings = typeConfiguration.ActionsSettings;
    foreach (var group in actionSettings.Groups)
    {
      // These calls resolve to the overload over actions, which writes results back into each
      // customization in place instead of returning them.
      EnsureColumnsNormalized(group.Actions, availableColumns);
    }

    EnsureColumnsNormalized(actionSettings.Actions, availableColumns);

    var objectViewsSettings = typeConfiguration.ManagementFormsViewsSettings;
    foreach (var objectTypeConfiguration in objectViewsSettings.ObjectTypes)
    {
      // All four views of each object type are normalized against the same set of available
      // columns.
      EnsureColumnsNormalized(objectTypeConfiguration.CreateView, availableColumns);
      EnsureColumnsNormalized(objectTypeConfiguration.ModifyView, availableColumns);
      EnsureColumnsNormalized(objectTypeConfiguration.DetailsView, availableColumns);
      EnsureColumnsNormalized(objectTypeConfiguration.RenameView, availableColumns);
    }
  }

  private static IReadOnlyList<ComponentListViewColumns> EnsureColumnsNormalized(
    IReadOnlyList<ComponentListViewColumns> columnsForComponents,
    HashSet<string> availableColumns)
  {
    List<ComponentListViewColumns> newColumns = null;

    for (var i = 0; i < columnsForComponents.Count; i++)
    {
      var component = columnsForComponents[i].Component;
      var columns = columnsForComponents[i].Columns;
      var resetSortByAndGroupBy = false;
      // The comparison uses the enum's numeric order, so every component value from BigListBrowser
      // upward loses its sort and group-by even when those columns are available.
      if (component >= ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.GridViewComponent_BigListBrowser)
      {
        resetSortByAndGroupBy = true;
      }

      var newColumnsValue = EnsureColumnsNormalized(columns, availableColumns, resetSortByAndGroupBy);

      // Once the new list exists, every later entry is appended, changed or not, so the count and
      // order match the input.
      if (newColumns != null)
      {
        newColumns.Add(new ComponentListViewColumns(component, newColumnsValue));
      } else if (columns != newColumnsValue)
      {
        newColumns = new List<ComponentListViewColumns>(columnsForComponents.Count);
        for (var i2 = 0; i2 < i; i2++)
        {
          newColumns.Add(columnsForComponents[i2]);
        }

        newColumns.Add(new ComponentListViewColumns(component, newColumnsValue));
      }
    }

    return newColumns ?? columnsForComponents;
  }

  /// <summary>
  /// Returns the input instance when nothing needs removing, which is the signal the callers
  /// compare against.
  /// </summary>
  private static ListViewColumns EnsureColumnsNormalized(
    ListViewColumns columns,
    HashSet<string> availableColumns,
    bool resetSortByAndGroupBy)
  {
    // VisibleColumns
    List<string> newVisibleColumns = null;
    // Same copy-on-write pattern. Example: for visible [A, X, B] with X unavailable, at i = 1 the
    // list is created as [A] and X is skipped; at i = 2 B is appended, giving [A, B].
    for (var i = 0; i < columns.VisibleColumns.Count; i++)
    {
      var column = columns.VisibleColumns[i];
      if (!availableColumns.Contains(column))
      {
        if (newVisibleColumns == null)
        {
          newVisibleColumns = new List<string>(columns.VisibleColumns.Count);
          for (var i2 = 0; i2 < i; i2++)
          {
            newVisibleColumns.Add(columns.VisibleColumns[i2]);
          }
        }

        // else skip column
      } else
      {
        newVisibleColumns?.Add(column);
      }
    }

    // SortBy
    var resetSortBy = false;
    // A null SortBy needs no reset; otherwise it is cleared when forced or when its column is no
    // longer available.
    if (columns.SortBy != null
      && (resetSortByAndGroupBy || !availableColumns.Contains(columns.SortBy.Column)))
    {
      resetSortBy = true;
    }

    // GroupBy
    var resetGroupBy = false;
    // Group-by follows the same rule as sort, checked independently, so either can be cleared
    // alone.
    if (columns.GroupBy != null
      && (resetSortByAndGroupBy || !availableColumns.Contains(columns.GroupBy.Column)))
    {
      resetGroupBy = true;
    }

    // No removed column and no reset means the original object is returned, so callers keep their
    // existing references.
    if (newVisibleColumns == null
      && !resetSortBy
      && !resetGroupBy)
    {
      return columns;
    }

    // When only sort or group-by changed, the visible columns are copied unchanged into the new
    // instance.
    return new ListViewColumns(
      newVisibleColumns != null ? newVisibleColumns.ToArray() : columns.VisibleColumns.ToArray(),
     resetSortBy ? null : columns.SortBy, 
      resetGroupBy ? null : columns.GroupBy);
  }

  private static void EnsureColumnsNormalized(
    IList<WebUIAction> actions,
    HashSet<string> availableColumns)
  {
    foreach (var action in actions)
    {
      EnsureColumnsNormalized(action, availableColumns);
    }
  }

  /// <summary>
  /// Dispatches on the action's runtime type; each handled branch returns, so an action is
  /// processed only by the first branch it matches, and types outside these checks are left
  /// untouched.
  /// </summary>
  private static void EnsureColumnsNormalized(WebUIAction action, HashSet<string> availableColumns)
  {
    if (action is ManageGroupMembersAction manageGroupMembersAction)
    {
      EnsureColumnsNormalized(manageGroupMembersAction.TargetGroupSelection, availableColumns);
      EnsureColumnsNormalized(manageGroupMembersAction.ManageMembersSettings, availableColumns);
      return;
    }

    if (action is TargetContainerFormAction targetContainerFormAction)
    {
      EnsureColumnsNormalized(targetContainerFormAction.TargetContainerSelection, availableColumns);
      if (targetContainerFormAction.FormCustomization.CustomizedView != null)
      {
        EnsureColumnsNormalized(targetContainerFormAction.FormCustomization.CustomizedView, availableColumns);
      }

      return;
    }

    if (action is TargetObjectAction targetObjectAction)
    {
      EnsureColumnsNormalized(targetObjectAction.TargetObjectSelection, availableColumns);
      // The object selection is normalized first for every target-object action, then the
      // subtype-specific view or container selection.
      if (action is ModifyObjectAction modifyObjectAction)
      {
        if (modifyObjectAction.FormCustomization.CustomizedView != null)
        {
          EnsureColumnsNormalized(modifyObjectAction.FormCustomization.CustomizedView, availableColumns);
        }

        return;
      }

      if (action is RestoreObjectAction restoreObjectAction)
      {
        EnsureColumnsNormalized(
          restoreObjectAction.RestoreObjectSettingsCustomization.CustomizedValue.TargetContainerSelection,
          availableColumns);
        return;
      }

      // Container-based object actions normalize their container selection, and the form subtype
      // additionally normalizes its customized view when one is set.
      if (action is TargetObjectContainerAction targetContainerAction)
      {
        EnsureColumnsNormalized(targetContainerAction.TargetContainerSelection, availableColumns);

        if (action is TargetObjectContainerFormAction targetObjectContainerFormAction)
        {
          if (targetObjectContainerFormAction.FormCustomization.CustomizedView != null)
          {
            EnsureColumnsNormalized(
             targetObjectContainerFormAction.FormCustomization.CustomizedView,
              availableColumns);
          }
        }

        return;
      }

      if (action is TargetObjectGroupAction targetObjectGroupAction)
      {
        EnsureColumnsNormalized(targetObjectGroupAction.TargetGroupSelection, availableColumns);
        return;
      }

      // Last branch, so no return is needed; only a customized view is normalized.
      if (action is ViewObjectAction viewObjectAction)
      {
        if (viewObjectAction.ViewCustomization.CustomizedView != null)
        {
          EnsureColumnsNormalized(viewObjectAction.ViewCustomization.CustomizedView, availableColumns);
        }
      }
    }
  }

  /// <summary>
  /// Selection dialogs pass true, so any sort or group-by in them is cleared even if the column is
  /// still available.
  /// </summary>
  private static void EnsureColumnsNormalized(
    TargetContainerSelection targetContainerSelection,
    HashSet<string> availableColumns)
  {
    if (targetContainerSelection.ColumnsCustomization != null)
    {
      EnsureColumnsNormalized(targetContainerSelection.ColumnsCustomization, availableColumns, true);
    }
  }

  private static void EnsureColumnsNormalized(
    TargetObjectSelection targetObjectSelection,
    HashSet<string> availableColumns)
  {
    if (targetObjectSelection.ColumnsCustomization != null)
    {
      EnsureColumnsNormalized(targetObjectSelection.ColumnsCustomization, availableColumns, true);
    }
  }

  private static void EnsureColumnsNormalized(
    TargetGroupSelection targetGroupSelection,
    HashSet<string> availableColumns)
  {
    if (targetGroupSelection.ColumnsCustomization != null)
    {
      EnsureColumnsNormalized(targetGroupSelection.ColumnsCustomization, availableColumns, true);
    }
  }

  private static void EnsureColumnsNormalized(
    DirectoryObjectView objectView,
    HashSet<string> availableColumns)
  {
    // Member and member-of lists and child-object lists keep valid sort and group-by (false), DN
    // property pickers clear them (true), and other section kinds are skipped.
    foreach (var section in objectView.Sections)
    {
      if (section is MemberOfSection memberOfSection)
      {
        EnsureColumnsNormalized(memberOfSection.ManageMemberOfSettings, availableColumns);
      } else if (section is MembersSection membersSection)
      {
        EnsureColumnsNormalized(membersSection.ManageMembersSettings, availableColumns);
      } else if (section is ChildObjectsSection childObjectsSection)
      {
        if (childObjectsSection.ColumnsCustomization != null)
        {
          EnsureColumnsNormalized(childObjectsSection.ColumnsCustomization, availableColumns, false);
        }
      } else if (section is DirectoryPropertiesSection directoryPropertiesSection)
      {
        EnsureColumnsNormalized(directoryPropertiesSection, availableColumns);
      }
    }
  }

  private static void EnsureColumnsNormalized(
    DirectoryPropertiesSection section,
   HashSet<string> availableColumns)
  {
    foreach (var directoryPropertiesSectionItem in section.Items)
    {
      // Only items whose parameters are DN parameters carry a column customization; a null
      // customization is skipped.
      if (directoryPropertiesSectionItem.Parameters is DirectoryPropertiesSectionItemDNParams itemDNParams
        && itemDNParams.ColumnsCustomization != null)
      {
        EnsureColumnsNormalized(itemDNParams.ColumnsCustomization, availableColumns, true);
      }
    }
  }

  private static void EnsureColumnsNormalized(
    ManageGroupMembersSettings settings,
    HashSet<string> availableColumns)
  {
    // A missing customization means there is nothing to normalize for this members list.
    if (settings.ColumnsCustomization != null)
    {
      EnsureColumnsNormalized(settings.ColumnsCustomization, availableColumns, false);
    }
  }

  private static void EnsureColumnsNormalized(
    ManageMemberOfSettings settings,
    HashSet<string> availableColumns)
  {
    if (settings.ColumnsCustomization != null)
    {
      EnsureColumnsNormalized(settings.ColumnsCustomization, availableColumns, false);
    }
  }

  /// <summary>
  /// A null CustomizedValue means nothing is customized and is left as is; otherwise the result is
  /// assigned back, which keeps the same object when nothing changed.
  /// </summary>
  private static void EnsureColumnsNormalized(
    ColumnSettingsCustomization columnsCustomization,
    HashSet<string> availableColumns,
    bool resetSortByAndGroupBy)
  {
    if (columnsCustomization.CustomizedValue != null)
    {
      columnsCustomization.CustomizedValue = EnsureColumnsNormalized(
        columnsCustomization.CustomizedValue,
        availableColumns,
        resetSortByAndGroupBy);
    }
  }
}
