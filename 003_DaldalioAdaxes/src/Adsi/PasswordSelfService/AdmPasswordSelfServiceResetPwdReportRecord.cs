/*
 * Records one self-service password reset event: it extends the host report record with a success
 * flag that is set once in the internal constructor and read through the interface property.
 */
namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System;

    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

    /// <summary>
    /// Reset event record: adds whether the reset succeeded to the user, policy and host details.
    /// </summary>
    [Serializable]
    public class AdmPasswordSelfServiceResetPwdReportRecord : AdmPasswordSelfServiceHostReportRecord,
        IAdmPasswordSelfServiceResetPwdReportRecord
    {
        /// <summary>
        /// Nothing but the constructor assigns this field, so the outcome stays fixed for the
        /// record's lifetime, including after serialization.
        /// </summary>
        private bool isSuccessfull;

        internal AdmPasswordSelfServiceResetPwdReportRecord(
            DateTime eventDate,
            PssReportUserInfo userInfo,
            PssReportPolicyInfo enrollmentPolicyInfo,
            PssReportHostInfo hostInfo,
            bool isSuccessfull)
            : base(eventDate, userInfo, enrollmentPolicyInfo, hostInfo)
        {
            this.isSuccessfull = isSuccessfull;
        }

        #region IAdmPasswordSelfServiceResetPwdReportRecord Members

        public bool IsSuccessfull
        {
            get { return isSuccessfull; }
        }

        #endregion
    }
}
