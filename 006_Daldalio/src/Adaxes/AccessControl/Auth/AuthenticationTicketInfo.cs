/*
 * Holds the fixed data of one authentication ticket: its id and version, issue and expiry times,
 * the user, the logon session, the applications it was issued for and a signature public key. One
 * constructor mints a new ticket for a single application, stamping a fresh random id, a new
 * version Guid and the current UTC time; the other rebuilds a ticket from values kept elsewhere.
 * Revocation checks are handed to the shared AuthenticationTicketInvalidationManager.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.AccessControl.Auth;

internal sealed class AuthenticationTicketInfo : ILogonSessionLifetimeRestrictor
{
	private readonly string id;
	private readonly Guid version;
	private readonly DateTime issuedAtUtc;
	private readonly DateTime? passwordVerifiedAtUtc;
	private readonly DateTime expiresAtUtc;
	private readonly AdmUserInfo userInfo;
	private readonly IClientLogonSession logonSession;
	private readonly ReadOnlyDictionary<string, AuthTicketApplicationInfo> applications;
	private readonly byte[] signaturePublicKey;

	public AuthenticationTicketInfo(
		DateTime? passwordVerifiedAtUtc,
		DateTime expiresAtUtc,
		AdmUserInfo userInfo,
		IClientLogonSession logonSession,
		AuthTicketApplicationInfo appInfo,
		byte[] signaturePublicKey)
	{
		id = AdsiHelper.GenerateRandomKey(40);
		version = Guid.NewGuid();
		issuedAtUtc = DateTime.UtcNow;

		this.passwordVerifiedAtUtc = passwordVerifiedAtUtc;
		this.expiresAtUtc = expiresAtUtc;
		this.userInfo = userInfo;
		// The single application goes through the same de-duplicating builder that any application
		// list would use.
		applications = CreateApplications([appInfo]);
		this.logonSession = logonSession;
		this.signaturePublicKey = signaturePublicKey;
	}

	public AuthenticationTicketInfo(
		string id,
		Guid version,
		DateTime issuedAtUtc,
		DateTime? passwordVerifiedAtUtc,
		DateTime expiresAtUtc,
		AdmUserInfo userInfo,
		IClientLogonSession logonSession,
		ReadOnlyDictionary<string, AuthTicketApplicationInfo> applications,
		byte[] signaturePublicKey)
	{
		this.id = id;
		this.version = version;
		this.issuedAtUtc = issuedAtUtc;
		this.passwordVerifiedAtUtc = passwordVerifiedAtUtc;
		this.expiresAtUtc = expiresAtUtc;
		this.userInfo = userInfo;
		this.logonSession = logonSession;
		this.applications = applications;
		this.signaturePublicKey = signaturePublicKey;
	}

	/// <summary>
	/// True when ExpiresAtUtc has passed or the shared manager finds an invalidation for this
	/// ticket, so the answer can change between calls even though this object never does.
	/// </summary>
	public bool IsSessionExpired()
	{
		return AuthenticationTicketInvalidationManager.Instance.IsTicketInvalid(this);
	}

	public string Id
	{
		get
		{
			return id;
		}
	}

	public Guid Version
	{
		get
		{
			return version;
		}
	}

	public DateTime IssuedAtUtc
	{
		get
		{
			return issuedAtUtc;
		}
	}

	public DateTime? PasswordVerifiedAtUtc
	{
		get
		{
			return passwordVerifiedAtUtc;
		}
	}

	public DateTime ExpiresAtUtc
	{
		get
		{
			return expiresAtUtc;
		}
	}

	public IClientLogonSession LogonSession
	{
		get
		{
			return logonSession;
		}
	}

	public AdmUserInfo UserInfo
	{
		get
		{
			return userInfo;
		}
	}

	public byte[] SignaturePublicKey
	{
		get
		{
			return signaturePublicKey;
		}
	}

	public ReadOnlyDictionary<string, AuthTicketApplicationInfo> Applications
	{
		get
		{
			return applications;
		}
	}

	/// <summary>
	/// Lookup follows the dictionary's comparer: case-insensitive for tickets minted by the first
	/// constructor, whatever the caller supplied for rebuilt ones.
	/// </summary>
	public bool HasApplication(string appName)
	{
		return applications.ContainsKey(appName);
	}

	private static ReadOnlyDictionary<string, AuthTicketApplicationInfo> CreateApplications(IEnumerable<AuthTicketApplicationInfo> apps)
	{
		// Names compare ignoring case and the first application with a name wins; e.g. "Portal"
		// then "portal" keeps only the first entry.
		var dic = new Dictionary<string, AuthTicketApplicationInfo>(StringComparer.OrdinalIgnoreCase);

		foreach (var app in apps)
		{
			if (!dic.ContainsKey(app.Name))
			{
				dic.Add(app.Name, app);
			}
		}

		return new ReadOnlyDictionary<string, AuthTicketApplicationInfo>(dic);
	}
}
