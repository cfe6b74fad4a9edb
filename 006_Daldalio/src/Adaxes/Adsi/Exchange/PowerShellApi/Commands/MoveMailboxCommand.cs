using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represents <c>Move-Mailbox</c> command.
	/// </summary>
	internal class MoveMailboxCommand : IdentityPowerShellCommand
	{
		/// <inheritdoc />
		public override string Name
		{
			get
			{
				return "Move-Mailbox";
			}
		}

		/// <inheritdoc cref="IPowerShellCommand.ProcessResult"/>
		public override void ProcessResult(IList<PSObject> results)
		{
			// output parameters aren't required for decorating, thus simply ignoring them
		}

		/// <inheritdoc />
		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			base.AddPSCommandParameters(psCommand);

			// TargetDatabase is always sent, even when it was never set and is null.
			psCommand.AddParameter("TargetDatabase", targetDatabase);

			// Zero is treated as not set, so the parameter is left out and the shell's own default
			// applies; a limit of zero cannot be requested explicitly.
			if (badItemLimit != 0)
			{
				psCommand.AddParameter("BadItemLimit", badItemLimit);
			}

			// By default all commands requests confirmation form user.
			// We have to disable it to avoid hanging.
			psCommand.AddParameter("Confirm", false);
		}

		/// <summary>
		/// Gets or sets the mailbox store where you want to move the mailbox.
		/// </summary>
		public string TargetDatabase
		{
			get
			{
				return targetDatabase;
			}
			set
			{
				targetDatabase = value;
			}
		}

		/// <summary>
		/// Gets or sets a maximum number of corrupt or skipped items that can be tolerated by the command.
		/// </summary>
		public int BadItemLimit
		{
			get
			{
				return badItemLimit;
			}
			set
			{
				badItemLimit = value;
			}
		}

		string targetDatabase;
		int badItemLimit;
	}
}
