namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// Represents the status of a user.
    /// </summary>
    public class PssUserStatus
    {
        PssUserEnrollmentParams effectivePolicyParams;
        PssUserEnrollmentParams enrollmentPolicyParams;


        /// <summary>
        /// Initializes a new instance of the <see cref="PssUserStatus"/> class.
        /// </summary>
        /// <param name="effectivePolicyParams">
        /// The effective policy params.
        /// </param>
        /// <param name="enrollmentPolicyParams">
        /// The enrollment policy params.
        /// </param>
        public PssUserStatus(
            PssUserEnrollmentParams effectivePolicyParams,
            PssUserEnrollmentParams enrollmentPolicyParams)
        {
            // Both parameter sets are stored as given and either may be null; the two may also
            // reference the same instance.
            this.effectivePolicyParams = effectivePolicyParams;
            this.enrollmentPolicyParams = enrollmentPolicyParams;
        }


        /// <summary>
        /// Gets a user's effective PSS enrollment policy parameters.
        /// </summary>
        public PssUserEnrollmentParams EffectivePolicyParams
        {
            get { return this.effectivePolicyParams; }
        }

        /// <summary>
        /// Gets a user's PSS enrollment policy parameters.
        /// </summary>
        public PssUserEnrollmentParams EnrollmentPolicyParams
        {
            get { return this.enrollmentPolicyParams; }
        }
    }
}
