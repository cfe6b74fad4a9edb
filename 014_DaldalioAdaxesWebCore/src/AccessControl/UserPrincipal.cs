/*
 * ClaimsPrincipal for a signed-in user. It also carries the user's directory account info, logon
 * session, optional authentication ticket id and the public key for checking request signatures.
 * Role and group checks go through the account info, so IsInRole and IsInGroup need a non-null
 * accountInfo.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl
{
  using System.Security.Claims;
  using System.Security.Principal;
  using Adsi;
  using Interop.Adsi;
  using Adaxes.Utils;
  using Daldalio.Adaxes.Web.Core.AccessControl;

  public class UserPrincipal : ClaimsPrincipal, IUserPrincipal
  {
    private AuthenticatedUserAccountInfo accountInfo;
    private IIdentity identity;
    private IAdmLogonSession logonSession;
    private RsaPublicKey requestSignatureVerificationKey;
    private string authTicketId;

    /// <summary>
    /// Variant without a ticket id, so AuthTicketId stays null.
    /// </summary>
    public UserPrincipal(IIdentity identity, AuthenticatedUserAccountInfo accountInfo, IAdmLogonSession logonSession, RsaPublicKey requestSignatureVerificationKey)
      : this(identity, accountInfo, logonSession, null, requestSignatureVerificationKey)
    {
    }

    public UserPrincipal(IIdentity identity, AuthenticatedUserAccountInfo accountInfo, IAdmLogonSession logonSession, string authTicketId, RsaPublicKey requestSignatureVerificationKey)
      : base(identity)
    {
      this.authTicketId = authTicketId;
      this.accountInfo = accountInfo;
      this.identity = identity;
      this.logonSession = logonSession;
      this.requestSignatureVerificationKey = requestSignatureVerificationKey;
    }

    public override bool IsInRole(string role)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(role, "role");

      // After ExceptionHelper checks the role string, it is parsed as a SID rather than looked up
      // as a group name.
      var roleSid = new Sid(role);
      return IsInGroup(roleSid);
    }

    /// <summary>
    /// Gets the identity of the current principal.
    /// </summary>
    /// <value>
    /// The <see cref="T:System.Security.Principal.IIdentity"/>
    /// object associated with the current principal.
    /// </value>
    public override IIdentity Identity
    {
      get
      {
        // Returns the identity given to the constructor, not one chosen from the claims
        // identities.
        return this.identity;
      }
    }

    /// <summary>
    /// Gets Active Directory account info of the authenticated user.
    /// </summary>
    public AuthenticatedUserAccountInfo AccountInfo
    {
      get
      {
        return this.accountInfo;
      }
    }

    public IAdmLogonSession LogonSession
    {
      get { return this.logonSession; }
    }

    public string AuthTicketId
    {
      get { return this.authTicketId; }
    }

    public RsaPublicKey RequestSignatureVerificationKey
    {
      // When request signing is on and this is null, AdmAuthorizeAttribute rejects the request
      // with 403.
      get { return this.requestSignatureVerificationKey; }
    }

    public bool IsInGroup(Sid sid)
    {
      return this.accountInfo.IsInGroup(sid);
    }
  }
}
