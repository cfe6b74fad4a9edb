namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Base class for cmdlet's actual command execution functionality.
	/// </summary>
	public abstract class CommandExecutor
	{
		/// <summary>
		/// Performs initialization of cmdlet's one-time processing.
		/// </summary>
		public abstract void BeginProcessing();

		/// <summary>
		/// Record-by-record processing functionality.
		/// </summary>
		public abstract void ProcessRecord();

		/// <summary>
		/// Performs cleanup after cmdlet's main processing. 
		/// </summary>
		public abstract void EndProcessing();
	}
}
