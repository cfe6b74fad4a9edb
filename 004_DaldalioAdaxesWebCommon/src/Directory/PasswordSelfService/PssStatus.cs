namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Represents password self-service status for user.
    /// </summary>
    public class PssStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PssStatus"/> class.
        /// </summary>
        /// <param name="isEnrolled">A value indicating whethe r the password self-service enrollment is done.</param>
        /// <param name="effectivePolicyParameters">Effective policy parameters</param>
        /// <param name="enrollmentPolicyParameters">for which user already enrolled policy parameters</param>
        public PssStatus(
            bool isEnrolled,
            PssEnrollmentParameters effectivePolicyParameters,
            PssEnrollmentParameters enrollmentPolicyParameters)
        {
            // No argument is checked; both parameter objects may be null, for example when the
            // user has not enrolled.
            IsEnrolled = isEnrolled;
            // These are the parameters of the policy that applies now.
            EffectivePolicyParameters = effectivePolicyParameters;
            // These are the parameters of the policy the user enrolled under; they may differ from
            // the effective ones.
            EnrollmentPolicyParameters = enrollmentPolicyParameters;
        }

        /// <summary>
        /// Gets or sets a value indicating whethe r the password self-service enrollment is done.
        /// </summary>
        public bool IsEnrolled { get; set; }

        /// <summary>
        /// Gets or sets effective policy parameters
        /// </summary>
        public PssEnrollmentParameters EffectivePolicyParameters { get; set; }

        /// <summary>
        /// Gets or sets the policy parameters for which user already enrolled
        /// </summary>
        public PssEnrollmentParameters EnrollmentPolicyParameters { get; set; }
    }
}
