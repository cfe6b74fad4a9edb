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
	/// The backup/restore wizard: the action page (only when the action may be changed), the
	/// file name page, then the completion page, which runs the backup or restore command.
	/// </summary>
	public class BackupRestoreWizard : WizardBase, IBackupRestoreWizard
	{
		private readonly ServiceInfo serviceInfo;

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
		/// The pages are added here, because CanChangeAction is set after construction.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (this.CanChangeAction)
			{
				this.AddWizardPage(new ActionTypePage(this));
			}

			this.AddWizardPage(new FileNamePage(this));
			this.AddWizardPage(new CompletionPage(this));
			// The caption names the current page, so it is set once the pages exist.
			this.UpdateCaption(false);
			base.OnLoad(e);
		}

		/// <summary>
		/// Runs the backup or restore command with the settings of the file name page; a failure
		/// is shown in a message box and returns false.
		/// </summary>
		internal bool RunCommand()
		{
			// Called while the file name page is still current: it hands over its data only when
			// its tab is left, which is after this.
			this.CurrentPage.UpdateData(true);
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

			return true;
		}
	}
}
