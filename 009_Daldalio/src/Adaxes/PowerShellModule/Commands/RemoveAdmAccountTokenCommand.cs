/*
 * Defines a cmdlet that removes account tokens from the object given by Identity: the single token
 * named by Name, or all tokens when Name is null or empty. The cmdlet class only exposes
 * parameters and creates RemoveAdmAccountTokenCommandExecutor. That executor's ShouldProcess
 * builds the confirmation message for the chosen mode, and its ProcessRecordCore performs the
 * matching deletion through the token operations it is given.
 */
using System.Management.Automation;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// ConfirmImpact.High means that, under PowerShell's default confirm preference, the user is
	/// asked to confirm before anything is removed.
	/// </summary>
	[Cmdlet(VerbsCommon.Remove, "AdmAccountToken", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class RemoveAdmAccountTokenCommand : OperationReasonCommandBase, IRemoveAdmAccountTokenCommand
	{
		#region Overridden methods

		protected override CommandExecutor CreateExecutor() 
		{
			return new RemoveAdmAccountTokenCommandExecutor(this);
		}

		#endregion Overridden methods

		#region Parameters

		#region Identity

		[Parameter(Position = 0, ValueFromPipeline = true, Mandatory = true)]
		[ValidateNotNull]
		public object Identity
		{
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter("Identity", value); }
		}

		#endregion Identity

		#region Name

		[Parameter]
		public string Name
		{
			get { return GetParameter<string>("Name", null); }
			set { SetParameter("Name", value); }
		}

		#endregion Name

		#endregion Parameters

		object IIdentityCommand.Identity
		{
			get { return Identity; }
		}

		string IIdentityCommand.Partition
		{
			// This command has no Partition parameter, so this interface member always returns
			// null.
			get { return null; }
		}

		string IRemoveAdmAccountTokenCommand.Name
		{
			get { return Name; }
		}
	}

	internal class RemoveAdmAccountTokenCommandExecutor : AccountTokenCommandExecutorBase<IRemoveAdmAccountTokenCommand>
	{
		public RemoveAdmAccountTokenCommandExecutor(IRemoveAdmAccountTokenCommand command) : base(command)
		{
		}

		protected override bool ShouldProcess(ADUser obj)
		{
			// Null or empty Name selects the delete-all branch; ProcessRecordCore uses the same
			// test, which keeps the prompt consistent with what is actually deleted.
			if (string.IsNullOrEmpty(Command.Name))
			{
				return Command.ShouldProcess(obj.AdsPath.Path, "Remove all account tokens");
			}

			return Command.ShouldProcess(obj.AdsPath.Path, "Remove account token " + Command.Name);
		}

		protected override void ProcessRecordCore(IAccountTokenOps tokenOps)
		{
			if (string.IsNullOrEmpty(Command.Name))
			{
				tokenOps.DeleteAllTokens();
				return;
			}
			
			tokenOps.DeleteToken(Command.Name);
		}
	}
}
