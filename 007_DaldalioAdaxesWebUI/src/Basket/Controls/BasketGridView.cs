/*
 * Basket grid that searches every domain over the whole subtree with no base object path, and
 * swaps in basket behaviour: its own presenter, a remove-from-basket operation appended after the
 * inherited operations, no add-to-basket operation, and a basket-specific delete when the
 * operation named "delete" is requested.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Basket.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Basket.Controls
{
    public class BasketGridView : DirectoryGridViewBase, ISearchDirectoryInfo
	{
		#region ISearchDirectoryInfo implementation

		bool ISearchDirectoryInfo.SearchInAllDomains
		{
			get { return true; }
		}

		string ISearchDirectoryInfo.BaseObjectPath
		{
			get { return null; }
		}

		ADS_SCOPEENUM ISearchDirectoryInfo.Scope
		{
			get { return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE; }
		}

		#endregion

		protected override GridViewPresenter CreatePresenter()
		{
			return new BasketGridViewPresenter(this);
		}

		protected override GridViewSelectedRowOperationCollection CreateSelectedRowOperations()
		{
			GridViewSelectedRowOperationCollection operations = base.CreateSelectedRowOperations();
			RemoveFromBasketOperation op = new RemoveFromBasketOperation();
			op.Title = CommonStrings.RemoveFromBasket;
			operations.Add(op);
			return operations;
		}

		protected override bool IncludeAddToBasketOperation
		{
			get
			{
				return false;
			}
		}

		protected override IGridViewSelectedRowOperation CreateSelectedRowOperation(string operationName)
		{
			// Ordinal comparison, so only the exact lowercase name "delete" maps to the basket
			// delete; "Delete" or any other name falls through to the base implementation.
			if (StringComparer.Ordinal.Equals("delete", operationName))
			{
				return new DeleteBasketObjectOperation();
			}

			return base.CreateSelectedRowOperation(operationName);
		}
	}
}
