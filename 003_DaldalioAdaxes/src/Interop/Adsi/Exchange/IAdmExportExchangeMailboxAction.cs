using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	/// <summary>
	/// Represents the action that exports a mailbox to a file.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmExportExchangeMailboxAction : IAdmAction
	{
		ADM_EXPORTMAILBOXACTION_MODE_ENUM Mode { get; set; }

		string FilePath { get; set; }

		int BadItemLimit { get; set; }

		int LargeItemLimit { get; set; }
	}
}
