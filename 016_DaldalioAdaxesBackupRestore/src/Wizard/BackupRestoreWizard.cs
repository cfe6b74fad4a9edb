using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
	/// <summary>
	/// The backup/restore wizard: the file name page, then the backup or restore command runs
	/// when the user presses Next on it.
	/// </summary>
	public class BackupRestoreWizard : WizardBase, IBackupRestoreWizard
	{
		private readonly ServiceInfo serviceInfo;
		private readonly FileNamePage fileNamePage;

		public BackupRestoreWizard(ServiceInfo serviceInfo)
			: base(new Size(500, 360), false)
		{
			if (serviceInfo == null)
			{
				throw new ArgumentNullException("serviceInfo");
			}

			this.serviceInfo = serviceInfo;
			this.Mode = WizardMode.Add;
			this.BackupFileName = BackupFileNameHelper.GetRecentBackupFileName(string.Empty);
			this.RestoreFileName = BackupFileNameHelper.RecentRestoreFileName;
			this.fileNamePage = new FileNamePage(this);
			this.AddWizardPage(this.fileNamePage);
			this.UpdateCaption(false);
		}

		/// <summary>
		/// Right-to-left options for message boxes when the current UI culture reads right to left.
		/// </summary>
		public static MessageBoxOptions CurrentCultureMessageBoxOptions
		{
			get
			{
				return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft
					? MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign
					: 0;
			}
		}

		public BackupRestoreActionType ActionType { get; set; }

		public bool CanChangeAction { get; set; }

		public string BackupFileName { get; set; }

		public bool BackupCredentials { get; set; }

		public string RestoreFileName { get; set; }

		public bool RestoreApprovalRequests { get; set; }

		public ServiceInfo ServiceInfo
		{
			get { return this.serviceInfo; }
		}

		public void SetWizardButtons(WizardButtons buttons)
		{
			base.SetWizardButtons((int)buttons);
		}

		public void UpdateCaption(bool inProgress)
		{
			this.Caption = Strings.ApplicationTitle;
			this.Text = this.GetWindowTitleText();
			this.UseWaitCursor = inProgress;
		}

		/// <summary>
		/// Leaving the file name page (its OnNextPage has validated it) runs the command; the
		/// wizard closes when it succeeds and stays on the page when it fails.
		/// </summary>
		public override Type GetNextPageType()
		{
			if (this.CurrentPage == this.fileNamePage)
			{
				this.fileNamePage.UpdateData(true);
				if (this.RunCommand())
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}

			return base.GetNextPageType();
		}

		private bool RunCommand()
		{
			IWizardCommand command;
			if (this.ActionType == BackupRestoreActionType.Backup)
			{
				command = new BackupWizardCommand
				{
					FileName = this.BackupFileName,
					BackupCredentials = this.BackupCredentials
				};
			}
			else
			{
				command = new RestoreWizardCommand
				{
					FileName = this.RestoreFileName,
					RestoreApprovalRequests = this.RestoreApprovalRequests
				};
			}

			command.CredentialsType = BackupRestoreCredentialsType.Current;
			this.UpdateCaption(true);
			try
			{
				command.Execute();
			}
			catch (BackupRestoreException ex)
			{
				MessageBox.Show(ex.Message, this.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1, CurrentCultureMessageBoxOptions);
				return false;
			}
			finally
			{
				this.UpdateCaption(false);
			}

			MessageBox.Show(
				this.ActionType == BackupRestoreActionType.Backup ? Strings.ConfigurationBackedUp : Strings.ConfigurationRestored,
				this.Caption, MessageBoxButtons.OK, MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1, CurrentCultureMessageBoxOptions);
			return true;
		}
	}
}
