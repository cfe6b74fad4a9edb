using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a panel which can have a validation error message inside
	/// </summary>
	public interface IErrorablePanel : IPanel
	{
		/// <summary>
		/// Gets or sets an error message inside the panel.
		/// </summary>
		string ErrorMessage { get; set; }
	}
}
