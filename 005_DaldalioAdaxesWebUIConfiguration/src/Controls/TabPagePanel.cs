using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// A panel that acts like a tab in a TabControl.
	/// </summary>
	internal class TabPagePanel : Panel
	{
		/// <summary>
		/// Overrides the default OnPaintBackground method to provide a themed look for the panel.
		/// </summary>
		/// <param name="e"> A PaintEventArgs that contains the event data.</param>
		[System.Diagnostics.DebuggerStepThrough]
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (e == null)
				throw new System.ArgumentNullException("e");

			// Draws a themed tab-page background when visual styles are active. Otherwise it
			// paints the default background with a raised border so the panel still looks like a
			// tab page.
			if (TabRenderer.IsSupported && Application.RenderWithVisualStyles)
			{
				TabRenderer.DrawTabPage(e.Graphics, this.ClientRectangle);
			}
			else
			{
				base.OnPaintBackground(e);
				ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, Border3DStyle.Raised);
			}
		}
	}
}
