using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ScheduledTasks
{
	/// <summary>
	/// Represents the action that runs a scheduled task.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmScheduledTaskAction : IAdmAction
	{
		string ScheduledTaskId { get; set; }

		string ScheduledTaskName { get; set; }
	}
}
