/*
 * View contract for a mail form: it supplies recipients, subject and body text, and can return to
 * the original page.
 */
namespace Daldalio.Adaxes.Web.Mail
{
	public interface ISendMailPageView : IViewBase
	{
		string To { get; }
		string CC { get; }
		string Bcc { get; }
		string Subject { get; }
		string Text { get; }

		void DisplayOriginalPage();
	}
}
