using System;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Checks 'IAdmMoveExchangeMailboxAction' action commands implementations:
	/// the 'move_mailbox' extended right is required.
	/// </summary>
	public class MoveExchangeMailboxActionChecker : ExtendedRightCommandChecker
	{
		#region IAdmMoveExchangeMailboxAction checker

		/// <summary>
		/// Determines whether the command handler instance can handle the specified command.
		/// The command should be successfully checked if this method returns <b>false</b>.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <returns>
		/// <b>true</b> if the instance can handle the specified command, <b>false</b> otherwise.
		/// </returns>
		/// <exception cref="ArgumentNullException">The <paramref name="command"/> is a null reference.</exception>
		protected override bool CanCheck(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// ShouldCheckCommandFromService is not overridden here, so the base class decides
			// whether service-issued commands are checked.
			return command.Action is IAdmMoveExchangeMailboxAction;
		}

		/// <summary>
		/// Preprocesses the specified command.
		/// Always call this method before command executing.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="command"/> is a null reference.</exception>
		protected override void Preprocess(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// Repeats the CanCheck test, so a command of another type is denied rather than
			// checked against the wrong right.
			if (!(command.Action is IAdmMoveExchangeMailboxAction))
			{
				FailCommandWithAccessDenied(command);
				return;
			}

			// The inherited helper decides the outcome; Postprocess adds nothing afterwards.
			EnsureExtendedRightGranted(command, ExtendedRights.MoveMailbox);
		}

		/// <summary>
		/// Postprocesses the specified command.
		/// Call this method only if <see cref="M:BaseCommandChecker.PreprocessAndDecideOnPostprocessing (Daldalio.Adaxes.CommandPipeline.CommandInfo,System.Boolean@)" /> returns
		/// <b>true</b> in its decidePostprocessing argument and the command was completed successfully.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Postprocess(ICommand command)
		{
		}
		#endregion
	}
}
