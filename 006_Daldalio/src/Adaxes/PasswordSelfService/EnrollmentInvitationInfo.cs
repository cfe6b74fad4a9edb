/*
 * Mail notification for enrollment invitations that adds the sending frequency to the subject and
 * text held by the base class.
 */
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.PasswordSelfService
{
    class EnrollmentInvitationInfo : MailNotificationInfo
    {
        readonly ADM_ENROLLINVITATIONFREQUENCY_ENUM frequency;

        public EnrollmentInvitationInfo(string subject, string text, ADM_ENROLLINVITATIONFREQUENCY_ENUM frequency)
            : base(subject, text)
        {
            this.frequency = frequency;
        }

        public ADM_ENROLLINVITATIONFREQUENCY_ENUM Frequency
        {
            get { return frequency; }
        }
    }
}
