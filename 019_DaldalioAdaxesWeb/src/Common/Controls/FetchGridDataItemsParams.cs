/*
 * Bundles the inputs of a grid data fetch: optional paging, the field names to load, and the sort
 * expression and direction, all set at construction. Paging and two flags (cancel if an operation
 * is left, fetch only selected items) stay settable.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public sealed class FetchGridDataItemsParams
	{
		private bool cancelIfOperationLeft;
		private FetchGridDataItemsPagingInfo pagingInfo;
		private readonly ICollection<string> requiredFieldNames;
		private readonly string sortExpression;
		private readonly SortDirection sortDirection;
		private bool fetchOnlySelectedItems;

		/// <summary>
		/// Builds the parameters with no paging info.
		/// </summary>
		public FetchGridDataItemsParams(ICollection<string> requiredFieldNames, string sortExpression, SortDirection sortDirection)
			: this(null, requiredFieldNames, sortExpression, sortDirection)
		{
		}

		public FetchGridDataItemsParams(
			FetchGridDataItemsPagingInfo pagingInfo, ICollection<string> requiredFieldNames, string sortExpression, SortDirection sortDirection)
		{
			this.pagingInfo = pagingInfo;
			// The caller's collection reference is stored as given.
			this.requiredFieldNames = requiredFieldNames;
			this.sortExpression = sortExpression;
			this.sortDirection = sortDirection;
		}

		public bool CancelIfOperationLeft
		{
			get { return cancelIfOperationLeft; }
			set { cancelIfOperationLeft = value; }
		}

		public bool FetchOnlySelectedItems
		{
			get { return fetchOnlySelectedItems; }
			set { fetchOnlySelectedItems = value; }
		}

		public FetchGridDataItemsPagingInfo PagingInfo
		{
			get { return pagingInfo; }
			set { pagingInfo = value; }
		}

		public ICollection<string> RequiredFieldNames
		{
			get { return requiredFieldNames; }
		}

		public string SortExpression
		{
			get { return sortExpression; }
		}

		public SortDirection SortDirection
		{
			get { return sortDirection; }
		}
	}
}
