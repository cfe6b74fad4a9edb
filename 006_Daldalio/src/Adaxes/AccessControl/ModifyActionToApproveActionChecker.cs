using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.CommandPipeline;

namespace Daldalio.Adaxes.AccessControl
{
	#region ModifyActionToApproveAction and member types checker

	/// <summary>
	/// Checks IADmObject's commands with 'modify action to approve' operation:
	/// sets recipient and sender for an approval action currently being modified.
	/// </summary>
	/// <remarks>
	/// Access for this operation is allowed for all users currently implemented.
	/// Recipient and sender values are not verified currently: this is just Adaxes default behaviour.
	/// </remarks>
	public class ModifyActionToApproveActionChecker : BaseCommandChecker
	{
		#region IModifyActionToApprove checker

		/// <summary>
		/// Determines whether the command handler instance can handle the specified command.
		/// The command should be successfully checked if this method returns <b>false</b>.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <returns>
		/// <b>true</b> if the instance can handle the specified command, <b>false</b> otherwise.
		/// </returns>
		protected override bool CanCheck(ICommand command)
		{
			// There is no null check, so a null command throws here, and Action must implement
			// IAdmAction for the cast. Commands that match are claimed by this checker. Because
			// Preprocess and Postprocess do nothing, they always pass without any permission
			// check.
			return ((IAdmAction) command.Action).IsOperationOfType(command.TargetObject,
				"modify action to approve");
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

		/// <summary>
		/// Preprocesses the specified command.
		/// Always call this method before command executing.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Preprocess(ICommand command)
		{
		}
		#endregion
	}
	#endregion
}
