/*
 * Declares the base report record that the enrollment and host report records extend. It holds the
 * event date, user details returned through six out parameters, and the enrollment policy's path
 * and name.
 */
using System;
using System.Runtime;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("95C9054E-A144-494E-AC4A-3B3790CD2CA1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceReportRecord
  {
    DateTime EventDate { get; }

    void GetUserInfo(
    out string pathArg,
    out string displayNameArg,
    out string parentCanonicalNameArg,
    out bool enabledArg,
    out bool enrolledArg,
    out bool expiredArg
    );

    void GetEnrollmentPolicyInfo(
    out string policyPathArg,
    out string policyNameArg
    );
  }
}
