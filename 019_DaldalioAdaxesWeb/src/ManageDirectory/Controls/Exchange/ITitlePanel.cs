using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents web-control, which is a web-panel containing a title and/or a tip and/or
	/// a content area.
	/// </summary>
	public interface ITitlePanel : IPanel
	{
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// Gets or sets the tip that is displayed at the title, like this (?). The tip is shown
		/// when you hover the mouse over it.
		/// </summary>
		string Tip { get; set; }
	}
}
