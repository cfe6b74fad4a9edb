using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that cancels the meetings of a mailbox in a time range.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCancelMeetingsAction : IAdmAction
	{
		object StartTime { get; set; }

		object EndTime { get; set; }
	}
}
