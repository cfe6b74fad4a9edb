namespace Daldalio.Adaxes.Web.App.Directory
{
using Common.Core.ListView;
using Common.Directory;
using System.Globalization;

using Adsi;
using ActiveDs = Daldalio.Adaxes.Interop.Adsi;

/// <summary>
/// Provides an Adaxes-specific wrapper for the IAdmBusinessUnit COM API object.
/// </summary>
public class AdmBusinessUnitWrapper : Common.Directory.AdmTopWrapper, IAdmBusinessUnitWrapper
{
    public AdmBusinessUnitWrapper(ActiveDs.IAdmTop admTop, AdmTopWrapperContext context)
        : base(admTop, context)
    {
    }

    /// <summary>
    /// Gets the information about related Active Directory attributes and OUs (columns of list view).
    /// </summary>
    /// <returns>If success - related Active Directory attributes and OUs.</returns>
    public BusinessUnitColumns GetColumns()
    {
        this.Context.Logger.Trace("Enter {0}", "IAdmBusinessUnit3.GetColumnSettings");

        ActiveDs.Utils.IAdmColumnSettings columnSettings;
        try
        {
            columnSettings = ((ActiveDs.BusinessUnits.IAdmBusinessUnit3)this.AdmTop).GetColumnSettings();

            this.Context.Logger.Trace("Exit {0}", "IAdmBusinessUnit3.GetColumnSettings");
        }
        catch(System.Exception ex)
        {
            this.Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmBusinessUnit3.GetColumnSettings", ex);

            throw this.Context.AdsiConvert.NormalizeException(ex);
        }

        // No configured columns gives null, so the caller falls back to its own defaults.
        if (columnSettings.Columns == null || columnSettings.Columns.Length == 0)
        {
            return null;
        }

        ListViewSortParams sortBy = null;
        // Sorting is applied only when it is enabled and a sort property is named; otherwise it
        // stays null.
        if (columnSettings.EnableSorting && !string.IsNullOrEmpty(columnSettings.SortBy))
        {
            sortBy = new ListViewSortParams(columnSettings.SortBy,
                columnSettings.SortDescending 
                    ? ListViewSortDirection.Descending 
                    : ListViewSortDirection.Ascending);
        }

        ListViewGroupParams groupBy = null;
        if (columnSettings.EnableGrouping && !string.IsNullOrEmpty(columnSettings.GroupBy))
        {
            groupBy = new ListViewGroupParams(columnSettings.GroupBy, null);
        }

        // The tag hash is derived from uSNChanged, so it changes whenever the business unit object
        // changes. For example a value of 12345 gives "12345". A missing value gives the empty
        // string.
        var uSNChangedPropertyValues = (object[])this.GetPropertyValues("uSNChanged", false);
        var tagHash = uSNChangedPropertyValues == null || uSNChangedPropertyValues.Length == 0
            ? string.Empty
            : AdsLargeInteger.ToInt64((Interop.Adsi.DataTypes.IADsLargeInteger)uSNChangedPropertyValues[0])
                .ToString(CultureInfo.InvariantCulture);

        return new BusinessUnitColumns(columnSettings.Columns, sortBy, groupBy, tagHash);
    }
}

/// <summary>
/// Provides a set of settings related to the attribute columns in business unit.
/// </summary>
public class BusinessUnitColumns : ListViewColumns
{
    private string tagHash;

    /// <summary>
    /// Initializes a new instance of the BusinessUnitColumns class.
    /// </summary>
    /// <param name="visibleColumns">Names of the columns (active directory attributes) which will be displayed.</param>
    /// <param name="sortBy">Sorting options. Null if sorting is disabled.</param>
    /// <param name="groupBy">Grouping options. Null if grouping is disabled.</param>
    /// <param name="tagHash">Container's tag hash.</param>
    public BusinessUnitColumns(string[] visibleColumns, ListViewSortParams sortBy, ListViewGroupParams groupBy, string tagHash)
        : base(visibleColumns, sortBy, groupBy)
    {
        this.tagHash = tagHash;
    }

    /// <summary>
    /// Gets container's tag hash.
    /// </summary>
    public string TagHash
    {
        get
        {
            return this.tagHash;
        }
    }
}
}
