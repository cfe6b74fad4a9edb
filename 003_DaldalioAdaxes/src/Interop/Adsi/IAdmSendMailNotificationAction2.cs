using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Second version of the e-mail notification action.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmSendMailNotificationAction2 : IAdmSendMailNotificationAction
	{
		void PingIAdmSendMailNotificationAction2();
	}
}
