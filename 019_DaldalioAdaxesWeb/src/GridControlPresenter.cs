using System.Collections.Generic;

using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.Configuration;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// A presenter of grid control.
	/// </summary>
	/// <typeparam name="T">A type of a view which this presenter works with.</typeparam>
    public class GridControlPresenter<T> : PresenterBase<T> where T : IGridControl
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="GridControlPresenter&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
		public GridControlPresenter(T view)
            : base(view)
		{
		}

        /// <summary>
        /// Initializes a grid on which a presenter is working.
        /// </summary>
		public override void Load()
		{
			base.Load();

            // Saved settings are applied only on first load, so changes the user makes during
            // postbacks aren't overwritten.
            if (!View.IsPostBack)
            {
                if (View.PersistVisibleColumns)
                {
                    ICollection<string> visibleColumns;

                    if (View.ExecutionContext.CurrentUser.UISettings.TryGetGridVisibleColumns(View.ParentViewName, out visibleColumns))
                    {
                        View.SetVisibleColumns(visibleColumns);
                    }
                }

                if (View.ForPrintView)
                {
                    // The print view always uses the configured print page size and ignores the
                    // user's own setting.
                    View.PageSize = WebConfig.Current.GridPageSizePrintView;
                }
                else
                {
                    // A page size of 0 means the user has none saved, so the configured default
                    // applies.
                    if (View.ExecutionContext.CurrentUser.UISettings.PageSize != 0)
                    {
                        View.PageSize = View.ExecutionContext.CurrentUser.UISettings.PageSize;
                    }
                    else
                    {
                        View.PageSize = WebConfig.Current.GridPageSize;
                    }
                }
            }
		}

        /// <summary>
        /// Saves information about visible columns
        /// </summary>
        public virtual void ChangeVisibleColumns()
        {
            if (View.PersistVisibleColumns)
            {
                View.ExecutionContext.CurrentUser.UISettings.SetGridVisibleColumns(View.ParentViewName, View.GetVisibleColumns());
                OperationResult operationResult = View.ExecutionContext.CurrentUser.SaveCurrentUserUISettings();
                // The new columns are already set on the view; a save failure is only reported.
                if (operationResult.ResultType != OperationResultType.Success)
                {
                    View.DisplayResult(operationResult);
                }
            }
        }

	}
}
