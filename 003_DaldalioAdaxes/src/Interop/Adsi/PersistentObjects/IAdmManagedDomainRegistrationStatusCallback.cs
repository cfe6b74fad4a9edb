using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Receives the progress of a managed domain's registration.
	/// </summary>
	[ComVisible(true)]
	[Guid("5796A8E0-197F-4FF9-A61A-78EB7B11C4B0")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmManagedDomainRegistrationStatusCallback
	{
		void OnProgress(string msgArg);

		/// <summary>
		/// Called once when the registration ends, with its result code and error message.
		/// </summary>
		void OnStop(int resultArg, string errorMessageArg);
	}
}
