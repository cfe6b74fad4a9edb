using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// System log message IDs under the names some callers log them with. Each is the ID that
/// <see cref="LogMessagesService"/> registers; where a name carries a number, it is that ID.
/// </summary>
internal static class LogEvents
{
	/// <summary>An unexpected failure; the general-purpose unhandled exception message.</summary>
	public const int L2999_InternalProblem = LogMessagesService.UnhandledExceptionId;

	/// <summary>The trace file could not be created or opened.</summary>
	public const int L2509_TraceFileCannotBeCreated = LogMessagesService.ErrorOpenPowerShellTraceFile;

	public const int ErrorFailedToUpdateRuleBasedGroup = LogMessagesService.ErrorFailedToUpdateRuleBasedGroup;

	/// <summary>
	/// An unexpected failure while the scheduler prepared a task to run; logged as an unhandled
	/// exception.
	/// </summary>
	public const int UnexpectedCannotStartScheduleTask = LogMessagesService.UnhandledExceptionId;

	/// <summary>
	/// Attributes written to the on-premises sync source after an Exchange Online change could not
	/// be saved: the changes to the mailbox were not synchronized.
	/// </summary>
	public const int WarningO365ObjectAttributesWerenNotPut = LogMessagesService.ErrorChangesToMailboxWereNotSync;

	/// <summary>
	/// IDs named after their number.
	/// </summary>
	public static class ID
	{
		/// <summary>The postponed operations could not be applied (restored) by ldifde.</summary>
		public const int EVENT_2123_LDIFDE_FAILED_TO_EXECUTE = LogMessagesService.ErrorRestorePendingOperations;

		public const int EVENT_2999_SAVE_POSTPONED_OPERATIONS_FAILED = LogMessagesService.UnhandledExceptionId;
	}
}
