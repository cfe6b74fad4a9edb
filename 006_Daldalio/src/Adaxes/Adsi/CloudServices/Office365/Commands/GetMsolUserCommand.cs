/*
 * Runs Get-MsolUser and types its results as UserPropertySet. The caller sets up to three optional
 * filters through properties before the command's parameters are built.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class GetMsolUserCommand : GetPowerShellCommand<UserPropertySet>
	{
		public override string Name
		{
			get { return "Get-MsolUser"; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			// Each filter is added only when set: a null ObjectId, or a null or empty string, is
			// skipped, so with nothing set the cmdlet gets no parameters. When several are set,
			// all of them are added, in this order.
			if (objectId != null)
			{
				psCommand.AddParameter("ObjectId", objectId.Value);
			}
			if (!string.IsNullOrEmpty(searchString))
			{
				psCommand.AddParameter("SearchString", searchString);
			}
			if (!string.IsNullOrEmpty(userPrincipalName))
			{
				psCommand.AddParameter("UserPrincipalName", userPrincipalName);
			}
		}


		public Guid? ObjectId
		{
			get { return objectId; }
			set { objectId = value; }
		}

		public string SearchString
		{
			get { return searchString; }
			set { searchString = value; }
		}

		public string UserPrincipalName
		{
			get { return userPrincipalName; }
			set { userPrincipalName = value; }
		}


		private Guid? objectId;
		private string searchString;
		private string userPrincipalName;
	}
}
