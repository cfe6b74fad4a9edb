/*
 * Stores one report row: an optional event date, the user's details and an optional enrollment
 * policy, all set once by the internal constructor. The interface getters flatten these into plain
 * values. A missing event date becomes DateTime.MinValue, and a missing policy yields two null
 * strings. UserInfo stays internal so the record collection can group rows by user GUID.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [Serializable]
    public class AdmPasswordSelfServiceReportRecord : IAdmPasswordSelfServiceReportRecord
    {
        /// <summary>
        /// Sentinel that EventDate returns when no date was recorded, so callers can test against
        /// DateTime.MinValue.
        /// </summary>
        private static readonly DateTime minAllowedDateTime = DateTime.MinValue;
        DateTime? eventDate;
        PssReportUserInfo userInfo;
        PssReportPolicyInfo enrollmentPolicyInfo;

        internal AdmPasswordSelfServiceReportRecord(
            DateTime? eventDate,
            PssReportUserInfo userInfo,
            PssReportPolicyInfo enrollmentPolicyInfo)
        {
            this.eventDate = eventDate;
            this.userInfo = userInfo;
            this.enrollmentPolicyInfo = enrollmentPolicyInfo;
        }

        #region IAdmPasswordSelfServiceReportRecord Members

        public DateTime EventDate
        {
            get { return ConvertToDateTime(eventDate); }
        }

        /// <summary>
        /// Requires a non-null user info; each out value is read straight from it, with the flags
        /// already decoded into booleans.
        /// </summary>
        public void GetUserInfo(
            out string pathArg,
            out string displayNameArg,
            out string parentCanonicalNameArg,
            out bool enabledArg,
            out bool enrolledArg,
            out bool expiredArg)
        {
            pathArg = userInfo.Path;
            displayNameArg = userInfo.DisplayName;
            parentCanonicalNameArg = userInfo.ParentCanonicalName;
            enabledArg = userInfo.Enabled;
            enrolledArg = userInfo.Enrolled;
            expiredArg = userInfo.Expired;
        }

        /// <summary>
        /// A record without an enrollment policy is valid; both outputs are then null rather than
        /// empty strings.
        /// </summary>
        public void GetEnrollmentPolicyInfo(out string policyPathArg, out string policyNameArg)
        {
            if (enrollmentPolicyInfo != null)
            {
                policyPathArg = enrollmentPolicyInfo.Path;
                policyNameArg = enrollmentPolicyInfo.Name;
            }
            else
            {
                policyPathArg = null;
                policyNameArg = null;
            }
        }
        #endregion

        /// <summary>
        /// Example: null gives DateTime.MinValue, while a present value is returned unchanged.
        /// </summary>
        protected static DateTime ConvertToDateTime(DateTime? value)
        {
            return value.HasValue ? value.Value : minAllowedDateTime;
        }

        internal PssReportUserInfo UserInfo
        {
            get { return userInfo; }
        }
    }
}
