using Daldalio.Adaxes.Utils.CommandLine;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
	/// <summary>
	/// A command the wizard runs: its settings come from write-only properties instead of the
	/// command line.
	/// </summary>
	public interface IWizardCommand : ICommandLineCommand
	{
		string FileName { set; }
		BackupRestoreCredentialsType CredentialsType { set; }
		string UserName { set; }
		string Password { set; }
		IWaitServiceReadyCallback ServiceReadyCallback { set; }
	}
}
