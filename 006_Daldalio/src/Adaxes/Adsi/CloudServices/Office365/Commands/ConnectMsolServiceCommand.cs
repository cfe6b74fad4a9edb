/*
 * Builds a Connect-MsolService call whose only parameter is the stored credential, converted to a
 * PSCredential when parameters are added, and discards any output.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System.Net;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class ConnectMsolServiceCommand : PowerShellCommand
	{
		public ConnectMsolServiceCommand(NetworkCredential credential)
		{
			this.credential = credential;
		}

		public override string Name
		{
			get { return "Connect-MsolService"; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			PSCredential psCredential = PowerShellHelper.ToPSCredential(credential);
			psCommand.AddParameter("Credential", psCredential);
		}

		/// <summary>
		/// Left empty: nothing the connect call returns is kept.
		/// </summary>
		public override void ProcessResult(IList<PSObject> results)
		{}
		
		/// <summary>
		/// Shows only the user name and leaves out the password; for user svc the text is
		/// Connect-MsolService -Credential svc.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				"{0} -Credential {1}",
				Name,
				credential.UserName);
		}

		private NetworkCredential credential;
	}
}
