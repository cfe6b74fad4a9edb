using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Core.AccessControl;

/// <summary>
/// Principal for an authenticated request. It carries the account info, logon session, Adaxes
/// ticket ID and the key for checking request signatures.
/// </summary>
public interface IUserPrincipal : IPrincipal
{
	/// <summary>
	/// Returns attributes of the authenticated user.
	/// </summary>
	AuthenticatedUserAccountInfo AccountInfo { get; }

	/// <summary>
	/// Session of the authenticated user.
	/// </summary>
	IAdmLogonSession LogonSession { get; }

	/// <summary>
	/// Adaxes authentication ticket ID.
	/// </summary>
	string AuthTicketId { get; }

	/// <summary>
	/// Key for verifying digital signature.
	/// </summary>
	RsaPublicKey RequestSignatureVerificationKey { get; }

	/// <summary>
	/// Checks whether the authenticated user is a member of the specified group, takes nested groups into account.
	/// </summary>
	bool IsInGroup(Daldalio.Adaxes.Adsi.Sid sid);
}
