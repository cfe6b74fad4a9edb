/*
 * Defines the generic grid contract: columns and extra field names, paging, page size, size limit
 * and sort settings, the content and pending child panels, the operations on selected rows, and an
 * Update call. The read-only flags MustBeUpdated and WereParametersChanged sit beside Update.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Configuration;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridView

	/// <summary>
	/// Callers linking to this interface and types implementing it must hold at least Minimal
	/// ASP.NET hosting permission.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IGridView : IView
	{
		bool AllowPaging { get; }
		ICollection<IGridViewColumn> Columns { get; }
        IGridViewContentPanel ContentPanel { get; }
		ICollection<string> ExtraRequiredFieldNames { get; }
		bool MustBeUpdated { get; }
		PageRange PagesToDisplay { get; set; }

		int PageSize { get; set; }
		bool PersistData { get; }
		IGridViewPendingPanel PendingPanel { get; }
		int PendingOperationId { get; set; }
		ICollection<IGridViewSelectedRowOperation> SelectedRowOperations { get; }
		int SizeLimit { get; set; }
		GridViewSortOptions SortingOptions { get; set; }
		bool WereParametersChanged { get; }
        /// <summary>
        /// As a HashSet, it holds each fetched object type name at most once.
        /// </summary>
        System.Collections.Generic.HashSet<string> FetchedObjectTypes { get; }

        bool DisplaySelectedRowOperations { get; set; }

		void Update();
	}

	#endregion
}
