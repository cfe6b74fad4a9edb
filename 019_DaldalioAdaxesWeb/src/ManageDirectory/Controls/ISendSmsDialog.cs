using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Aggregates <see cref="ISmsTextEditor" /> and <see cref="IDialog" />
	/// functionality.
	/// </summary>
	public interface ISendSmsDialog : IDialog
	{
		/// <summary>
		/// <see cref="ISmsTextEditor" /> object for the dialog.
		/// </summary>
		ISmsTextEditor TextEditor { get; }
	}
}
