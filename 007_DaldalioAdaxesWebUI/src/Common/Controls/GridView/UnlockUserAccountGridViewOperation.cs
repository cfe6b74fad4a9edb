/*
 * Link-style grid operation that unlocks the selected user accounts. AdjustUI hides it unless user
 * or inetOrgPerson rows were fetched and the lockoutTime property can be modified.
 */
using System;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
  public class UnlockUserAccountGridViewOperation : LinkGridViewOperation
  {
    protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
    {
      return new UnlockUserOperationExecutor();
    }

    protected override void AdjustUI(GridViewOperationAdjustUIContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      base.AdjustUI(context);

      if (!context.IsAnyObjectOfTypeFetched(ParentGridView, new string[] { "user", "inetOrgPerson" }))
      {
        Visible = false;
      }
      else if (!context.CanPropertyBeModified("lockoutTime"))
      {
        Visible = false;
      }
    }
  }
}
