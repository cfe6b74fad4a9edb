using System;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Controls
{
  /// <summary>
  /// A panel without ID.
  /// </summary>
  public class PanelWithoutID : Panel
  {
    /// <exclude />
    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      // The ID is cleared after the base pre-render, so that step still sees the ID; the rendered
      // element then has no id attribute.
      this.ID = null;
    }
  }
}
