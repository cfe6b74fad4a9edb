using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Mail.UserControls
{
	/// <summary>
	/// Represents a view for a custom <see cref="Pages.SendMailPage" />
	/// control.
	/// </summary>
	public interface ISendMailPageView : IView , IControl
	{
		/// <summary>
		/// Gets or sets the recipient of the message.
		/// </summary>
		string To { get; set; }

		/// <summary>
		/// Gets the Carbon Copy recipient of the message.
		/// </summary>
		string CC { get; }

		/// <summary>
		/// Gets the Blind Carbon Copy recipient of the message.
		/// </summary>
		string Bcc { get; }

		/// <summary>
		/// Gets the message subject.
		/// </summary>
		string Subject { get; }

		/// <summary>
		/// Gets the message text.
		/// </summary>
		string Text { get; }

		/// <summary>
		/// Gets or sets the url to redirect to if the Cancel button was pressed.
		/// </summary>
		string CancelButtonUrl { get; set; }
	}
}
