namespace Daldalio.Adaxes.Web.Common.AccessControl
{
  using Adsi;
  using Interop.Adsi;
  using System.Security.Principal;
  using Daldalio.Adaxes.Web.Core.AccessControl;

  public interface IUserPrincipal : IPrincipal
  {
    /// <summary>
    /// Gets Active Directory account info of the authenticated user.
    /// </summary>
    AuthenticatedUserAccountInfo AccountInfo { get; }

    IAdmLogonSession LogonSession { get; }

    /// <summary>
    /// When null, actions that need signing are refused.
    /// </summary>
    RsaPublicKey RequestSignatureVerificationKey { get; }

    bool IsInGroup(Sid sid);
  }
}
