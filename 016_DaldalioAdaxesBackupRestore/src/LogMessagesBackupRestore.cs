using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore
{
	/// <summary>
	/// Log message IDs 30000 to 30021 for this tool. Each ID must be registered in Initialize
	/// before it is logged, and the template's placeholders must match the arguments passed to
	/// Logger.Log.
	/// </summary>
	internal static class LogMessagesBackupRestore
	{
		public const int UnhandledException = 30000;
		public const int Message = 30001;
		public const int StoppingService = 30002;
		public const int ServiceStopped = 30003;
		public const int StartingService = 30004;
		public const int ServiceStarted = 30005;
		public const int RunningExternalTool = 30006;
		public const int ServiceConfigFileBackedUp = 30007;
		public const int LogDBFileBackedUp = 30008;
		public const int FileWasAdded = 30009;
		public const int ServiceConfigFileRestored = 30010;
		public const int LogDBFileRestored = 30011;
		public const int FileWasRestored = 30012;
		public const int ApprovalRequestContainerPropertiesRestored = 30013;
		public const int ApprovalRequestsWillNotBeRestored = 30014;
		public const int ErrorFailedToRestoreData = 30015;
		public const int ErrorCorrectConfigObjectsGuids = 30016;
		public const int ErrorCorrectConfigObjectGuidsObj = 30017;
		public const int RollingBackRestore = 30018;
		public const int RestoreRolledBack = 30019;
		public const int ErrorDeleteDirectoryObject = 30020;
		public const int ErrorDeleteDir = 30021;

		/// <summary>
		/// Call once at startup before any Logger.Log with these IDs. Each definition fixes the
		/// message type: for example, ErrorFailedToRestoreData is logged as a Warning despite its
		/// name, and ApprovalRequestsWillNotBeRestored is also a Warning.
		/// </summary>
		public static void Initialize()
		{
			Logger.RegisterMessages(
				new LogMessageDef(UnhandledException, "Unhandled exception occurred.", MessageType.Error),
				new LogMessageDef(Message, "{0}", MessageType.Message),
				new LogMessageDef(StoppingService, Strings.StoppingServiceTemplate, MessageType.Message),
				new LogMessageDef(ServiceStopped, Strings.ServiceStoppedTemplate, MessageType.Message),
				new LogMessageDef(StartingService, Strings.StartingServiceTemplate, MessageType.Message),
				new LogMessageDef(ServiceStarted, Strings.ServiceStartedTemplate, MessageType.Message),
				new LogMessageDef(RunningExternalTool, Strings.RunningExternalToolTemplate, MessageType.Message),
				new LogMessageDef(ServiceConfigFileBackedUp, Strings.ServiceConfigFileBackedUp, MessageType.Message),
				new LogMessageDef(LogDBFileBackedUp, Strings.LogDBFileBackedUp, MessageType.Message),
				new LogMessageDef(FileWasAdded, Strings.FileWasAddedTemplate, MessageType.Message),
				new LogMessageDef(ServiceConfigFileRestored, Strings.ServiceConfigFileRestored, MessageType.Message),
				new LogMessageDef(LogDBFileRestored, Strings.LogDBFileRestored, MessageType.Message),
				new LogMessageDef(FileWasRestored, Strings.FileWasRestoredTemplate, MessageType.Message),
				new LogMessageDef(ApprovalRequestContainerPropertiesRestored, Strings.ApprovalRequestContainerPropertiesRestored, MessageType.Message),
				new LogMessageDef(ApprovalRequestsWillNotBeRestored, Strings.ApprovalRequestsWillNotBeRestored, MessageType.Warning),
				new LogMessageDef(ErrorFailedToRestoreData, Strings.ErrorFailedToRestoreDataTemplate, MessageType.Warning),
				new LogMessageDef(ErrorCorrectConfigObjectsGuids, Strings.ErrorCorrectConfigObjectsGuidsTemplate, MessageType.Error),
				new LogMessageDef(ErrorCorrectConfigObjectGuidsObj, Strings.ErrorCorrectConfigObjectGuidsObjTemplate, MessageType.Error),
				new LogMessageDef(RollingBackRestore, Strings.RollingBackRestore, MessageType.Message),
				new LogMessageDef(RestoreRolledBack, Strings.RestoreRolledBack, MessageType.Message),
				new LogMessageDef(ErrorDeleteDirectoryObject,  Strings.ErrorDeleteDirectoryObjectTemplate, MessageType.Error),
				new LogMessageDef(ErrorDeleteDir, Strings.ErrorDeleteDirTemplate, MessageType.Error));
		}
	}
}
