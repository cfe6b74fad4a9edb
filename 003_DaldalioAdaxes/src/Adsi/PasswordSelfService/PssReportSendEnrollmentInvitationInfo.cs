/*
 * Records the outcome of sending one enrollment invitation. The date constructor marks success and
 * leaves the message null, while the message constructor marks failure and leaves the date null.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [Serializable]
    class PssReportSendEnrollmentInvitationInfo
    {
        private DateTime? successSendDate;
        private string errorMessage;

        public PssReportSendEnrollmentInvitationInfo(DateTime successSendDate)
        {
            this.successSendDate = successSendDate;
        }

        public PssReportSendEnrollmentInvitationInfo(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        /// <summary>
        /// HasValue distinguishes a successful send from a failed one.
        /// </summary>
        public DateTime? SuccessSendDate
        {
            get { return successSendDate; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }

    }
}
