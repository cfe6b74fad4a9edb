/*
 * Declares the per-user password self-service operations exposed over COM: reading enrollment
 * state and policy DNs, fetching enrollment parameters for a policy type, enrolling, disenrolling
 * and unblocking. The second interface inherits all of these and adds sending a verification code
 * by SMS or email, plus the code length.
 */
using System;
using System.Runtime;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [Guid("A4A5C134-6AE8-4D92-91EC-893B42E7A9B4")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceOps
  {
    bool IsEnrolled { get; }
    string EffectivePolicyDN { get; }
    string EnrollmentPolicyDN { get; }
    void PingPasswordSelfServiceOps();
    /// <summary>
    /// The enum argument selects which policy type's parameters come back.
    /// </summary>
    IAdmPasswordSelfServiceEnrollmentParameters GetEnrollmentParameters(
      ADM_PSSPOLICYTYPE_ENUM policyTypeArg);
    void EnrollUser(IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfoArg);
    void DisenrollUser();
    void UnblockUser();
  }

    public interface IAdmPasswordSelfServiceOps2 : IAdmPasswordSelfServiceOps
    {
        /// <summary>
        /// Returns verification code length
        /// </summary>
        int VerificationCodeLength { get; }

        string SendVerificationCodeViaSms(string mobileNumberArg);

        string SendVerificationCodeViaEmail(string emailArg);

        void PingIAdmPasswordSelfServiceOps2();
    }
}
