using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that sends an e-mail notification.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmSendMailNotificationAction : IAdmAction
	{
		string RecipientAddresses { get; set; }

		string Subject { get; set; }

		string Text { get; set; }

		bool FormatAsHtml { get; set; }
	}
}
