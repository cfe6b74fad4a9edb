/*
 * Builds a New-MsolLicenseOptions call from an account SKU id and an optional list of disabled
 * plans, and keeps the returned object as an untyped PSObject in Result.
 */
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class NewMsolLicenseOptionsCommand : PowerShellCommand
	{
		public NewMsolLicenseOptionsCommand(string accountSkuId, string[] disabledPlans)
		{
			this.accountSkuId = accountSkuId;
			this.disabledPlans = disabledPlans;
		}

		public override string Name
		{
			get { return "New-MsolLicenseOptions"; }
		}

		public override void ProcessResult(IList<PSObject> results)
		{
			// Keeps only the first object. With no results, Result keeps whatever it held before,
			// which is null on a fresh instance.
			if (results.Count > 0)
			{
				result = results[0];
			}
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			psCommand.AddParameter("AccountSkuId", accountSkuId);

			// Only null leaves out the parameter; an empty array is still passed.
			if (disabledPlans != null)
			{
				psCommand.AddParameter("DisabledPlans", disabledPlans);
			}
		}


		public string AccountSkuId
		{
			get { return accountSkuId; }
		}

		public string[] DisabledPlans
		{
			get { return disabledPlans; }
		}

		public PSObject Result
		{
			get { return result; }
			set { result = value; }
		}


		private PSObject result;

		private string accountSkuId;
		private string[] disabledPlans;
	}
}
