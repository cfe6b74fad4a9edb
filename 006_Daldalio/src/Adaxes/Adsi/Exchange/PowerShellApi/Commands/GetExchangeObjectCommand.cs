/*
 * Generic base for reads that select objects by Identity or by Filter, optionally on a given
 * domain controller and with a ResultSize limit.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal abstract class GetExchangeObjectCommand<T> : GetPowerShellCommand<T>, IIdentityPowerShellCommand
		where T : PSPropertySet, new()
	{
		private string identity;
		private string filter;

		public string Identity
		{
			get { return identity; }
			set
			{
				// Setting a different Identity clears Filter, and setting a different Filter
				// clears Identity, so at most one of them is sent; setting the same value again
				// changes nothing.
				if (identity != value)
				{
					identity = value;
					filter = null;
				}
			}
		}

		private string domainController;
		public string DomainController
		{
			get { return domainController; }
			set { domainController = value; }
		}

		public string Filter
		{
			get { return filter; }
			set
			{
				if (filter != value)
				{
					filter = value;
					identity = null;
				}
			}
		}

		private int? resultSize;
		public int? ResultSize
		{
			get { return resultSize; }
			set { resultSize = value; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			if (!string.IsNullOrEmpty(identity))
				psCommand.AddParameter("Identity", identity);

			if (!string.IsNullOrEmpty(filter))
				psCommand.AddParameter("Filter", filter);

			if (!string.IsNullOrEmpty(domainController))
				psCommand.AddParameter("DomainController", domainController);

			// A null ResultSize leaves the parameter out, and any other value, including zero, is
			// sent as given.
			if (resultSize != null)
				psCommand.AddParameter("ResultSize", resultSize);
		}
	}
}
