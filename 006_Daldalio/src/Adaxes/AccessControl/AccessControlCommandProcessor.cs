/*
 * Runs access-control checks around each pipeline command by handing it to the registered command
 * checkers that say they can check it. Init creates and registers two well-known containers,
 * copies the static checker list into the instance and schedules a daily cleanup task. Preprocess
 * and Postprocess both need Init to have run first, because both iterate the checkers field. Both
 * passes pick the applicable checkers in registration order. When the sender counts as the
 * service, they skip any checker that does not check service commands. Shutdown unregisters the
 * containers and clears the checker list.
 */
using CommandPipelineCommand = Daldalio.Adaxes.CommandPipeline.ICommand;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Rm = Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Provides functionality to processing (preprocessing and postprocessing) commands before/after
	/// theirs execution
	/// </summary>
	public class AccessControlCommandProcessor : ICommandProcessor
	{
		/// <summary>
		/// Name of the processor.
		/// </summary>
		protected internal static string Name => Rm.Strings.CommandProcessorNameAccessControl;

		#region ICommandProcessor Members

		/// <summary>
		/// Gets the unique ID of the CommandProcessor.
		/// </summary>
		/// <value>A <see cref="Guid"/> as a unique ID of the processor.</value>
		public Guid Id => id;

		string ICommandProcessor.Name => Name;

		/// <summary>
		/// Initializes the command processor instance.
		/// </summary>
		public void Init(InitializationContext context)
		{
			// Runs first, so a container failure aborts Init with an InitializationException
			// before checkers are set or the cleanup task is scheduled.
			InitContainers();

			checkers = registeredCheckers;

			InitBackgroundTasks();
		}

		/// <summary>
		/// Should clear everything that was initialized and disposed in <see cref="Init" /> method.
		/// </summary>
		public void Shutdown()
		{
			WellKnownContainerManager.UnregisterWellKnownContainer("AccessControlRoles");
			WellKnownContainerManager.UnregisterWellKnownContainer("AccessControl");

			// After this, Preprocess and Postprocess cannot run until Init sets the list again.
			checkers = null;
		}

		#endregion

		#region Overridden CommandProcessor Methods implementation

		/// <summary>
		/// Preprocesses the incoming command.
		/// </summary>
		/// <param name="command">The command to preprocess.</param>
		public void Preprocess(CommandPipelineCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}

			var isCommandSender = IsCommandSenderService(command);
			var usedCheckers = GetUsedCheckers(command);
			// A command that no checker claims goes through only for the service sender or a
			// configuration-set administrator. Anyone else gets an error entry in the execution
			// log and a failed state that stops the pipeline.
			if (usedCheckers.Count == 0)
			{
				var isAdmin = Management.AdmConfigurationSetAdmistratorManager.
					IsAdministrator(command.ClientContext.AccessToken);

				if (!isCommandSender && !isAdmin)
				{
					command.ExecutionLog.Add(
						new Adsi.AdmExecutionLogEntry(
							Interop.ComHresult.FromWin32(5),
							MessageType.Error,
							Rm.AccessControlStrings.ErrorNoCheckerAssign,
							Name));

					command.State = Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
				}

				return;
			}

			// Order matters here: checkers run in registration order, and the loop stops at the
			// first one that leaves the command failed-no-continue or completed, so later checkers
			// never see it.
			foreach (var checker in usedCheckers)
			{
				// preprocess command only from the user
				if (isCommandSender && !checker.ShouldCheckCommandFromService)
				{
					continue;
				}

				checker.Preprocess(command);

				if (command.State == Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
				{
					return;
				}

				if (command.State == Interop.OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Postprocesses the incoming command.
		/// </summary>
		/// <param name="command">The command after it has been executed.</param>
		public void Postprocess(CommandPipelineCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}

			var isCommandSender = IsCommandSenderService(command);
			var usedCheckers = GetUsedCheckers(command);
			// With no applicable checkers there is nothing to postprocess: a non-service command
			// returns here, and a service command falls through to an empty loop.
			if (usedCheckers.Count == 0)
			{
				var isAdmin = Management.AdmConfigurationSetAdmistratorManager.
					IsAdministrator(command.ClientContext.AccessToken);

				if (!isCommandSender)
				{
					return;
				}
			}

			// Unlike Preprocess, every applicable checker runs whatever state the command is in.
			foreach (var checker in usedCheckers)
			{
				// postprocess command only from the user
				if (isCommandSender && !checker.ShouldCheckCommandFromService)
				{
					continue;
				}

				checker.Postprocess(command);
			}
		}

		#endregion

		#region Helpers

		private static void InitContainers()
		{
			try
			{
				// The two containers are created one after the other, and if the first fails the
				// second is not attempted. Only the roles container gets a description.
				WellKnownContainerManager.EnsureExistsAndRegistered(
					BackendInfo.GetContainerPath("AccessControl"),
					"container",
					null,
					"AccessControl");
			}
			catch (Exception ex)
			{
				// Wraps any failure in a message that names the container, so the caller can tell
				// which one could not be created.
				throw new InitializationException(
					ExceptionHelper.FormatMessage(
						Rm.AccessControlStrings.ErrorFailedToCreateContainerTemplate,
						FormattedMessageUtils.EncloseConfigObjectName("CN=Access Control")),
					ex);
			}

			try
			{
				WellKnownContainerManager.EnsureExistsAndRegistered(
					BackendInfo.GetContainerPath("AccessControlRoles"),
					"container",
					Rm.BackendStrings.BackendContainerDescriptionSecurityRoles,
					"AccessControlRoles");
			}
			catch (Exception ex)
			{
				throw new InitializationException(
					ExceptionHelper.FormatMessage(
						Rm.AccessControlStrings.ErrorFailedToCreateContainerTemplate,
						FormattedMessageUtils.EncloseConfigObjectName("CN=Security Roles")),
					ex);
			}
		}

		private void InitBackgroundTasks()
		{
			var taskCleanupWaitingForDeletionPermission = new CleanupWaitingForDeletionPermissionTask();
			// The task repeats at cleanupPermissionInterval, which is one day.
			TaskManager.Instance.RegisterPeriodicalTask(
				taskCleanupWaitingForDeletionPermission, cleanupPermissionInterval);
		}

		/// <summary>
		/// Builds a new list on each call, in registration order, holding only the checkers whose
		/// CanCheck accepts the command. An empty result takes the no-checker path in Preprocess
		/// and Postprocess.
		/// </summary>
		private List<ICommandChecker> GetUsedCheckers(CommandPipelineCommand command)
		{
			var result = new List<ICommandChecker>();
			foreach (var checker in checkers)
			{
				if (checker.CanCheck(command))
				{
					result.Add(checker);
				}
			}

			return result;
		}

		/// <summary>
		/// Treats a command as coming from the service when its sender is the service or its client
		/// access token is an internal trustee. Either case makes checkers without
		/// ShouldCheckCommandFromService skip the command.
		/// </summary>
		private static bool IsCommandSenderService(CommandPipelineCommand command)
		{
			// there are two variants, when server uses admin privileges for command execution
			// 1) command executed by protected service
			// 2) command sent by protected service and executed by local service
			
			if (command.Sender == CommandSender.Service)
			{
				return true;
			}

			if (command.ClientContext.AccessToken.IsInternalTrustee)
			{
				return true;
			}

			return false;
		}
		#endregion


		#region Private members

		/// <summary>
		/// Fixed GUID exposed through Id as the processor's identity.
		/// </summary>
		private readonly Guid id = new Guid("{D5A69D91-9266-44cb-A4A0-5D90B92D4124}");
		private IReadOnlyList<ICommandChecker> checkers;

		private readonly TimeSpan cleanupPermissionInterval = TimeSpan.FromDays(1);

		/// <summary>
		/// Shared by all instances and copied into checkers by Init. The order of this list is the
		/// order in which checkers run in both Preprocess and Postprocess.
		/// </summary>
		private static readonly IReadOnlyList<ICommandChecker> registeredCheckers =
			new List<ICommandChecker>
			{
				new SearchActionChecker(),
				new GetPropertiesActionChecker(),
				new ComparePropertyActionChecker(),
				new CopyMoveActionChecker(),
				new SetPropertiesActionChecker(),
				new DeleteActionChecker(),
				new ReadLogActionChecker(),
				new RunScriptActionChecker(),
				new ExchangeTaskActionChecker(),
				new CustomCommandActionChecker(),
				new PasswordSelfServiceActionChecker(),
				new SendMailNotificationActionChecker(),
				new SendSmsActionChecker(),
				new MoveExchangeMailboxActionChecker(),
				new ExtendedRightSimpleActionChecker(),
				new ServiceAdminActionChecker(),
				new GenerateReportActionChecker(),
				new SelfScheduleReportActionChecker(),
				new RestoreDeletedObjectActionChecker(),
				new ConvertMailboxActionChecker(),
				new EnrollTotpActionChecker(),
				new SignInActionChecker(),
				new RestoreBuiltinObjectActionChecker(),
				new SetM365TenantCredentialActionChecker(),
				new ModifyActionToApproveActionChecker(),
				new AccountTokenActionChecker()
			};
		#endregion
	}
}
