
/*
 * Base class for password synchronizers; each subclass sets a new password within a given
 * synchronization context.
 */
namespace Daldalio.Adaxes.Adsi
{
	internal abstract class ExternalPasswordSynchronizer :
		IExternalPasswordSynchronizer
	{
		public abstract void ResetPassword(string newPassword,
			SynchronizePasswordContext context);

		protected ExternalPasswordSynchronizer()
		{
		}
	}
}
