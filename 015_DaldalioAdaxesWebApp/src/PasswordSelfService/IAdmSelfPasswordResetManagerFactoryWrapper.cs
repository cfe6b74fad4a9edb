/*
 * Contract for creating, looking up and releasing self-service password reset managers, keyed by
 * the cookie that CreateManager returns.
 */
using System.Web;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	public interface IAdmSelfPasswordResetManagerFactoryWrapper
	{
		IAdmSelfPasswordResetManagerWrapper CreateManager( string userName, out string cookie );
		IAdmSelfPasswordResetManagerWrapper GetManager( string cookie );
		void ReleaseManager( string cookie );
	}
}
