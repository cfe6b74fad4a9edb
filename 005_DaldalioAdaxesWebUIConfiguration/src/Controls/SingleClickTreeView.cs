/*
 * Tree view that ignores left double-clicks on a node's state image and selects the node under the
 * cursor when the right button goes down.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	internal class SingleClickTreeView : TreeView
	{
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int WM_RBUTTONDOWN = 0x0204;

		protected override void WndProc(ref Message m)
		{
			if (WM_LBUTTONDBLCLK == m.Msg)
			{
				// Point(int) unpacks LParam: the low word is x and the high word is y, in client
				// coordinates.
				TreeViewHitTestInfo hitTestInfo = HitTest(new Point((int)m.LParam));

				if (hitTestInfo != null && hitTestInfo.Location == TreeViewHitTestLocations.StateImage)
				{
					m.Result = IntPtr.Zero;
					return;
				}
			}
			else
			if (WM_RBUTTONDOWN == m.Msg)
			{
				TreeViewHitTestInfo hitTestInfo = HitTest(new Point((int)m.LParam));

				if (hitTestInfo != null)
				{
					//select the node
					SelectedNode = hitTestInfo.Node;
				}
			}

			base.WndProc(ref m);
		}
	}
}
