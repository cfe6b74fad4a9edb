using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that sends SMS messages.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmSendSmsAction : IAdmAction
	{
		string MobileNumbers { get; set; }

		string SmsText { get; set; }

		bool SendAsync { get; set; }
	}
}
