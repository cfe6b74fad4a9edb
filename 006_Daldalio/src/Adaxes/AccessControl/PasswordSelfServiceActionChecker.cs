using System;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Checks for <see cref="IAdmPasswordSelfServiceAction"/> instances.
	/// </summary>
	public class PasswordSelfServiceActionChecker : ExtendedRightCommandChecker
	{
		#region Implementation of BaseCommandChecker

		/// <summary>
		/// Allows the checker to do command checks check.
		/// </summary>
		/// <param name="command">Command</param>
		/// <returns>True if command checks must be performed for the passed command, false otherwise.</returns>
		protected override bool CanCheck(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException( "command" );
			}

			// Only these three action types are routed to Preprocess; any other action is not
			// checked here.
			return command.Action is IAdmSetPasswordSelfServiceEnrollmentInfoAction ||
			       command.Action is IAdmGetPasswordSelfServiceEnrollmentParametersAction ||
			       command.Action is IAdmPasswordSelfServiceReportAction;
		}

		/// <summary>
		/// Does command check check.
		/// </summary>
		/// <param name="command">Command</param>
		protected override void Preprocess(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException( "command" );
			}

			if (command.Action is IAdmSetPasswordSelfServiceEnrollmentInfoAction)
			{
				ProcessSetEnrollmentInfoAction( command );
			}
			else if (command.Action is IAdmGetPasswordSelfServiceEnrollmentParametersAction)
			{
				ProcessGetEnrollmentParametersAction( command );
			}
			else if (command.Action is IAdmPasswordSelfServiceReportAction)
			{
				ProcessPasswordSelfServiceReportAction( command );
			}
			else
			{
				// Unreachable while CanCheck and these branches list the same action types; if a
				// type is added to one and not the other, it is refused here.
				FailCommandWithAccessDenied( command );
			}
		}

		/// <summary>
		/// Does additional command checks.
		/// </summary>
		/// <param name="command">Command</param>
		protected override void Postprocess(ICommand command)
		{
		}

		#endregion

		#region Private methods

		private static void ProcessSetEnrollmentInfoAction(ICommand command)
		{
			// Users acting on their own enrollment need no extended right; enrolling or reading
			// parameters for someone else requires EnrollDisenrollUser.
			if (IsTargetObjectCurrentUser( command ))
			{
				return;
			}

			EnsureExtendedRightGranted( command, ExtendedRights.EnrollDisenrollUser );
		}

		private static void ProcessGetEnrollmentParametersAction(ICommand command)
		{
			if (IsTargetObjectCurrentUser( command ))
			{
				return;
			}

			EnsureExtendedRightGranted( command, ExtendedRights.EnrollDisenrollUser );
		}

		private static void ProcessPasswordSelfServiceReportAction(ICommand command)
		{
			// Unlike enrollment, the report has no exception for the user's own object.
			EnsureExtendedRightGranted(command, ExtendedRights.GetPasswordSelfServiceReport);
		}

		#endregion
	}
}
