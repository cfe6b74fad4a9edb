using System.Windows.Forms;
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	/// <summary>
	/// Helper class for showing tool tips that look like balloons.
	/// </summary>
	public static class BalloonHelper
	{
		/// <summary>
		/// Tool tip itself
		/// </summary>
		private static ToolTip toolTip;

		/// <summary>
		/// Shows the balloon.
		/// </summary>
		/// <param name="parent">The parent control.</param>
		/// <param name="icon">The icon.</param>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		public static void ShowBalloon(Control parent, ToolTipIcon icon, string title, string message)
		{
			// Each call creates a new ToolTip, and the field keeps only the latest one.
			toolTip = new ToolTip();
			// Focus moves to the control before the balloon appears.
			parent.Focus();
			toolTip.ToolTipTitle = title;
			toolTip.ToolTipIcon = icon;
			toolTip.IsBalloon = true;
			// if already shown, we need re-show the tool tip to force appearance over the parent control
			toolTip.Active = false;
			toolTip.Show(message, parent);
			// The second Show puts the balloon 3 px from the left at half the parent's height and
			// hides it after 3000 ms.
			toolTip.Active = true;
			// show again at specified position
			toolTip.Show(message, parent, 3, parent.Height / 2, 3000);
		}
	}
}
