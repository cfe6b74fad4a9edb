/*
 * Creates a user with New-MsolUser from the User property set, which the caller fills in before
 * the command runs. The first returned object is loaded into a new UserExtendedPropertySet held in
 * Result.
 */
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class NewMsolUserCommand : PowerShellCommand
	{
		public override string Name
		{
			get { return "New-MsolUser"; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			user.ToPSCommandParameters(psCommand);
		}

		public override void ProcessResult(IList<PSObject> results)
		{
			// An empty result list leaves Result unchanged, and any objects after the first are
			// ignored.
			if (results.Count > 0)
			{
				result = new UserExtendedPropertySet();
				result.LoadFromPSObject(results[0]);
			}
		}


		public UserPropertySet User
		{
			get { return user; }
		}

		public UserExtendedPropertySet Result
		{
			get { return result; }
			set { result = value; }
		}


		private UserPropertySet user = new UserPropertySet();
		private UserExtendedPropertySet result;
    }
}
