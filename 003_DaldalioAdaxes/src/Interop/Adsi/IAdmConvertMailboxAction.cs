using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that converts a mailbox to another type.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmConvertMailboxAction : IAdmAction
	{
		ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType { get; set; }
	}
}
