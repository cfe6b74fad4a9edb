/*
 * Defines the numeric IDs of this component's log messages and registers each with a text template
 * and a severity. Callers such as StopService and StartService then log by ID and pass arguments
 * that fill the template. The 22 IDs run consecutively from 30000 to 30021, and each is registered
 * once.
 */
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore
{
	internal static class LogMessagesBackupRestore
	{
		/// <summary>
		/// Each constant pairs with one LogMessageDef in Initialize, so adding a message means
		/// adding both.
		/// </summary>
		public const int UnhandledException = 30000;
		/// <summary>
		/// Its template is just {0}, so the logged argument becomes the whole message text.
		/// </summary>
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
		/// <summary>
		/// Both of these are registered as warnings, although the second one's name starts with
		/// Error.
		/// </summary>
		public const int ApprovalRequestsWillNotBeRestored = 30014;
		public const int ErrorFailedToRestoreData = 30015;
		public const int ErrorCorrectConfigObjectsGuids = 30016;
		public const int ErrorCorrectConfigObjectGuidsObj = 30017;
		public const int RollingBackRestore = 30018;
		public const int RestoreRolledBack = 30019;
		public const int ErrorDeleteDirectoryObject = 30020;
		public const int ErrorDeleteDir = 30021;

		/// <summary>
		/// By ID, five messages are errors (30000, 30016, 30017, 30020, 30021), two are warnings
		/// (30014, 30015) and the other fifteen are information. UnhandledException and Message use
		/// literal text; the rest take their templates from resources.
		/// </summary>
		public static void Initialize()
		{
			Logger.RegisterMessages(new[] {
				new LogMessageDef(UnhandledException, "Unhandled exception occurred.", MessageType.Error),
				new LogMessageDef(Message, "{0}", MessageType.Information),
				new LogMessageDef(StoppingService, Strings.StoppingServiceTemplate, MessageType.Information),
				new LogMessageDef(ServiceStopped, Strings.ServiceStoppedTemplate, MessageType.Information),
				new LogMessageDef(StartingService, Strings.StartingServiceTemplate, MessageType.Information),
				new LogMessageDef(ServiceStarted, Strings.ServiceStartedTemplate, MessageType.Information),
				new LogMessageDef(RunningExternalTool, Strings.RunningExternalToolTemplate, MessageType.Information),
				new LogMessageDef(ServiceConfigFileBackedUp, Strings.ServiceConfigFileBackedUp, MessageType.Information),
				new LogMessageDef(LogDBFileBackedUp, Strings.LogDBFileBackedUp, MessageType.Information),
				new LogMessageDef(FileWasAdded, Strings.FileWasAddedTemplate, MessageType.Information),
				new LogMessageDef(ServiceConfigFileRestored, Strings.ServiceConfigFileRestored, MessageType.Information),
				new LogMessageDef(LogDBFileRestored, Strings.LogDBFileRestored, MessageType.Information),
				new LogMessageDef(FileWasRestored, Strings.FileWasRestoredTemplate, MessageType.Information),
				new LogMessageDef(ApprovalRequestContainerPropertiesRestored, Strings.ApprovalRequestContainerPropertiesRestored, MessageType.Information),
				new LogMessageDef(ApprovalRequestsWillNotBeRestored, Strings.ApprovalRequestsWillNotBeRestored, MessageType.Warning),
				new LogMessageDef(ErrorFailedToRestoreData, Strings.ErrorFailedToRestoreDataTemplate, MessageType.Warning),
				new LogMessageDef(ErrorCorrectConfigObjectsGuids, Strings.ErrorCorrectConfigObjectsGuidsTemplate, MessageType.Error),
				new LogMessageDef(ErrorCorrectConfigObjectGuidsObj, Strings.ErrorCorrectConfigObjectGuidsObjTemplate, MessageType.Error),
				new LogMessageDef(RollingBackRestore, Strings.RollingBackRestore, MessageType.Information),
				new LogMessageDef(RestoreRolledBack, Strings.RestoreRolledBack, MessageType.Information),
				new LogMessageDef(ErrorDeleteDirectoryObject,  Strings.ErrorDeleteDirectoryObjectTemplate, MessageType.Error),
				new LogMessageDef(ErrorDeleteDir, Strings.ErrorDeleteDirTemplate, MessageType.Error) });
		}
	}
}
