using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Represents <c>Add-/Remove-RecipientPermission</c> commands.
	/// </summary>
	internal abstract class ModifyRecipientPermissionCommand : IdentityPowerShellCommand
	{
		/// <inheritdoc cref="IPowerShellCommand.ProcessResult"/>
		public override void ProcessResult(IList<PSObject> results)
		{
			// output parameters aren't required for decorating, thus simply ignoring it
		}

		/// <inheritdoc />
		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			base.AddPSCommandParameters(psCommand);

			// Trustee is passed as set, including null if it was never assigned.
			psCommand.AddParameter("Trustee", this.trustee);
			// The access right is passed as the enum member's name, so the member names must match
			// the text the shell accepts.
			psCommand.AddParameter("AccessRight", this.accessRight.ToString());
			
			// By default all commands requests confirmation form user.
			// We have to disable it to avoid hanging.
			psCommand.AddParameter("Confirm", false);
		}

		/// <summary>
		/// Gets or sets the name of user that will get the permission.
		/// </summary>
		public string Trustee
		{
			get
			{
				return trustee;
			}
			set
			{
				trustee = value;
			}
		}

		/// <summary>
		/// Gets or sets a type of permissions that will be added/removed.
		/// </summary>
		public RecipientAccessRight AccessRight
		{
			get
			{
				return accessRight;
			}
			set
			{
				accessRight = value;
			}
		}
		
		string trustee;
		RecipientAccessRight accessRight;
	}
}
