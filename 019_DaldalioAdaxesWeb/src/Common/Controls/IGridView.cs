using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Represents grid view.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IGridView : IView
	{
        /// <summary>
        /// Indicates if the paging mode is allowed.
        /// </summary>
        bool AllowPaging { get; }
        /// <summary>
        /// Gets the columns of the grid view.
        /// </summary>
        ICollection<IGridViewColumn> Columns { get; }
        /// <summary>
        /// Gets the panel to display when grid view rows are present.
        /// </summary>
        IGridViewContentPanel ContentPanel { get; }
        /// <summary>
        /// Gets the collection of names of fields that are required by the <see cref="Columns"/>.
        /// </summary>
        ICollection<string> ExtraRequiredFieldNames { get; }
        /// <summary>
        /// True when the grid view must be refreshed by calling Update.
        /// </summary>
        bool MustBeUpdated { get; }
        /// <summary>
        /// Gets or sets the portion of pages that must be displayed.
        /// </summary>
        PageRange PagesToDisplay { get; set; }
        /// <summary>
        /// Represents the number of rows to be displayed on a single grid view page.
        /// </summary>
        int PageSize { get; set; }
        /// <summary>
        /// Gets the name of the view that made the grid view to be displayed.
        /// </summary>
        string ParentViewName { get; }
        /// <summary>
        /// Tells whether the grid keeps its data between requests.
        /// </summary>
        bool PersistData { get; }
        /// <summary>
        /// Gets the panel to display when time-consuming operation is in progress.
        /// </summary>
        IGridViewPendingPanel PendingPanel { get; }
        /// <summary>
        /// Gets or sets the identifier of the operation that was not completed the last time when grid view is executed.
        /// </summary>
        int PendingOperationId { get; set; }
        /// <summary>
        /// Gets collection of batch operations to be executed by the grid view rows. These operations can be performed to rows with selected checkboxes.
        /// </summary>
        ICollection<IGridViewSelectedRowOperation> SelectedRowOperations { get; }
        /// <summary>
        /// Largest number of rows the search may return.
        /// </summary>
        int SizeLimit { get; set; }
        /// <summary>
        /// Gets or sets the sort options that defines how grid view rows should be sorted.
        /// </summary>
        GridSortOptions SortingOptions { get; set; }
        /// <summary>
        /// Gets the value that indicates if the data displayed in the grid view rows is outdated. That means that it is necessary to perform searching the data again.
        /// </summary>
        bool WereParametersChanged { get; }
        
        /// <summary>
        /// Reloads the rows and refreshes the panels.
        /// </summary>
        void Update();
	}	
}
