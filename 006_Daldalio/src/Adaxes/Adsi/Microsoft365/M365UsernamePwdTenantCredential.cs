/*
 * Implements the user name and password credential. ToNetworkCredentials provides the user and
 * password, and the base SaveTo adds the type to Domain. The tenant identifier is the domain of a
 * Kerberos-style user name. Equality ignores the case of the user name, compares the password
 * exactly, and ignores appId.
 */
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.CloudServices;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal class M365UsernamePwdTenantCredential : M365TenantCredential
{
	private readonly string username;
	private readonly string password;
	private readonly string? appId;

	public M365UsernamePwdTenantCredential(string username, string password) : this(username, password, null)
	{
	}

	/// <summary>
	/// appId is optional. Clone and CreateFrom pass none, so their results always have a null
	/// AppId.
	/// </summary>
	public M365UsernamePwdTenantCredential(string username, string password, string? appId)
	{
		this.username = username;
		this.password = password;
		this.appId = appId;
	}

	public override ADM_M365TENANT_CREDTYPE_ENUM CredentialType => ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD;

	public override string PrincipalName => username;

	public override string PrincipalId => username;

	/// <summary>
	/// Accepts only a user name that PrincipalCracker classifies as Kerberos style with a non-empty
	/// domain, and returns that domain. Any other user name throws InvalidOperationException.
	/// </summary>
	public override string ExtractTenantId()
	{
		PrincipalCracker cracker = new PrincipalCracker(username);
		if (cracker.Style != PrincipalStyle.Kerberos || string.IsNullOrEmpty(cracker.Domain))
		{
			throw new InvalidOperationException(Microsoft365Strings.ErrorUsernameFormat);
		}

		return cracker.Domain;
	}

	public override M365TenantCredential Clone() => new M365UsernamePwdTenantCredential(username, password);

	/// <summary>
	/// Passes null as the password, so the resulting ADSI credential carries only the user name.
	/// </summary>
	public override IAdmM365TenantCredential ToAdmCredential()
	{
		return new AdmM365UsernamePwdTenantCredential(username, null);
	}

	/// <summary>
	/// Any credential of another subclass is unequal, even if it has the same principal name.
	/// </summary>
	public override bool Equals(M365TenantCredential other)
	{
		if (other == null)
		{
			return false;
		}

		var otherCredential = other as M365UsernamePwdTenantCredential;
		if (otherCredential == null)
		{
			return false;
		}

		return StringComparer.OrdinalIgnoreCase.Equals(username, otherCredential.username) &&
			   password == otherCredential.password; 
	}

  /// <summary>
  /// Hashes the user name with the same case-insensitive comparer as Equals, so user names that
  /// differ only in case give the same hash.
  /// </summary>
  protected override int GetHashCodeCore()
	{
		return StringComparer.OrdinalIgnoreCase.GetHashCode(username) * 397 ^ password.GetHashCode();
	}

  protected override NetworkCredential ToNetworkCredentials() => new NetworkCredential(username, password);

	public string Username => username;

	public string? AppId => appId;

	/// <summary>
	/// Rebuilds the credential from the stored user name and password; the tenant object isn't
	/// read.
	/// </summary>
	internal static M365UsernamePwdTenantCredential CreateFrom(NetworkCredential credential, IAdmObject tenantObj)
	{
		return new M365UsernamePwdTenantCredential(credential.UserName, credential.Password);
	}

	public string GetPassword()
	{
		return password;
	}
}
