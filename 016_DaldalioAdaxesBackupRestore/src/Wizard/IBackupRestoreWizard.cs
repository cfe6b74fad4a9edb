using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
	/// <summary>
	/// What the wizard's pages read and set: the action, the file names and options per action,
	/// and the service the wizard works on.
	/// </summary>
	public interface IBackupRestoreWizard
	{
		string Caption { get; }
		BackupRestoreActionType ActionType { get; set; }
		bool CanChangeAction { get; }
		string BackupFileName { get; set; }
		bool BackupCredentials { get; set; }
		string RestoreFileName { get; set; }
		bool RestoreApprovalRequests { get; set; }
		ServiceInfo ServiceInfo { get; }
		void SetWizardButtons(WizardButtons buttons);
		void UpdateCaption(bool inProgress);
	}
}
