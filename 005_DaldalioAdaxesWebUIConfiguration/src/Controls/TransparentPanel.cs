using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// A panel with a transparent background.
	/// </summary>
	internal class TransparentPanel : Panel
	{
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x00000020; // WS_EX_TRANSPARENT
				return cp;
			}
		}

		/// <summary>
		/// The background is left unpainted so that, together with WS_EX_TRANSPARENT, whatever lies
		/// beneath shows through.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
