/*
 * Immutable subject and text of a mail notification, set once in the constructor and serving as
 * base for enrollment invitations.
 */
namespace Daldalio.Adaxes.PasswordSelfService
{
    class MailNotificationInfo
    {
        readonly string subject;
        readonly string text;


        public MailNotificationInfo(string subject, string text)
        {
            this.subject = subject;
            this.text = text;
        }

        public string Subject
        {
            get { return subject; }
        }

        public string Text
        {
            get { return text; }
        }
    }
}
