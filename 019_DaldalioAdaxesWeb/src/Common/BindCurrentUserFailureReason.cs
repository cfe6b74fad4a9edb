using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Specifies the reason of a problem with binding the authenticated user.
	/// </summary>
	public enum BindCurrentUserFailureReason {
		/// <summary>
		/// The authenticated user is bound to his object successfully.
		/// </summary>
		None,

		/// <summary>
		/// The authenticated user belongs to a domain that is not managed by Adaxes.
		/// </summary>
		UserFromUnmanagedDomain,

		/// <summary>
		/// The authenticated user is an Adaxes service administrator,
		/// but he belongs to a domain that is not managed by Adaxes.
		/// </summary>
		UserIsServiceAdminFromUnmanagedDomain,

		/// <summary>
		/// The user is set to be invisible for himself.
		/// </summary>
		UserIsInvisibleForHimself,

		/// <summary>
		/// The user is not authenticated.
		/// </summary>
		UserIsNotAuthenticated
	}
}
