/*
 * Holds two PssUserEnrollmentParams values, one under the effective policy and one under the
 * enrollment policy. Both are fixed at construction and exposed read-only. Neither argument is
 * checked, so either property may return null.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public class PssUserStatus
    {
        private readonly PssUserEnrollmentParams effectivePolicyParams;
        private readonly PssUserEnrollmentParams enrollmentPolicyParams;

        public PssUserStatus(PssUserEnrollmentParams effectivePolicyParams, PssUserEnrollmentParams enrollmentPolicyParams)
        {
            this.effectivePolicyParams = effectivePolicyParams;
            this.enrollmentPolicyParams = enrollmentPolicyParams;
        }

        public PssUserEnrollmentParams EffectivePolicyParams
        {
            get { return this.effectivePolicyParams; }
        }

        public PssUserEnrollmentParams EnrollmentPolicyParams
        {
            get { return this.enrollmentPolicyParams; }
        }
    }
}
