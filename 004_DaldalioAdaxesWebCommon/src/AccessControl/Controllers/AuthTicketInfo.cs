/*
 * Read-only snapshot of an authentication ticket: its id, the user's SID, UTC expiry time, the
 * applications it covers and, if any, the public key for checking request signatures.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
  using Adsi;

  public class AuthTicketInfo
  {
    private string id;
    private Sid sid;
    private DateTime expiresAtUtc;
    private ISet<string> applications;
    /// <summary>
    /// Null when the ticket has no signing key.
    /// </summary>
    private RSAParameters? signaturePublicKey;

    public AuthTicketInfo(
      string id,
      Sid sid,
      DateTime expiresAtUtc,
      ISet<string> applications,
      RSAParameters? signaturePublicKey)
    {
      this.id = id;
      this.sid = sid;
      this.expiresAtUtc = expiresAtUtc;
      // The set is stored and returned as the same instance, not copied, so changes made through
      // it by any holder show through Applications.
      this.applications = applications;
      this.signaturePublicKey = signaturePublicKey;
    }

    public string Id
    {
      get { return this.id; }
    }

    public Sid Sid
    {
      get { return this.sid; }
    }

    public DateTime ExpiresAtUtc
    {
      get { return this.expiresAtUtc; }
    }

    public ISet<string> Applications
    {
      get { return this.applications; }
    }

    public RSAParameters? SignaturePublicKey
    {
      get { return this.signaturePublicKey; }
    }
  }
}
