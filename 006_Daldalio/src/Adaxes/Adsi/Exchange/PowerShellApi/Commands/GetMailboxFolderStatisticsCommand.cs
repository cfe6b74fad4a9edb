/*
 * Runs Get-MailboxFolderStatistics with the object-selection parameters of
 * GetExchangeObjectCommand plus an optional FolderScope.
 */
using System;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetMailboxFolderStatisticsCommand : GetExchangeObjectCommand<MailboxFolderStatisticsPropertySet>
	{
		public const string CmdletName = "Get-MailboxFolderStatistics";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
		    // A null command fails at once with ArgumentNullException, before any parameter is
		    // added.
		    if (psCommand == null)
		    {
		        throw new ArgumentNullException("psCommand");
		    }

		    base.AddPSCommandParameters(psCommand);

			// FolderScope is passed as plain text and omitted when it is null or empty.
			if (!string.IsNullOrEmpty(folderScope))
				psCommand.AddParameter("FolderScope", folderScope);
		}

		#endregion

		private string folderScope;
		public string FolderScope
		{
			get { return folderScope; }
			set { folderScope = value; }
		}
	}
}
