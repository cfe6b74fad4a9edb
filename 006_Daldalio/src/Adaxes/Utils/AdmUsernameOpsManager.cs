using System;

using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Remoting;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Creates and manages remote access to <see cref="IAdmUsernameOps"/>
	/// instances.
	/// </summary>
	public class AdmUsernameOpsManager : MarshalByRefObjectBase, IRemoteObjectProvider<IAdmUsernameOps>
	{
		/// <summary>
		/// One AdmUsernameOps is created per process and shared by every caller.
		/// </summary>
		private static readonly IAdmUsernameOps instance = new AdmUsernameOps();

		/// <summary>
		/// Initializes this object to take part in distributed lifetime
		/// leasing.
		/// </summary>
		/// <returns>A <see cref="Object"/> of type <see cref="Object"/> used
		/// to control the lifetime policy for this instance.</returns>
		public override object InitializeLifetimeService()
		{
			// An infinite lifetime for marshal by ref objects
			return null;
		}

		#region IRemoteObjectProvider<IAdmUsernameOps> Members

		/// <summary>
		/// This forwards to the static accessor, so remote and local callers get the same instance.
		/// </summary>
		IAdmUsernameOps IRemoteObjectProvider<IAdmUsernameOps>.GetInstance()
		{
			return GetInstance();
		}

		#endregion

		public static IAdmUsernameOps GetInstance()
		{
			return instance;
		}
	}
}
