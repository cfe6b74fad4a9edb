using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// System log message IDs of the service's background tasks, named as the tasks log them. Each is
/// the ID that <see cref="LogMessagesService"/> registers.
/// </summary>
internal static class LogId
{
	/// <summary>A task could not be executed for an object (arguments: the task, the object).</summary>
	public const int TaskWasNotExecuted = LogMessagesService.ErrorExecuteTaskForObj;

	/// <summary>Notifying the services of an older version failed.</summary>
	public const int LegacyAdaxesServiceNotifyTaskProblem = LogMessagesService.ErrorExecuteTask;

	/// <summary>A service of an older version was notified (argument: this service's host name).</summary>
	public const int LegacyAdaxesServiceNotifyTaskIsNotified = LogMessagesService.LegacyAdaxesServiceNotify;
}
