/*
 * Holds the subject and body text of a mail message; both strings are stored as given, including
 * null.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class SendMailModel
	{
		private string subject;
		private string text;

		public SendMailModel(string subject, string text)
		{
			this.subject = subject;
			this.text = text;
		}

		public string Subject { get { return subject; } }
		public string Text { get { return text; } }
	}
}
