using Daldalio.Adaxes.Web.Core.AccessControl;
using ADSI = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// Provider of <see cref="ADSI.IAdmLogonSession"/> interface implementations.
	/// </summary>
	public interface IAdmLogonSessionFactory
	{
		/// <summary>
		/// Creates an <see cref="ADSI.IAdmLogonSession"/> object that contains the specified <see cref="IUserPrincipal"/>.
		/// </summary>
		/// <param name="principal">
		/// The <see cref="IUserPrincipal"/> to use in the new <see cref="ADSI.IAdmLogonSession"/> object.
		/// </param>
		/// <returns>
		/// A new <see cref="ADSI.IAdmLogonSession"/> object that contains the specified <see cref="IUserPrincipal"/>.
		/// </returns>
		ADSI.IAdmLogonSession Create(IUserPrincipal principal);
	}
}
