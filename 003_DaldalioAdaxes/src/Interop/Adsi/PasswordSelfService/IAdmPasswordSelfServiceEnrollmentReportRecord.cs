/*
 * Defines the COM-visible record for enrollment reports. It extends the base report record with
 * the result of sending the invitation and the user's effective policy, both returned through out
 * parameters.
 */
using System;
using System.Runtime;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("168E24BE-BBA5-4535-8A54-17F9F1E4D4B1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceEnrollmentReportRecord : IAdmPasswordSelfServiceReportRecord
  {
    void GetSendInvitationInfo(
  out DateTime successSendDateArg,
  out string errorMessageArg
  );
    void GetEffectivePolicyInfo(
  out string policyPathArg,
  out string policyNameArg
  );
  }
}
