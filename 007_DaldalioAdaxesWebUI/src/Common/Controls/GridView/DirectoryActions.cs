/*
 * Two grid row operations, one disabling and one enabling accounts, each supply their own executor
 * and hide their link unless the grid fetched at least one user, inetOrgPerson or computer object
 * and the userAccountControl property can be modified. Both run the base AdjustUI first, and the
 * checks after it can only set Visible to false, never back to true.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Control = System.Web.UI.Control;
using ControlCollection = System.Web.UI.ControlCollection;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	public class DisableUserAccountGridViewOperation : LinkGridViewOperation
	{
		/// <summary>
		/// Only the executor differs between this class and the enabling one; their visibility
		/// rules match.
		/// </summary>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new DisableUserOperationExecutor();
		}

		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			base.AdjustUI(context);

		    // Object classes whose account state can be changed; if none of these were fetched,
		    // the method returns without checking userAccountControl.
		    var classes = new[] { "user", "inetOrgPerson", "computer" };
			if (!context.IsAnyObjectOfTypeFetched(ParentGridView, classes))
			{
				this.Visible = false;
				return;
			}

			// Both operations act on userAccountControl, so the link is hidden when that property
			// cannot be modified.
			if (!context.CanPropertyBeModified("userAccountControl"))
				this.Visible = false;
		}
	}

    public class EnableUserAccountGridViewOperation : LinkGridViewOperation
    {
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new EnableUserOperationExecutor();
		}

		protected override void AdjustUI(GridViewOperationAdjustUIContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			base.AdjustUI(context);

		    // Same class list and order of checks as the disabling operation above.
		    var classes = new[] { "user", "inetOrgPerson", "computer" };
            if (!context.IsAnyObjectOfTypeFetched(ParentGridView, classes))
			{
				this.Visible = false;
				return;
			}

			if (!context.CanPropertyBeModified("userAccountControl"))
				this.Visible = false;
		}
    }
}
